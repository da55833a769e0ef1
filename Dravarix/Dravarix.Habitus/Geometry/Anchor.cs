using System.Windows.Media.Media3D;

namespace Dravarix.Habitus.Geometry
{
    /// <summary>A frame: origin and axes, given in the parent frame (mm).</summary>
    public class Anchor
    {
        public Anchor(Point3D position, Orientation orientation)
        {
            Position = position;
            Orientation = orientation;
        }

        public Point3D Position { get; }
        public Orientation Orientation { get; }

        /// <summary>Axes in rows, offset row Position, so Matrix.Transform(p) = LocalToGlobal(p).</summary>
        public Matrix3D Matrix
        {
            get
            {
                var m = Orientation.RotationMatrix;
                m.OffsetX = Position.X;
                m.OffsetY = Position.Y;
                m.OffsetZ = Position.Z;
                return m;
            }
        }

        public Point3D LocalToGlobal(Point3D p) => Position + p.X * Orientation.X + p.Y * Orientation.Y + p.Z * Orientation.Z;

        public Anchor LocalToGlobal(Anchor local) => new Anchor(LocalToGlobal(local.Position), Orientation.Turn(local.Orientation));

        public override string ToString() => $"{Position} {Orientation}";
    }

    /// <summary>
    /// Circle arc of Radius in the XY plane of Anchor, centred on its origin, starting on its X axis and
    /// turning by AngleRadians about its Z axis.
    /// </summary>
    public class Arc
    {
        public Arc(Anchor anchor, double radius, double angleRadians)
        {
            Anchor = anchor;
            Radius = radius;
            AngleRadians = angleRadians;
        }

        public Anchor Anchor { get; }
        public double Radius { get; }
        public double AngleRadians { get; }
    }
}
