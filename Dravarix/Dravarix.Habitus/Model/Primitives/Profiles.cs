using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Geometry.Curves;

namespace Dravarix.Habitus.Model.Primitives
{
    /// <summary>
    /// A closed profile in the XY plane of Anchor, moved by LocalOrigin in that frame and extruded along
    /// its Z axis (= directionOfX × directionOfZ adjusted) by Height.
    /// </summary>
    public class ExtrusionData : AnyPrimitive
    {
        public ExtrusionData(Point3D start, Vector3D directionOfX, Vector3D directionOfZ, Point3D offset, double height, List<PositionWithFillet> vertices)
        {
            Anchor = new Anchor(start, Orientation.FromXAndAdjustedY(directionOfX, directionOfZ));
            LocalOrigin = offset;
            Height = height;
            Vertices = vertices;
        }

        public Anchor Anchor { get; }
        public Point3D APosition => Anchor.Position;
        public Point3D LocalOrigin { get; }
        public double Height { get; }
        public IList<PositionWithFillet> Vertices { get; }
        public override bool HasVolume => Height > 0 && Vertices != null && Vertices.Count >= 3;
    }

    /// <summary>A profile in the local XY plane, moved by Origin, turned by Orientation, revolved by Angle (degrees).</summary>
    public class RevolutionData : AnyPrimitive
    {
        public RevolutionData(IList<PositionWithFillet> vertices, Point3D origin, Orientation orientation, double angle)
        {
            Vertices = vertices;
            Origin = origin;
            Orientation = orientation;
            Angle = angle;
        }

        public IList<PositionWithFillet> Vertices { get; }
        public Point3D Origin { get; }
        public Orientation Orientation { get; }
        public double Angle { get; }
        public override bool HasVolume => Angle != 0 && Vertices != null && Vertices.Count >= 3;
    }

    /// <summary>A rectangle section (Width × Height) for a spine.</summary>
    public class RectangleForSpineData
    {
        public RectangleForSpineData(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }
    }

    /// <summary>A ring section (outer and inner diameter) for a spine.</summary>
    public class AnnulusForSpineData
    {
        public AnnulusForSpineData(double outerDiameter, double innerDiameter)
        {
            OuterDiameter = outerDiameter;
            InnerDiameter = innerDiameter;
        }

        public double OuterDiameter { get; }
        public double InnerDiameter { get; }
    }

    /// <summary>A box section for a spine.</summary>
    public class BoxingData
    {
        public BoxingData(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }
        public RectangleForSpineData ToRectangleForSpineData() => new RectangleForSpineData(Width, Height);
    }

    /// <summary>A tube section for a spine.</summary>
    public class TubingData
    {
        public TubingData(double outerDiameter, double innerDiameter)
        {
            OuterDiameter = outerDiameter;
            InnerDiameter = innerDiameter;
        }

        public double OuterDiameter { get; }
        public double InnerDiameter { get; }
        public ProfileForSpineData ToProfileForSpineData() => new ProfileForSpineData(new AnnulusForSpineData(OuterDiameter, InnerDiameter));
    }

    /// <summary>A corner of a spine profile; the changes along the spine are 0 for the plain sections.</summary>
    public class ProfileVertex : PositionWithFillet
    {
        public ProfileVertex(in Point2D position, double filletRadius) : base(position, filletRadius) { }

        public double FilletRadiusChange { get; }
        public Vector2D PositionChange { get; }
    }

    /// <summary>A closed section as filleted corners, in the spine frame turned by Axis.</summary>
    public class ProfileForSpineData
    {
        public ProfileForSpineData(RectangleForSpineData data)
        {
            double w = data.Width / 2, h = data.Height / 2;
            Vertices = new List<ProfileVertex> { Corner(-w, -h, 0), Corner(w, -h, 0), Corner(w, h, 0), Corner(-w, h, 0) };
        }

        /// <summary>The outer circle as four corners filleted by the radius (the inner one is not cut).</summary>
        public ProfileForSpineData(AnnulusForSpineData data)
        {
            var r = data.OuterDiameter / 2;
            Vertices = new List<ProfileVertex> { Corner(-r, -r, r), Corner(r, -r, r), Corner(r, r, r), Corner(-r, r, r) };
        }

        public Vector2D Axis { get; } = new Vector2D(1, 0);
        public IList<ProfileVertex> Vertices { get; }

        private static ProfileVertex Corner(double x, double y, double radius) => new ProfileVertex(new Point2D(x, y), radius);
    }
}
