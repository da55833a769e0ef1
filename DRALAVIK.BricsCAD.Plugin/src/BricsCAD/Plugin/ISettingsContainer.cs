namespace DRALAVIK.BricsCAD.Plugin
{
    /// <summary>
    /// This interface provides all Settings Data to decouple the SupportDef instances from the used plugin settings
    /// It's implemented in the Settings singleton.
    /// </summary>
    internal interface ISettingsContainer
    {
        /// <summary>
        /// Provides the xml settings of the current user
        /// </summary>
        internal XmlPluginSettings XmlSettings { get; }
    }
}
