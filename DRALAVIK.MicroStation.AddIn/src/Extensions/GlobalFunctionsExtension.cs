using System;
using DRALAVIK.Support.Classes;

namespace DRALAVIK.MicroStation.AddIn.Extensions
{
    /// <summary>
    /// The reports of GlobalFunctions as extension methods, and the conversions of the COM command's points
    /// and vectors for LICAD.
    /// </summary>
    static class GlobalFunctionsExtension
    {
        internal static void LogAndPrint(this string s) => GlobalFunctions.LogAndPrint(s);

        internal static void LogAndPrint(this Exception ex) => GlobalFunctions.LogAndPrint(ex);

        internal static void ShowExceptionMessage(this Exception ex) => GlobalFunctions.ShowExceptionMessage(ex);

        /// <summary>
        /// A point in master units in millimetres.
        /// </summary>
        internal static Point3d ToPointInMM(this Bentley.Interop.MicroStationDGN.Point3d point)
        {
            var factor = UnitConverter.Millimeter2Uors;
            return new Point3d(point.X / factor, point.Y / factor, point.Z / factor);
        }

        /// <summary>
        /// The values are millimetres already.
        /// </summary>
        internal static Point ToPoint(this Point3d point) => new Point(point.X, point.Y, point.Z);

        internal static Vector ToVector(this Vector3d vector) => new Vector(vector.X, vector.Y, vector.Z);
    }
}
