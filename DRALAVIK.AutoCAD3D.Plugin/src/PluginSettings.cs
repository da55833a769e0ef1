/*
 * Holds the plugin's user settings as a lazily created singleton whose properties read and write
 * one shared configuration object kept in the nested My class. LoadUserSettings deserializes that
 * object from an XML file under the roaming application data folder. If the file is missing or
 * unreadable, it installs a default object and immediately writes it back through
 * SaveUserSettings. Initialize must run before any settings property is used, because until a load
 * the shared object is null and every pass-through property would throw. The class also offers a
 * fixed colour palette lookup and derives the assembly and bundle folders from the executing
 * assembly's location.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;

namespace DRALAVIK.AutoCAD3D.Plugin
{
    public class PluginSettings
    {
        /// <summary>
        /// Backing field for the singleton; it is created on first access of Instance, not when the
        /// type loads.
        /// </summary>
        private static PluginSettings instance = null;

        //------------------------------------------------------------------
        // init
        public static PluginSettings Instance {
            get
            {
                // The first request builds the instance, and every later request returns that same
                // object.
                if (instance == null)
                {
                    instance = new PluginSettings();
                }

                return instance;
            }
        }

        //------------------------------------------------------------------
        // save

        public void SaveUserSettings()
        {
            // Creating the folder is tried on its own so that its failure gets its own message;
            // the write below is still attempted and reports its own error if the folder is still
            // absent.
            try
            {
                var directory = Path.GetDirectoryName(UserConfigFile);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                //
                GlobalFunctions.ShowExceptionMessage(Properties.Resources.CanTCreateDirectoryForUserSettingsFile, ex);
            }

            try
            {
                // Serializes the same object the settings properties edit, so any in-memory
                // changes are what get written.
                var SerializeConfig = My.UserConfig;

                var XmlSettings = new XmlSerializer(typeof(ClsLicad4AcadUserXmlConfig));
                // Writes UTF-8 with one tab per indentation level and replaces any existing file
                // at this path.
                using (var writer = new System.Xml.XmlTextWriter(UserConfigFile, new UTF8Encoding()))
                {
                    writer.Formatting = System.Xml.Formatting.Indented;
                    writer.Indentation = 1;
                    writer.IndentChar = '\t';
                    XmlSettings.Serialize(writer, SerializeConfig);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and shown but not rethrown, so callers cannot tell whether
                // the save succeeded.
                GlobalFunctions.LogAndPrint(ex);
                GlobalFunctions.ShowExceptionMessage(ex);
            }
        }



        //------------------------------------------------------------------
        //> user  
        private static string UserConfigFile = System.IO.Path.Combine(new string[]
            {
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "DRALAVIK",
                "AutoCAD plugins",
                System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().Location),
                "3D Plugin Configuration.xml"
            });



        /// <summary>
        /// Ends with My.UserConfig set either to the file's contents or to a fresh default object
        /// that is then saved, so a file that fails to load is overwritten by defaults.
        /// </summary>
        public void LoadUserSettings()
        {
            if (File.Exists(UserConfigFile))
            {
                try
                {
                    XmlSerializer deserializer = new XmlSerializer(typeof(ClsLicad4AcadUserXmlConfig));
                    using (FileStream fs = File.OpenRead(UserConfigFile))
                    {
                        var reader = new System.Xml.XmlTextReader(fs);
                        // A null resolver stops the reader from fetching external DTDs or entities
                        // named in the file.
                        reader.XmlResolver = null;
                        My.UserConfig = (ClsLicad4AcadUserXmlConfig)deserializer.Deserialize(reader);
                        // Returning here skips the default fallback below; it is reached only when
                        // deserialization succeeds.
                        return;
                    }
                }
                catch (Exception ex)
                {
                    GlobalFunctions.LogAndPrint(ex);
                    // The message box caption is the product name from the assembly's file version
                    // resource.
                    var sProductName = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).ProductName;
                    System.Windows.MessageBox.Show(string.Format(Properties.Resources.Cannot_load_user_configuration_X0_Restoring_defaults, ex.Message), sProductName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                }
            }
            else
            {
                // A missing file is reported on the active document's command line rather than in
                // a dialog.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Properties.Resources.UserConfigurationFileDoesnTExistUsingDefau);
            }

            //-----------------------------------
            // load default settings
            My.UserConfig = new ClsLicad4AcadUserXmlConfig();
            // Saving the defaults at once means the next load finds a valid file.
            SaveUserSettings();
        }

        public void Initialize()
        {
            // Loading the user file is the whole of initialisation.
            LoadUserSettings();
        }

        //------------------------------------------------------------------
        // page : Main
        public bool ChangeToModelSpace
        {
            // This and the other pass-through properties edit the shared configuration directly,
            // so a change lives only in memory until SaveUserSettings runs.
            get => My.UserConfig.ChangeToModelSpace;
            set => My.UserConfig.ChangeToModelSpace = value;
        }

        public string CurrentL3Dpath
        {
            get => My.UserConfig.CurrentL3Dpath;
            set => My.UserConfig.CurrentL3Dpath = value;
        }

        public bool ReOpenPlacePartDialog
        {
            get => My.UserConfig.ReOpenPlacePartDialog;
            set => My.UserConfig.ReOpenPlacePartDialog = value;
        }


        //------------------------------------------------------------------
        // page : colors

        public System.Tuple<byte, byte, byte> GetColor(string name)
        {            
            // Scans the palette for an exact, case-sensitive name match; FirstOrDefault yields
            // null for a Tuple when nothing matches.
            var res = (from KeyValuePair<string, Tuple<byte, byte, byte>> c in PresetColors
                       where c.Key.Equals(name)
                       select c.Value).FirstOrDefault();

            // Unknown names fall back to grey 128,128,128. For example, GetColor("bluecoat")
            // returns grey because the case differs from "BlueCoat".
            res = res != null ? res : DefaultColor;
            return res;
        }

        /// <summary>
        /// Default color when no exact match is found
        /// </summary>
        private static System.Tuple<byte, byte, byte> DefaultColor { get; set; } = new Tuple<byte, byte, byte>(128, 128, 128);

        /// <summary>
        /// Color palette Real name and 8-bit RGB values
        /// </summary>
        private static Dictionary<string, System.Tuple<byte, byte, byte>> PresetColors { get; set; } = new Dictionary<string, Tuple<byte, byte, byte>>()
        {
            {"SilverSteel", new Tuple<byte, byte, byte>(211, 211, 211) },
            {"BlueSilverSteel",new Tuple<byte, byte, byte>(176, 196, 222) },
            {"LightBrazenSteel",new Tuple<byte, byte, byte>(240, 230, 180) },
            {"GraySteel",new Tuple<byte, byte, byte>(211, 211, 211) },
            {"BlueCoat",new Tuple<byte, byte, byte>(0, 135, 185) },
            {"RedCoat",new Tuple<byte, byte, byte>(139, 0, 0) },
            {"DarkRedCoat",new Tuple<byte, byte, byte>(104, 0, 0) },
            {"BlackCoat",new Tuple<byte, byte, byte>(32, 32, 32) },
            {"GrayCoat",new Tuple<byte, byte, byte>(211, 211, 211) },
            {"BlackRubber",new Tuple<byte, byte, byte>(0, 0, 0) },
            {"YellowRubber",new Tuple<byte, byte, byte>(191, 188, 95) },
        };

        //------------------------------------------------------------------
        // page : Exports
        public string ExportPath {
            get => My.UserConfig.ExportPath;
            set => My.UserConfig.ExportPath = value;
        }

        //------------------------------------------------------------------
        //> Supprt (LICAD Product Database -> advanced settings)
        public int HangermarkFontHeight {
            get => My.UserConfig.HangermarkFontHeight;
            set => My.UserConfig.HangermarkFontHeight = value;
        }

        public string LayerHangermark {
            get => My.UserConfig.LayerHangermark;
            set => My.UserConfig.LayerHangermark = value;
        }

        public string LayerSupport {
            get => My.UserConfig.LayerSupport;
            set => My.UserConfig.LayerSupport = value;
        }

        //------------------------------------------------------------------
        //

        public bool LoggingEnabled {
            get => My.UserConfig.LoggingEnabled;
            set => My.UserConfig.LoggingEnabled = value;
        }

        public bool SuppressEInvalidExceptions {
            get => My.UserConfig.SuppressEInvalidExceptions;
            set => My.UserConfig.SuppressEInvalidExceptions = value;
        }

        public string FullLogfilePathName {
            // Comes from the logger rather than the stored configuration, so it has no setter.
            get => DRALAVIK.Utilities.Logging.Logger.FullLogFileName;
        }

        public bool PartAsBlock
        {
            get => My.UserConfig.PartAsBlock;
            set => My.UserConfig.PartAsBlock = value;
        }

        public bool UseColorsFromCatalog
        {
            get => My.UserConfig.UseColorsFromCatalog;
            set => My.UserConfig.UseColorsFromCatalog = value;
        }

        public bool ShowHangermark
        {
            get => My.UserConfig.ShowHangermark;
            set => My.UserConfig.ShowHangermark = value;
        }

        public bool SkipOverrideDialog
        {
            get => My.UserConfig.SkipOverrideDialog;
            set => My.UserConfig.SkipOverrideDialog = value;
        }

        public bool L3DImportInteractive
        {
            get => My.UserConfig.L3DImportInteractive;
            set => My.UserConfig.L3DImportInteractive = value;
        }


        public bool ZoomToSupport
        {
            get => My.UserConfig.ZoomToSupport;
            set => My.UserConfig.ZoomToSupport = value;
        }

        public bool UseMeasurement
        {
            get => My.UserConfig.UseMeasurement;
            set => My.UserConfig.UseMeasurement = value;
        }

        public string AssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI. UriBuilder extracts its path, and UnescapeDataString
                // turns sequences such as %20 back into spaces before the folder is taken.
                var codeBase = Assembly.GetExecutingAssembly().CodeBase;
                var uri = new UriBuilder(codeBase);
                var path = Uri.UnescapeDataString(uri.Path);
                return System.IO.Path.GetDirectoryName(path);
            }
        }

        public string BundleContentsDirectory
        {
            get
            {
                DirectoryInfo assemblyPath = new DirectoryInfo(AssemblyDirectory);
                // Walks up from the assembly folder itself to the nearest folder named "contents",
                // ignoring case. For example, ...\Bundle\Contents\Win64 gives ...\Bundle\Contents.
                // If no ancestor has that name, Parent eventually becomes null and reading Name
                // throws.
                while (!assemblyPath.Name.ToLower().Equals("contents"))
                {
                    assemblyPath = assemblyPath.Parent;
                }

                return assemblyPath.FullName;
            }
        }

        public string BundleConfigDirectory
        {
            // The Config folder sits directly inside the bundle's Contents folder.
            get => System.IO.Path.Combine(BundleContentsDirectory, "Config");
        }

        #region MyUtils

        /// <summary>
        /// Holds the single configuration object behind all settings properties; LoadUserSettings
        /// replaces it wholesale.
        /// </summary>
        private static class My
        {
            public static ClsLicad4AcadUserXmlConfig UserConfig;
        }
        #endregion
    }
}
