// Stand-in for the Tekla Structures Open API (assembly Tekla.Structures): only the members this repo calls.
using System;

namespace Tekla.Structures.Geometry3d
{
    /// <summary>Base of the geometry types.</summary>
    public class Object
    {
    }

    public class Point : Object
    {
        internal double X, Y, Z;

        public Point() { }

        public Point(double x, double y, double z)
        {
            X = x; Y = y; Z = z;
        }

        public static bool AreEqual(Point p1, Point p2) =>
            Math.Abs(p1.X - p2.X) < 1e-9 && Math.Abs(p1.Y - p2.Y) < 1e-9 && Math.Abs(p1.Z - p2.Z) < 1e-9;

        public override string ToString() => $"({X}, {Y}, {Z})";

        internal Point Clone() => new Point(X, Y, Z);
    }

    public class Vector : Point
    {
        public Vector(double x, double y, double z) : base(x, y, z) { }

        internal double Dot(Vector v) => X * v.X + Y * v.Y + Z * v.Z;

        internal Vector Cross(Vector v) => new Vector(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

        internal Vector Normalized()
        {
            var l = Math.Sqrt(Dot(this));
            return new Vector(X / l, Y / l, Z / l);
        }
    }

    /// <summary>An origin with two axes; the third axis is their cross product.</summary>
    public class CoordinateSystem
    {
        internal Point Origin;
        internal Vector AxisX, AxisY;

        public CoordinateSystem() : this(new Point(), new Vector(1, 0, 0), new Vector(0, 1, 0)) { }

        public CoordinateSystem(Point origin, Vector axisX, Vector axisY)
        {
            Origin = origin; AxisX = axisX; AxisY = axisY;
        }

        /// <summary>Unit axes X, Y, Z, with Y made perpendicular to X.</summary>
        internal Vector[] Axes()
        {
            var x = AxisX.Normalized();
            var z = x.Cross(AxisY).Normalized();
            return new[] { x, z.Cross(x), z };
        }

        /// <summary>Moves p, given in global coordinates relative to <paramref name="from"/>,
        /// to the same local place relative to <paramref name="to"/>.</summary>
        internal static void Map(Point p, CoordinateSystem from, CoordinateSystem to)
        {
            var f = from.Axes();
            var t = to.Axes();
            var d = new Vector(p.X - from.Origin.X, p.Y - from.Origin.Y, p.Z - from.Origin.Z);
            double lx = d.Dot(f[0]), ly = d.Dot(f[1]), lz = d.Dot(f[2]);
            p.X = to.Origin.X + lx * t[0].X + ly * t[1].X + lz * t[2].X;
            p.Y = to.Origin.Y + lx * t[0].Y + ly * t[1].Y + lz * t[2].Y;
            p.Z = to.Origin.Z + lx * t[0].Z + ly * t[1].Z + lz * t[2].Z;
        }
    }
}
