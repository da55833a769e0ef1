namespace Dravarix.Habitus.Geometry.Curves
{
    /// <summary>A corner of a closed profile; a fillet radius of 0 is a sharp corner.</summary>
    public class PositionWithFillet
    {
        public PositionWithFillet(in Point2D position, double filletRadius = 0)
        {
            Position = position;
            FilletRadius = filletRadius;
        }

        public Point2D Position { get; }
        public double X => Position.X;
        public double Y => Position.Y;
        public double FilletRadius { get; }

        public override string ToString() => $"{Position} r={FilletRadius}";
    }
}
