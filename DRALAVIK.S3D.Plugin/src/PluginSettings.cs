/*
 * Keeps the plug-in's user settings as an XML-serialized singleton stored under the roaming
 * application data folder. Instance loads the file on first access; if loading fails, it creates
 * defaults and writes them back. Every property setter raises _DataChanged only when the value
 * really changes. Save clears that flag after a successful write, which lets Reset reload from
 * disk and discard unsaved edits. Save and Reset both act on the shared instance, whichever object
 * they are called on.
 */
using DRALAVIK.LICAD;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using System;

namespace DRALAVIK.S3D.Plugin
{
    /// <summary>
    /// XmlSerializer expects this exact root name and namespace. A file written with different ones
    /// fails to deserialize, and Instance then falls back to defaults.
    /// </summary>
    [XmlRootAttribute("DRALAVIK.S3D.Plugin.Settings", Namespace = "http://www.dralavik.example", IsNullable = false)]
    public class PluginSettings
    {
        public enum PluginModes
        {
            L3dImport,
            LicadInteractive,
            FileExchange
        }
        PluginModes _CurrentPluginMode;
        /// <summary>
        /// either we have direct imports from Licad Interactive or an
        /// import from an Licad generated l3d file
        /// </summary>
        public PluginModes CurrentPluginMode
        {
            get { return _CurrentPluginMode; }
            set
            {
                if (value != _CurrentPluginMode)
                {
                    _DataChanged = true;
                    _CurrentPluginMode = value;
                }
            }
        }

        public enum LogModes
        {
            LogFile,
            S3dErrorLog,
            Both
        };

        private LogModes _LogMode = LogModes.Both;
        /// <summary>
        /// Mode in which logging takes place
        /// </summary>
        public LogModes LogMode 
        {
            get
            { 
                return _LogMode; 
            }
            set
            {
                if (value != _LogMode)
                {
                    _DataChanged = true;
                    _LogMode = value;
                }
            }
        }

        /// <summary>
        /// Compared with each message's level in Logger.Mylog, where higher numbers are dropped.
        /// The default of 100 keeps messages logged at Mylog's default level.
        /// </summary>
        private int _LogLevel = 100;
        /// <summary>
        /// actual logging level
        /// </summary>
        public int LogLevel 
        {
            get
            {
                return _LogLevel;
            }
            set
            {
                if (value != _LogLevel)
                {
                    _DataChanged = true;
                    _LogLevel = value;
                }
            }
        }

        /// <summary>
        /// Default log file: the configuration file name with a .log extension, placed in the
        /// user's temp folder. A value stored in the XML replaces it on load.
        /// </summary>
        private string _LogFilePath = System.IO.Path.Combine(
            System.IO.Path.GetTempPath(),
            System.IO.Path.ChangeExtension(ConfigFileName, "log")
            );

        public string LogFilePath
        {
            get
            {
                    return _LogFilePath;
            }
            set
            {
                if (value != _LogFilePath)
                {
                    _DataChanged = true;
                    _LogFilePath = value;
                }
            }
        }

        /// <summary>
        /// Private, so XmlSerializer neither writes nor reads it. It is set by any setter that
        /// changes a value and cleared by LoadFromXML and Save.
        /// </summary>
        bool _DataChanged;

        #region Settings
        bool _UseTemperatureRules;
        public bool UseTemperatureRules
        {
            get { return _UseTemperatureRules; }
            set
            {
                if (value != _UseTemperatureRules)
                {
                    _DataChanged = true;
                    _UseTemperatureRules = value;
                }
            }
        }

        bool _LogFileNameWithTimeStamp;
        public bool LogFileNameWithTimeStamp
        {
            get { return _LogFileNameWithTimeStamp; }
            set
            {
                if (value != _LogFileNameWithTimeStamp)
                {
                    _DataChanged = true;
                    _LogFileNameWithTimeStamp = value;
                }
            }
        }

        /// <summary>
        /// Defaults to the first entry of Versions.Installed, or to an empty string when that list
        /// is empty.
        /// </summary>
        string _LicadVersion = Versions.Installed.Count > 0 ? Versions.Installed[0] : "";
        public string LicadVersion
        {
            get { return _LicadVersion; }
            set
            {
                // Accepts only versions listed in Versions.Installed. Any other value, including
                // one read from an edited XML file, resets the setting to the first installed
                // version or to an empty string.
                if (Versions.Installed.Contains(value))
                {
                    if (value != _LicadVersion)
                    {
                        _DataChanged = true;
                        _LicadVersion = value;
                    }
                }
                else
                {
                    var Defaultvalue = Versions.Installed.Count > 0 ? Versions.Installed[0] : "";
                    if (!_LicadVersion.Equals(Defaultvalue))
                    {
                        _DataChanged = true;
                        _LicadVersion = Defaultvalue;
                    }
                }
            }
        }

        /// <summary>
        /// Default l3d folder: a two-level subfolder under the user's Documents folder.
        /// </summary>
        string _L3dFilePath = Path.Combine(
            Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),
            "DRALAVIK", "LICAD");
        public string L3dFilePath
        {
            get
            {
                return _L3dFilePath;
            }
            set
            {
                if (value != _L3dFilePath)
                {
                    _DataChanged = true;
                    _L3dFilePath = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// True only in LicadInteractive mode when the selected version equals Versions.LicadV10.
        /// </summary>
        public bool IsLicad103
        {
            get
            {
                return ((CurrentPluginMode == PluginModes.LicadInteractive) && LicadVersion.Equals(Versions.LicadV10));
            }
        }

        #region Static Instance
        static PluginSettings _Instance = null;

        /// <summary>
        /// Loads the XML file on first access. A missing or unreadable file produces default
        /// settings, which are written at once. If that write fails, Save returns false and the
        /// defaults stay in memory.
        /// </summary>
        internal static PluginSettings Instance
        {
            get
            {
                if (_Instance == null)
                {
                    try
                    {
                        _Instance = LoadFromXML();
                    }
                    catch (Exception)
                    {
                        _Instance = new PluginSettings();
                        // Must come after the assignment above, because Save serializes _Instance
                        // rather than the object it is called on.
                        _Instance.Save();
                    }
                }
                return _Instance;
            }
        }
        #endregion


        #region file access

        private static string ConfigFileName
        {
            // The assembly's file name with its extension changed to .xml; for example, Plugin.dll
            // becomes Plugin.xml.
            get { return Path.ChangeExtension(Path.GetFileName(Assembly.GetExecutingAssembly().Location), ".xml"); }
        }

        private static string _ConfigFile = string.Empty;
        /// <summary>
        /// Full path under the roaming application data folder, built once and then cached.
        /// </summary>
        private static string ConfigFileFullName
        {
            get
            {
                if (string.IsNullOrEmpty(_ConfigFile))
                {
                    _ConfigFile = Path.Combine
                        (
                            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                            "DRALAVIK",
                            "Smart3D Plug-In",
                            ConfigFileName
                        );

                }
                return _ConfigFile;
            }
        }

        /// <summary>
        /// Folder that Save creates before it writes the file.
        /// </summary>
        private string ConfigFileDirectory { get { return Path.GetDirectoryName(ConfigFileFullName); } }

        /// <summary>
        /// Throws when the file is missing or invalid. Both callers catch the exception and fall
        /// back to defaults.
        /// </summary>
        static PluginSettings LoadFromXML()
        {
            XmlSerializer Deserializer = new XmlSerializer(typeof(PluginSettings));
            using (FileStream Reader = new FileStream(ConfigFileFullName, FileMode.Open))
            {
                PluginSettings Settings = (PluginSettings)Deserializer.Deserialize(Reader);
                // Deserialization assigns values through the setters, which raise the flag, so it
                // is cleared for a freshly loaded object.
                Settings._DataChanged = false;
                return Settings;
            }
        }

        /// <summary>
        /// If the settings were changed, they are reloaded from the settings file,
        /// discarding the unsaved changes.
        /// </summary>
        internal void Reset()
        {
            // Checks the shared instance, not this object. If nothing changed since the last load
            // or save, the instance is kept. If reloading fails, defaults replace it but are not
            // saved.
            if (_Instance._DataChanged)
            {
                _Instance = null;
                try
                {
                    _Instance = LoadFromXML();
                }
                catch (Exception)
                {
                    _Instance = new PluginSettings();
                }
            }
        }

        /// <summary>
        /// Returns true once the shared instance has been written. Any failure in creating the
        /// folder, opening the file or serializing returns false and leaves the changed flag set.
        /// </summary>
        internal bool Save()
        {
            try
            {
                XmlSerializer Serializer = new XmlSerializer(typeof(PluginSettings));
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(ConfigFileDirectory);
                // StreamWriter replaces any existing file rather than appending to it.
                using (TextWriter Writer = new StreamWriter(ConfigFileFullName))
                {
                    Serializer.Serialize(Writer, _Instance);
                    _Instance._DataChanged = false;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
