using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using DRALAVIK.Utilities.Logging;

namespace DRALAVIK.MicroStation.AddIn
{
    /// <summary>
    /// The add-in's settings: the user settings, read from and saved to UserConfiguration.xml, and the named
    /// colours, read from GlobalConfiguration.xml when that file exists, both in the user's application data
    /// folder DRALAVIK\MicroStation. They are also the drawing options of the painter.
    /// </summary>
    public sealed class PluginSettings : DRALAVIK.MicroStation.Painter.ISettings
    {
        public static PluginSettings Instance { get; } = new PluginSettings();

        private PluginSettings()
        {
        }

        private static readonly string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DRALAVIK", "MicroStation");

        private static string UserFile => Path.Combine(Folder, "UserConfiguration.xml");

        private static string GlobalFile => Path.Combine(Folder, "GlobalConfiguration.xml");

        /// <summary>
        /// The user settings the settings dialog edits.
        /// </summary>
        public ClsLicad4MSdotNetUserXmlConfig User { get; private set; } = new ClsLicad4MSdotNetUserXmlConfig();

        private ClsLicad4MSdotNetGlobalXmlConfig Global { get; set; } = ClsLicad4MSdotNetGlobalXmlConfig.Default;

        /// <summary>
        /// Reads both files; a missing file leaves the defaults.
        /// </summary>
        public void Initialize()
        {
            User = Read<ClsLicad4MSdotNetUserXmlConfig>(UserFile) ?? new ClsLicad4MSdotNetUserXmlConfig();
            Global = Read<ClsLicad4MSdotNetGlobalXmlConfig>(GlobalFile) ?? ClsLicad4MSdotNetGlobalXmlConfig.Default;
        }

        public void SaveUserSettings()
        {
            Directory.CreateDirectory(Folder);
            using (var writer = new StreamWriter(UserFile))
            {
                new XmlSerializer(typeof(ClsLicad4MSdotNetUserXmlConfig)).Serialize(writer, User);
            }
        }

        private static T Read<T>(string file) where T : class
        {
            if (!File.Exists(file))
                return null;
            using (var reader = new StreamReader(file))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        public bool LoggingEnabled => User.LoggingEnabled;

        public string FullLogfilePathName => Logger.FullLogFileName;

        public string CurrentL3Dpath
        {
            get { return User.CurrentL3Dpath; }
            set { User.CurrentL3Dpath = value; }
        }

        public bool ReOpenPlacePartDialog => User.ReOpenPlacePartDialog;

        public bool SuppressEInvalidExceptions => User.SuppressEInvalidExceptions;

        public bool UseColorsFromCatalog => User.UseColorsFromCatalog;

        public bool HangerMarkVisible => User.HangerMarkVisible;

        public string HangermarkLevel => User.HangermarkLevel;

        public int HangermarkFontHeight => User.HangermarkFontHeight;

        public bool PipeCenterPointVisible => User.PipeCenterPointVisible;

        public int PipeCenterPointCrossSize => User.PipeCenterPointCrossSize;

        public string PipeCenterPointLevel => User.PipeCenterPointLevel;

        public string SupportLevel => User.SupportLevel;

        /// <summary>
        /// The RGB of the named colour; a name not in the list, the empty name too, gives the first colour.
        /// </summary>
        public DRALAVIK.MicroStation.Painter.Tuple<byte, byte, byte> GetColor(string name)
        {
            var color = Global.Colors.FirstOrDefault(c => c.Name == name) ?? Global.Colors[0];
            return DRALAVIK.MicroStation.Painter.Tuple.New(color.R, color.G, color.B);
        }
    }
}
