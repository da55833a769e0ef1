// Stand-in for MicroStation's COM object model (Bentley.Interop.MicroStationDGN points, vectors, matrices):
// only what this product calls, with plain arithmetic.
using System;

namespace Bentley.Interop.MicroStationDGN
{
    public struct Point3d
    {
        public double X;
        public double Y;
        public double Z;

        internal Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
    }

    public struct Vector3d
    {
        public double X;
        public double Y;
        public double Z;

        internal Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        internal double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
    }

    /// <summary>A 3x3 matrix stored by rows.</summary>
    public struct Matrix3d
    {
        internal Vector3d Row0, Row1, Row2;

        internal Matrix3d(double xx, double xy, double xz, double yx, double yy, double yz, double zx, double zy, double zz)
        {
            Row0 = new Vector3d(xx, xy, xz);
            Row1 = new Vector3d(yx, yy, yz);
            Row2 = new Vector3d(zx, zy, zz);
        }

        internal static Matrix3d Identity => new Matrix3d(1, 0, 0, 0, 1, 0, 0, 0, 1);

        internal Vector3d Times(Vector3d v) => new Vector3d(Dot(Row0, v), Dot(Row1, v), Dot(Row2, v));

        internal Matrix3d Transposed => new Matrix3d(Row0.X, Row1.X, Row2.X, Row0.Y, Row1.Y, Row2.Y, Row0.Z, Row1.Z, Row2.Z);

        internal Matrix3d Times(Matrix3d b)
        {
            var t = b.Transposed;
            return new Matrix3d(Dot(Row0, t.Row0), Dot(Row0, t.Row1), Dot(Row0, t.Row2),
                                Dot(Row1, t.Row0), Dot(Row1, t.Row1), Dot(Row1, t.Row2),
                                Dot(Row2, t.Row0), Dot(Row2, t.Row1), Dot(Row2, t.Row2));
        }

        internal static double Dot(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
    }

    /// <summary>p' = Matrix p + Translation.</summary>
    public struct Transform3d
    {
        internal Matrix3d Matrix;
        internal Vector3d Translation;

        internal static Transform3d Identity => new Transform3d { Matrix = Matrix3d.Identity };

        internal Point3d Times(Point3d p)
        {
            var v = Matrix.Times(new Vector3d(p.X, p.Y, p.Z));
            return new Point3d(v.X + Translation.X, v.Y + Translation.Y, v.Z + Translation.Z);
        }

        /// <summary>This transform applied after <paramref name="first"/>.</summary>
        internal Transform3d After(Transform3d first)
        {
            var t = Matrix.Times(first.Translation);
            return new Transform3d { Matrix = Matrix.Times(first.Matrix), Translation = new Vector3d(t.X + Translation.X, t.Y + Translation.Y, t.Z + Translation.Z) };
        }
    }

    /// <summary>A unit of length of the model.</summary>
    public struct MeasurementUnit
    {
        public string Label;
        public double UnitsPerMeter;
    }
}
