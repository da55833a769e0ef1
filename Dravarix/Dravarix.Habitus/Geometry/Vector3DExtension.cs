using System.Windows.Media.Media3D;

namespace Dravarix.Habitus.Geometry
{
    public static class Vector3DExtension
    {
        /// <summary>A copy of length 1; the zero vector stays zero.</summary>
        public static Vector3D Normalized(this Vector3D v)
        {
            var length = v.Length;
            return length == 0 ? v : v / length;
        }

        /// <summary>The vector turned about axis by degrees (right-hand rule).</summary>
        public static Vector3D RotateAround(this Vector3D v, ref Vector3D axis, double degrees)
        {
            var m = Matrix3D.Identity;
            m.Rotate(new Quaternion(axis, degrees));
            return m.Transform(v);
        }
    }
}
