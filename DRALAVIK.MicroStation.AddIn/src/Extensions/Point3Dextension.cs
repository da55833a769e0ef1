using System.Windows.Media.Media3D;
using Bentley.GeometryNET;
using DRALAVIK.Support.Classes;

namespace DRALAVIK.MicroStation.AddIn.Extensions
{
    /// <summary>
    /// Extensions methods for conversion purposes from Point3D und DPoint3d element
    /// </summary>
    public static class Point3Dextension
    {
        /// <summary>
        /// Convert a Point3D element to a DPoint3d element
        /// </summary>
        /// <param name="point3D">Element to be converted</param>
        /// <returns>DPoint3d element representing the given Point3D</returns>
        public static DPoint3d ToDPoint3d(this Point3D point3D)
        {
            // The components are copied as is, so the result keeps whatever unit the Point3D used,
            // UORs or otherwise.
            return new DPoint3d(point3D.X, point3D.Y, point3D.Z);
        }

        /// <summary>
        /// Convert a DPoint3d element and convert it into a Point element that holds the coordinates in millimeter
        /// </summary>
        /// <param name="Dpoint3D">DPoint3d element to be converted</param>
        /// <returns>Point element representing the given DPoint3d in millimeter</returns>
        public static Point ToPointInMM(this DPoint3d Dpoint3D)
        {
            // Each axis is converted from UORs to millimetres separately, and the result leaves
            // the Bentley types for Point.
            return new Point(global::UnitConverter.Uors2mm(Dpoint3D.X), global::UnitConverter.Uors2mm(Dpoint3D.Y), global::UnitConverter.Uors2mm(Dpoint3D.Z));
        }
    }
}
