using System.Windows.Media.Media3D;
using Bentley.GeometryNET;

namespace DRALAVIK.MicroStation.AddIn.Extensions
{
    /// <summary>
    /// Extensions methode for Matrix3d conversion purposes
    /// </summary>
    public static class Matrix3dExtension
    {
        /// <summary>
        /// Convert a Matrix3d element to a DMatrix3d element
        /// </summary>
        /// <param name="m">Matrix3D element to be converted</param>
        /// <returns>DMatrix3d element representing the given Matrix3D element</returns>
        internal static DMatrix3d ToMatrix3d(this Matrix3D m)
        {
            // Only the upper-left 3x3 block is copied, transposed since DMatrix3d multiplies column
            // vectors; OffsetX/Y/Z and M14, M24, M34 and M44 are dropped.
            return new DMatrix3d(m.M11, m.M21, m.M31, m.M12, m.M22, m.M32, m.M13, m.M23, m.M33);
        }

        /// <summary>
        /// Convert a Matrix3d element to a DTransform3d element
        /// </summary>
        /// <param name="m">Matrix3D element to be converted</param>
        /// <returns>DTransform3d element representing the given Matrix3D element</returns>
        internal static DTransform3d ToDTransform3d(this Matrix3D m)
        {
            // The WPF offsets, stored in the fourth row, become the translation column of the
            // DTransform3d; M14, M24, M34 and M44 are ignored.
            return new DTransform3d(m.M11, m.M21, m.M31, m.OffsetX, m.M12, m.M22, m.M32, m.OffsetY, m.M13, m.M23, m.M33, m.OffsetZ);
        }
    }
}
