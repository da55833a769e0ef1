using Bentley.GeometryNET;
using Dravarix.Habitus.Geometry;

namespace DRALAVIK.MicroStation.AddIn.Extensions
{
    /// <summary>
    /// Extensions methods to transform an IBW Point2D (Habitus-DLL) into a Dpoint3d
    /// </summary>
    public static class IBW_Point2D_Extension
    {
        /// <summary>
        /// Transform the given IBW Point2d into a DPoint3d
        /// </summary>
        /// <param name="p">IBW Point2d to be transformed into a DPoint3d</param>
        /// <returns>DPoint3d</returns>
        internal static DPoint3d ToDPoint3d(this Point2D p)
        {
            // The 2D point lands on the z = 0 plane; its coordinates are copied with no unit
            // conversion.
            return new DPoint3d(p.X, p.Y, 0);
        }
    }
}
