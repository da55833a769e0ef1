// Stand-in for MicroStation's API (Bentley.GeometryNET points, vectors, matrices, transforms): only the members
// this product calls, with plain arithmetic.
using System;

namespace Bentley.GeometryNET
{
    public struct DPoint3d
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public DPoint3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static DPoint3d Zero => new DPoint3d(0, 0, 0);
        public static DPoint3d FromXYZ(double x, double y, double z) => new DPoint3d(x, y, z);

        public static DVector3d operator -(DPoint3d a, DPoint3d b) => new DVector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static DPoint3d operator +(DPoint3d a, DPoint3d b) => new DPoint3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static DPoint3d operator +(DPoint3d a, DVector3d b) => new DPoint3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static DPoint3d operator *(DPoint3d a, double s) => new DPoint3d(a.X * s, a.Y * s, a.Z * s);
        public static explicit operator DPoint3d(DVector3d v) => new DPoint3d(v.X, v.Y, v.Z);

        public override string ToString() => $"({X}, {Y}, {Z})";
    }

    public struct DVector3d
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public DVector3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static DVector3d FromXYZ(double x, double y, double z) => new DVector3d(x, y, z);
        public static DVector3d UnitX => new DVector3d(1, 0, 0);
        public static DVector3d UnitY => new DVector3d(0, 1, 0);
        public static DVector3d UnitZ => new DVector3d(0, 0, 1);

        public static DVector3d operator *(double s, DVector3d v) => new DVector3d(s * v.X, s * v.Y, s * v.Z);

        internal double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
    }

    /// <summary>Rows of a 3x3 matrix.</summary>
    public struct DMatrix3d
    {
        internal readonly double[] m;

        public DMatrix3d(double xx, double xy, double xz, double yx, double yy, double yz, double zx, double zy, double zz)
        {
            m = new[] { xx, xy, xz, yx, yy, yz, zx, zy, zz };
        }

        /// <summary>
        /// A DMatrix3d with no array, as from default or new DMatrix3d(), reads as the identity
        /// here, so a default DTransform3d maps each point to itself; the library's DMatrix3d is a
        /// plain struct of doubles whose default is all zeros.
        /// </summary>
        internal double this[int row, int col] => m == null ? (row == col ? 1 : 0) : m[row * 3 + col];

        public static DMatrix3d Identity => new DMatrix3d(1, 0, 0, 0, 1, 0, 0, 0, 1);

        /// <summary>Right-handed rotation about the axis 0 = X, 1 = Y, 2 = Z.</summary>
        public static DMatrix3d Rotation(int axis, Angle angle)
        {
            double c = Math.Cos(angle.Radians), s = Math.Sin(angle.Radians);
            switch (axis)
            {
                case 0: return new DMatrix3d(1, 0, 0, 0, c, -s, 0, s, c);
                case 1: return new DMatrix3d(c, 0, s, 0, 1, 0, -s, 0, c);
                default: return new DMatrix3d(c, -s, 0, s, c, 0, 0, 0, 1);
            }
        }

        public static DVector3d operator *(DMatrix3d a, DVector3d v) => new DVector3d(
            a[0, 0] * v.X + a[0, 1] * v.Y + a[0, 2] * v.Z,
            a[1, 0] * v.X + a[1, 1] * v.Y + a[1, 2] * v.Z,
            a[2, 0] * v.X + a[2, 1] * v.Y + a[2, 2] * v.Z);

        internal static DMatrix3d Multiply(DMatrix3d a, DMatrix3d b)
        {
            var r = new double[9];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    r[i * 3 + j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j];
            return new DMatrix3d(r[0], r[1], r[2], r[3], r[4], r[5], r[6], r[7], r[8]);
        }
    }

    /// <summary>A 3x3 matrix and a translation: p' = M p + t.</summary>
    public struct DTransform3d
    {
        internal DMatrix3d Matrix;
        internal DVector3d Translation;

        public DTransform3d(DMatrix3d matrix) { Matrix = matrix; Translation = new DVector3d(0, 0, 0); }

        public DTransform3d(double xx, double xy, double xz, double yx, double yy, double yz, double zx, double zy, double zz)
            : this(new DMatrix3d(xx, xy, xz, yx, yy, yz, zx, zy, zz)) { }

        /// <summary>Three rows, each of three matrix entries followed by the translation entry.</summary>
        public DTransform3d(double xx, double xy, double xz, double tx, double yx, double yy, double yz, double ty, double zx, double zy, double zz, double tz)
        {
            Matrix = new DMatrix3d(xx, xy, xz, yx, yy, yz, zx, zy, zz);
            Translation = new DVector3d(tx, ty, tz);
        }

        public static DTransform3d Identity => new DTransform3d(DMatrix3d.Identity);

        public static DTransform3d FromTranslation(double x, double y, double z) =>
            new DTransform3d(DMatrix3d.Identity) { Translation = new DVector3d(x, y, z) };

        public static DTransform3d FromTranslation(DVector3d v) => FromTranslation(v.X, v.Y, v.Z);

        /// <summary>Rodrigues rotation about the line through origin along direction.</summary>
        public static DTransform3d FromRotationAroundLine(DPoint3d origin, DVector3d direction, Angle angle)
        {
            double len = direction.Length;
            double x = direction.X / len, y = direction.Y / len, z = direction.Z / len;
            double c = Math.Cos(angle.Radians), s = Math.Sin(angle.Radians), t = 1 - c;
            var m = new DMatrix3d(
                t * x * x + c, t * x * y - s * z, t * x * z + s * y,
                t * x * y + s * z, t * y * y + c, t * y * z - s * x,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c);
            var o = new DVector3d(origin.X, origin.Y, origin.Z);
            var mo = m * o;
            return new DTransform3d(m) { Translation = new DVector3d(o.X - mo.X, o.Y - mo.Y, o.Z - mo.Z) };
        }

        /// <summary>
        /// Frame with its X axis along xVector and Z axis perpendicular to xVector and zVector (Y completes it);
        /// the second result is the inverse. False when the vectors are zero or parallel.
        /// </summary>
        public static bool TryOrthogonalFrameFromOriginAndXZVectors(DPoint3d origin, DVector3d xVector, DVector3d zVector,
            out DTransform3d localToWorld, out DTransform3d worldToLocal)
        {
            localToWorld = worldToLocal = Identity;
            var x = Normalize(xVector);
            var y = Normalize(Cross(zVector, x));
            if (x.Length == 0 || y.Length == 0 || double.IsNaN(x.Length) || double.IsNaN(y.Length))
                return false;
            var z = Cross(x, y);
            var m = new DMatrix3d(x.X, y.X, z.X, x.Y, y.Y, z.Y, x.Z, y.Z, z.Z);
            localToWorld = new DTransform3d(m) { Translation = new DVector3d(origin.X, origin.Y, origin.Z) };
            var mt = new DMatrix3d(x.X, x.Y, x.Z, y.X, y.Y, y.Z, z.X, z.Y, z.Z);
            var back = mt * new DVector3d(origin.X, origin.Y, origin.Z);
            worldToLocal = new DTransform3d(mt) { Translation = new DVector3d(-back.X, -back.Y, -back.Z) };
            return true;
        }

        internal DPoint3d Multiply(DPoint3d p)
        {
            var v = Matrix * new DVector3d(p.X, p.Y, p.Z);
            return new DPoint3d(v.X + Translation.X, v.Y + Translation.Y, v.Z + Translation.Z);
        }

        /// <summary>The transform that applies <paramref name="second"/> after <paramref name="first"/>.</summary>
        internal static DTransform3d Then(DTransform3d first, DTransform3d second)
        {
            var t = second.Matrix * first.Translation;
            return new DTransform3d(DMatrix3d.Multiply(second.Matrix, first.Matrix))
            { Translation = new DVector3d(t.X + second.Translation.X, t.Y + second.Translation.Y, t.Z + second.Translation.Z) };
        }

        private static DVector3d Normalize(DVector3d v) => (1 / v.Length) * v;
        private static DVector3d Cross(DVector3d a, DVector3d b) =>
            new DVector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
    }

    public struct Angle
    {
        internal double Radians { get; private set; }

        public static Angle FromDegrees(double degrees) => new Angle { Radians = DegreesToRadians(degrees) };
        public static Angle FromRadians(double radians) => new Angle { Radians = radians };
        public static double DegreesToRadians(double degrees) => degrees * Math.PI / 180;
    }
}
