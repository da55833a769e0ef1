using Autodesk.AutoCAD.DatabaseServices;

namespace DRALAVIK.AutoCAD.Plugin
{
    public static partial class XData
    {
        // Dictionary and RegApp names of the support and part records (same values as AppName_Support/AppName_Part).
        public const string DRALAVIK_SUPPORT = AppName_Support;
        public const string DRALAVIK_PART = AppName_Part;

        /// <summary>
        /// Type code and value of one result-buffer entry, for the generic key/value walk of ToEnumerator.
        /// </summary>
        private static int GetKey<T>(T entry) => entry is TypedValue tv ? tv.TypeCode : -1;
        private static object GetValue<T>(T entry) => entry is TypedValue tv ? tv.Value : null;
    }
}
