/*
 * Keeps one lazily created settings object for the plugin. It is split into common, 2D and 3D
 * sections that all read and write the same deserialized XmlPluginSettings through
 * ISettingsContainer. The constructor builds the sections, but Initialize must run afterwards: it
 * loads the user file first and then lets each section register itself.
 */
using System;

namespace DRALAVIK.BricsCAD.Plugin
{
    internal class Settings : PluginSettingsBase, ISettingsContainer
    {
        private static Settings instance;
        public static Settings Instance
        {
            get
            {
                if (instance == null)
                {
                    // Created on first access; the constructor is private, so this getter is the
                    // only way to get an instance.
                    instance = new Settings();
                }
                return instance;
            }
        }

        private XmlPluginSettings _XmlSettings = null;

        private Settings()
        {
           this.SettingsCommon = new SettingsCommon(this);
            this.Settings2D = new Settings2D(this);
            this.Settings3D = new Settings3D(this);
        }

        public void Initialize()
        {
            // Loading comes first so the sections hold the user's values by the time they are
            // published through their static holders.
            LoadUserSettings();

            this.SettingsCommon.Initialize();
            this.Settings2D.Initialize();
            this.Settings3D.Initialize();
        }

        public SettingsCommon SettingsCommon { get; private set; }
        public Settings2D Settings2D { get; private set; }
        public Settings3D Settings3D { get; private set; }

        #region ISettingsContainer

        protected override string UserConfigFileName => @"Plugin Settings.xml";

        protected override Type ConfigObjectType => typeof(XmlPluginSettings);

        protected override object ConfigObject
        {
            get => this._XmlSettings;
            // The cast throws InvalidCastException if anything other than an XmlPluginSettings is
            // assigned.
            set => this._XmlSettings = (XmlPluginSettings)value;
        }

        public XmlPluginSettings XmlSettings 
        { 
            get 
            { 
                // Loads on demand, so a section can be read even before Initialize has run.
                if (this._XmlSettings == null) 
                {
                    this.LoadUserSettings();
                }
                return this._XmlSettings; 
            } 
        }

        #endregion
    }
}
