/*
 * Plane points and vectors for profile geometry. Subtracting two points gives the vector between
 * them, and adding a vector moves a point; ArcSegment.TryFromFillet builds its tangent points and
 * centre this way. Both types are immutable and compare component by component with exact double
 * equality.
 */
using System;

namespace Dravarix.Habitus.Geometry
{
    /// <summary>A point of a plane profile (mm).</summary>
    public readonly struct Point2D : IEquatable<Point2D>
    {
        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }

        /// <summary>
        /// Order matters: a - b points from b to a, so (5; 2) - (1; 1) = &lt;4; 1&gt;.
        /// </summary>
        public static Vector2D operator -(Point2D a, Point2D b) => new Vector2D(a.X - b.X, a.Y - b.Y);
        public static Point2D operator +(Point2D p, Vector2D v) => new Point2D(p.X + v.X, p.Y + v.Y);

        public bool Equals(Point2D other) => X == other.X && Y == other.Y;
        public override bool Equals(object obj) => obj is Point2D p && Equals(p);
        /// <summary>
        /// Multiplication binds before ^, so this is (X hash · 397) xor Y hash; equal components
        /// give equal hashes, as Equals requires.
        /// </summary>
        public override int GetHashCode() => X.GetHashCode() * 397 ^ Y.GetHashCode();
        public override string ToString() => $"({X}; {Y})";
    }

    /// <summary>A vector of a plane profile (mm).</summary>
    public readonly struct Vector2D : IEquatable<Vector2D>
    {
        public Vector2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
        /// <summary>
        /// Euclidean length, so &lt;3; 4&gt; gives 5. ArcSegment scales by its inverse to get unit
        /// arms.
        /// </summary>
        public double Length => System.Math.Sqrt(X * X + Y * Y);

        public static Vector2D operator *(Vector2D v, double f) => new Vector2D(v.X * f, v.Y * f);
        public static Vector2D operator +(Vector2D a, Vector2D b) => new Vector2D(a.X + b.X, a.Y + b.Y);
        public static bool operator ==(Vector2D a, Vector2D b) => a.Equals(b);
        public static bool operator !=(Vector2D a, Vector2D b) => !a.Equals(b);

        public bool Equals(Vector2D other) => X == other.X && Y == other.Y;
        public override bool Equals(object obj) => obj is Vector2D v && Equals(v);
        public override int GetHashCode() => X.GetHashCode() * 397 ^ Y.GetHashCode();
        public override string ToString() => $"<{X}; {Y}>";
    }
}
