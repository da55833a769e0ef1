using System.Windows.Media.Media3D;
using Bentley.GeometryNET;
using DRALAVIK.Support.Classes;

namespace DRALAVIK.MicroStation.AddIn.Extensions
{
    public static class Vector3Dextension
    {
        /// <summary>
        /// Convert a Vector3D element to a DPoint3d element
        /// </summary>
        /// <param name="v">Element to be converted</param>
        /// <returns>DPoint3d element representing the given Vector3D</returns>
        public static DPoint3d ToDPoint3d(this Vector3D v)
        {
            // A direction becomes a position with the same numbers, e.g. (1,0,0) becomes the point
            // (1,0,0); no unit conversion.
            return new DPoint3d(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// Convert a Vector3D element to a DVector3d element
        /// </summary>
        /// <param name="v3D">Element to be converted</param>
        /// <returns>DVector3d element representing the given Vector3D</returns>
        public static DVector3d ToVector3d(this Vector3D v3D)
        {
            // Components are copied unchanged: the length is kept and the vector is not
            // normalised.
            return new DVector3d(v3D.X, v3D.Y, v3D.Z);
        }

        /// <summary>
        /// Convert a DVector3d element to a Vector element
        /// </summary>
        /// <param name="v3D">DVector3d element to be converted</param>
        /// <returns>Vector element representing the given DVector3d</returns>
        public static Vector ToVector(this DVector3d v3D)
        {
            // The components go back as they are, with no UOR to millimetre conversion, unlike
            // ToPointInMM.
            return new Vector(v3D.X, v3D.Y, v3D.Z);
        }
    }
}
