/*
 * Holds the plugin's settings in one lazily created instance that owns three section objects:
 * common, 2D and 3D. Each section gets this instance as its container, so all of them read and
 * write through the shared XML object behind XmlSettings. Initialize loads the user file first and
 * then initializes each section in turn. The base class receives the file name, the type to load
 * and a get/set bridge to the backing field.
 */
using DRALAVIK.AutoCAD.Painter;
using DRALAVIK.Painter;
using System;

namespace DRALAVIK.AutoCAD.Plugin
{
    internal class Settings : PluginSettingsBase, ISettingsContainer
    {
        private static Settings instance;

        public static Settings Instance
        {
            get
            {
                // Created on the first read of Instance; later reads return the same object.
                if (instance == null)
                {
                    instance = new Settings();
                }
                return instance;
            }
        }
        private XmlPluginSettings _XmlSettings = null;

        #region Constructor

        private Settings() : base()
        {
            SettingsCommon = new SettingsCommon(this);
            Settings2D = new Settings2D(this);
            Settings3D = new Settings3D(this);
        }

        public void Initialize()
        {
            LoadUserSettings();
            SettingsCommon.Initialize();
            Settings2D.Initialize();
            Settings3D.Initialize();
        }
        #endregion Constructor

        #region Properties
        public SettingsCommon SettingsCommon { get; private set; }
        public Settings2D Settings2D { get; private set; }
        public Settings3D Settings3D { get; private set; }
        #endregion Properties

        #region PluginSettings methods

        protected override string UserConfigFileName => "Plugin Settings.xml";
        protected override Type ConfigObjectType => typeof(XmlPluginSettings);
        /// <summary>
        /// The setter casts to XmlPluginSettings, so assigning an object of any other type throws
        /// InvalidCastException, while null passes through.
        /// </summary>
        protected override object ConfigObject { get => _XmlSettings; set => _XmlSettings = (XmlPluginSettings)value; }

        public XmlPluginSettings XmlSettings
        {
            get
            {
                // Loads on demand if read while the field is still null, for example before
                // Initialize, then returns the field as it stands after loading.
                if (_XmlSettings == null)
                    LoadUserSettings();
                return _XmlSettings;
            }
        }
        #endregion PluginSettings methods
    }
}
