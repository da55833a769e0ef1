namespace DRALAVIK.AutoCAD.Plugin.Commands
{
    /// <summary>
    /// a list of constant strings used.
    /// </summary>
    internal class Constants
    {
        /// <summary>
        /// File names resolved against this loader's own directory, so the add-in assembly must
        /// sit beside it. The Plant 3D add-in is the same assembly (its commands check the Plant
        /// project themselves).
        /// </summary>
        public const string REAL_PLUGIN_FOR_xxCAD = "DRALAVIK.AutoCAD.Plugin.dll";
        public const string REAL_PLUGIN_FOR_PLANT3D = "DRALAVIK.AutoCAD.Plugin.dll";

        public const string COMMANDS_CLASS = "DRALAVIK.AutoCAD.Plugin.Commands";
        public const string APP_EXT_CLASS = "DRALAVIK.AutoCAD.Plugin.AppExtension.Licad4AcadAppExt";

        public const string APP_EXT_METHOD_INITIALIZE = "Initialize";
        public const string APP_EXT_METHOD_TERMINATE = "Terminate";

        /// <summary>
        /// Looked up on the commands class, not the app extension class, despite the prefix.
        /// </summary>
        public const string APP_EXT_METHOD_IS_PLANT3D = "IsCurrentDwgIsPlant3D";

    }
}
