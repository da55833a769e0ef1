// Stand-in for the Smart 3D API (CommonMiddle.dll, Ingr.SP3D.Common.Middle): positions, vectors, the 4x4 matrix
// and the geometry classes the symbols create. Matrices act on row vectors: indices 0-2 hold the image of X,
// 4-6 of Y, 8-10 of Z, 12-14 the translation; a new rotation or product applies after what the matrix holds.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Ingr.SP3D.Common.Middle
{
    public class Position
    {
        public Position() { }
        public Position(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Position(Position other) : this(other.X, other.Y, other.Z) { }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Position Offset(Vector v) => new Position(X + v.X, Y + v.Y, Z + v.Z);

        public double DistanceToPoint(Position other) => (this - other).Length;

        public static Vector operator -(Position a, Position b) => new Vector(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public override string ToString() => $"{X}, {Y}, {Z}";
    }

    public class Vector
    {
        public Vector() { }
        public Vector(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Vector(Vector other) : this(other.X, other.Y, other.Z) { }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        /// <summary>Setting the length rescales the vector.</summary>
        public double Length
        {
            get => Math.Sqrt(X * X + Y * Y + Z * Z);
            set
            {
                double l = Length;
                if (l == 0) return;
                X *= value / l; Y *= value / l; Z *= value / l;
            }
        }

        public Vector Cross(Vector v) => new Vector(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

        public double Dot(Vector v) => X * v.X + Y * v.Y + Z * v.Z;

        public static Vector operator *(Vector v, Matrix4X4 m) => m.Transform(v);

        public override string ToString() => $"{X}, {Y}, {Z}";
    }

    public class Matrix4X4
    {
        private double[] m = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        public double GetIndexValue(int index) => m[index];

        public void SetIndexValue(int index, double value) => m[index] = value;

        public Position Origin
        {
            get => new Position(m[12], m[13], m[14]);
            set { m[12] = value.X; m[13] = value.Y; m[14] = value.Z; }
        }

        /// <summary>This = this x other.</summary>
        public void MultiplyMatrix(Matrix4X4 other)
        {
            var r = new double[16];
            for (int row = 0; row < 4; row++)
                for (int col = 0; col < 4; col++)
                    for (int k = 0; k < 4; k++)
                        r[row * 4 + col] += m[row * 4 + k] * other.m[k * 4 + col];
            m = r;
        }

        public void Translate(Vector v)
        {
            var t = new Matrix4X4();
            t.Origin = new Position(v.X, v.Y, v.Z);
            MultiplyMatrix(t);
        }

        /// <summary>Turns by the angle (radians) about the axis through the origin.</summary>
        public void Rotate(double angle, Vector axis)
        {
            var k = new Vector(axis) { Length = 1 };
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var r = new Matrix4X4();
            // row i = image of unit vector i: v' = v c + (k x v) s + k (k.v) t
            r.m[0] = c + k.X * k.X * t;        r.m[1] = k.Z * s + k.X * k.Y * t;  r.m[2] = -k.Y * s + k.X * k.Z * t;
            r.m[4] = -k.Z * s + k.Y * k.X * t; r.m[5] = c + k.Y * k.Y * t;        r.m[6] = k.X * s + k.Y * k.Z * t;
            r.m[8] = k.Y * s + k.Z * k.X * t;  r.m[9] = -k.X * s + k.Z * k.Y * t; r.m[10] = c + k.Z * k.Z * t;
            MultiplyMatrix(r);
        }

        /// <summary>Turns by the angle (radians) about the axis through the point.</summary>
        public void Rotate(double angle, Vector axis, Position center)
        {
            Translate(new Vector(-center.X, -center.Y, -center.Z));
            Rotate(angle, axis);
            Translate(new Vector(center.X, center.Y, center.Z));
        }

        /// <summary>Turns the vector; the translation does not apply to it.</summary>
        public Vector Transform(Vector v)
            => new Vector(v.X * m[0] + v.Y * m[4] + v.Z * m[8], v.X * m[1] + v.Y * m[5] + v.Z * m[9], v.X * m[2] + v.Y * m[6] + v.Z * m[10]);

        internal Position Transform(Position p)
            => new Position(p.X * m[0] + p.Y * m[4] + p.Z * m[8] + m[12], p.X * m[1] + p.Y * m[5] + p.Z * m[9] + m[13], p.X * m[2] + p.Y * m[6] + p.Z * m[10] + m[14]);
    }

    public static class Math3d
    {
        public static double DistanceTolerance => 1e-6;
    }

    public interface ICurve { }

    /// <summary>A curve or surface defined by points; Transform moves those points.</summary>
    public abstract class Geometry3d
    {
        private readonly List<Position> points;
        private readonly List<Geometry3d> parts;

        protected Geometry3d(IEnumerable<Position> points, params object[] parts)
        {
            this.points = points.Select(p => new Position(p)).ToList();
            this.parts = parts.OfType<Geometry3d>().ToList();
        }

        public void Transform(Matrix4X4 matrix)
        {
            for (int i = 0; i < points.Count; i++)
                points[i] = matrix.Transform(points[i]);
            parts.ForEach(p => p.Transform(matrix));
        }
    }

    public class Line3d : Geometry3d, ICurve
    {
        public Line3d(Position start, Position end) : base(new[] { start, end }) { }
    }

    public class Circle3d : Geometry3d, ICurve
    {
        /// <summary>
        /// This stub keeps only the center and the point one normal length away from it, so the
        /// radius is dropped; a real Circle3d keeps its radius.
        /// </summary>
        public Circle3d(Position center, Vector normal, double radius) : base(new[] { center, center.Offset(normal) }) { }
    }

    public class Arc3d : Geometry3d, ICurve
    {
        public Arc3d(Position center, Vector normal, Position start, Position end) : base(new[] { center, center.Offset(normal), start, end }) { }
    }

    public class LineString3d : Geometry3d, ICurve
    {
        public LineString3d(Collection<Position> points) : base(points) { }
        public LineString3d(SP3DConnection connection, Collection<Position> points) : base(points) { }
    }

    public class ComplexString3d : Geometry3d, ICurve
    {
        public ComplexString3d(Collection<ICurve> curves) : base(new Position[0], curves.Cast<object>().ToArray()) { }
    }

    public class Projection3d : Geometry3d
    {
        public Projection3d(ICurve curve, Vector direction, double length, bool surfaceBool)
            : base(new[] { new Position().Offset(new Vector(direction) { Length = length }) }, curve) { }
        public Projection3d(SP3DConnection connection, ICurve curve, Vector direction, double length, bool surfaceBool)
            : this(curve, direction, length, surfaceBool) { }
    }

    public class Revolution3d : Geometry3d
    {
        /// <summary>
        /// This stub keeps only the center, a point one axis length along the axis, and the
        /// profile, so the angle and surfaceBool are dropped; a real Revolution3d sweeps the
        /// profile through that angle.
        /// </summary>
        public Revolution3d(SP3DConnection connection, ICurve curve, Vector axis, Position center, double angle, bool surfaceBool)
            : base(new[] { center, center.Offset(axis) }, curve) { }
    }

    public class Ruled3d : Geometry3d
    {
        public Ruled3d(ICurve curve1, ICurve curve2, bool surfaceBool) : base(new Position[0], curve1, curve2) { }
        public Ruled3d(SP3DConnection connection, ICurve curve1, ICurve curve2, bool surfaceBool) : this(curve1, curve2, surfaceBool) { }
    }
}
