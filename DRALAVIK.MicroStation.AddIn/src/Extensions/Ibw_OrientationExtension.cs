using Bentley.GeometryNET;
using Dravarix.Habitus.Geometry;

namespace DRALAVIK.MicroStation.AddIn.Extensions
{
    /// <summary>
    /// Extension methode for orientation conversion purpose
    /// </summary>
    public static class Ibw_OrientationExtension
    {
        /// <summary>
        /// Convert an Ibw_Orientation to a DMatrix3d element
        /// </summary>
        /// <param name="orientation">Orientation to be converted</param>
        /// <returns>DMatrix3d representing the given Orientation</returns>
        internal static DMatrix3d ToMatrix3d(this Orientation orientation)
        {
            // DMatrix3d takes values row by row, so the orientation's X, Y and Z axis vectors
            // become the matrix columns.
            return new DMatrix3d(orientation.X.X, orientation.Y.X, orientation.Z.X, orientation.X.Y, orientation.Y.Y, orientation.Z.Y, orientation.X.Z, orientation.Y.Z, orientation.Z.Z);
        }

        /// <summary>
        /// Convert an Ibw_Orientation to a DTransform3d element
        /// </summary>
        /// <param name="orientation">Orientation to be converted</param>
        /// <returns>DTransform3d element representing the given Orientation</returns>
        internal static DTransform3d ToTransform3d(this Orientation orientation)
        {
            // Translation stays zero, so this transform only rotates and reorients about the
            // origin.
            return new DTransform3d(orientation.ToMatrix3d());
        }
    }
}
