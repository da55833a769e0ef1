using Teigha.DatabaseServices;

namespace DRALAVIK.BricsCAD.Plugin
{
    public static partial class XData
    {
        /// <summary>
        /// The group code of an element of a result buffer.
        /// </summary>
        static int GetKey<T>(T item) => ((TypedValue)(object)item).TypeCode;

        /// <summary>
        /// The value of an element of a result buffer.
        /// </summary>
        static object GetValue<T>(T item) => ((TypedValue)(object)item).Value;
    }
}
