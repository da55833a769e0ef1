namespace DRALAVIK.AutoCAD.Plugin
{
    /// <summary>
    /// Project membership of the active drawing, checked when a drawing is activated.
    /// </summary>
    internal static class Plant3DProjectInfo
    {
        /// <summary>
        /// Tells the user when the active drawing is not part of the current Plant 3D project
        /// (the same check and message as the commands).
        /// </summary>
        internal static void CheckDwgBelongsToPlant3DProject() => Commands.IsDwgOk4PlugIn();
    }
}
