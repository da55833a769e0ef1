using System;

namespace Dravarix.Habitus.Geometry.Curves
{
    /// <summary>The arc that rounds a profile corner; angles in degrees, measured from the centre.</summary>
    public class ArcSegment
    {
        private ArcSegment(Point2D start, Point2D end, Point2D center, double radius)
        {
            Start = start;
            End = end;
            Center = center;
            Radius = radius;
        }

        public Point2D Start { get; }
        public Point2D End { get; }
        public Point2D Center { get; }
        public double Radius { get; }
        public double StartAngle => Angle(Start);
        public double EndAngle => Angle(End);

        private double Angle(Point2D p) => System.Math.Atan2(p.Y - Center.Y, p.X - Center.X) * 180.0 / System.Math.PI;

        /// <summary>
        /// The arc of radius |radius| tangent to both arms of the corner; null when an arm has no length or
        /// the arms are parallel.
        /// </summary>
        public static ArcSegment TryFromFillet(in Point2D corner, in Vector2D toPrevious, in Vector2D toNext, double radius)
        {
            double r = System.Math.Abs(radius), lu = toPrevious.Length, lv = toNext.Length;
            if (r == 0 || lu == 0 || lv == 0)
                return null;
            var u = toPrevious * (1 / lu);
            var v = toNext * (1 / lv);
            var cos = System.Math.Max(-1, System.Math.Min(1, u.X * v.X + u.Y * v.Y));
            var alpha = System.Math.Acos(cos) / 2;
            if (alpha < 1e-9 || System.Math.PI / 2 - alpha < 1e-9)
                return null;
            var t = r / System.Math.Tan(alpha);
            var bisector = u + v;
            var center = corner + bisector * (r / System.Math.Sin(alpha) / bisector.Length);
            return new ArcSegment(corner + u * t, corner + v * t, center, r);
        }

        public override string ToString() => $"Arc {Start} -> {End} around {Center}";
    }
}
