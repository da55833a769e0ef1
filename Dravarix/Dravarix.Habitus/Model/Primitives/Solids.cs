/*
 * Immutable descriptions of the basic solids that a construction passes to the Add methods of
 * IPainter3D, in mm. Each constructor stores its arguments as get-only properties without checking
 * them. Derived members such as TopCenter, the pyramid axes and the torus end points and tangents
 * are recomputed from those values on every read. HasVolume tells from the sizes alone whether the
 * solid encloses any space. The cylinder, dish, pyramid and snout stand on a bottom centre with
 * Orientation.Z pointing up, while both tori share TorusData, which works in the frame of Arc's
 * anchor.
 */
using System.Windows.Media.Media3D;
using Dravarix.Habitus.Geometry;

namespace Dravarix.Habitus.Model.Primitives
{
    /// <summary>Box centred on Center, edges along the painter axes.</summary>
    public class CuboidData : AnyPrimitive
    {
        /// <summary>
        /// A zero or negative length is stored as given; only HasVolume reports it, so a caller
        /// that must not draw empty boxes has to test it.
        /// </summary>
        public CuboidData(Point3D center, double xLength, double yLength, double zLength)
        {
            Center = center;
            XLength = xLength;
            YLength = yLength;
            ZLength = zLength;
        }

        public Point3D Center { get; }
        public double XLength { get; }
        public double YLength { get; }
        public double ZLength { get; }
        public override bool HasVolume => XLength > 0 && YLength > 0 && ZLength > 0;
    }

    /// <summary>Cylinder standing on BottomCenter along Orientation.Z.</summary>
    public class CylinderData : AnyPrimitive
    {
        public CylinderData(Point3D bottomCenter, Orientation orientation, double height, double diameter)
        {
            BottomCenter = bottomCenter;
            Orientation = orientation;
            Height = height;
            Diameter = diameter;
        }

        public Point3D BottomCenter { get; }
        public Orientation Orientation { get; }
        public double Height { get; }
        public double Diameter { get; }
        public Vector3D Axis => Orientation.Z;
        public Point3D TopCenter => BottomCenter + Axis * Height;
        /// <summary>
        /// Both Height and Diameter must be strictly positive; a negative Height would otherwise
        /// put TopCenter below BottomCenter.
        /// </summary>
        public override bool HasVolume => Height > 0 && Diameter > 0;
    }

    /// <summary>Cap standing on BottomCenter along Orientation.Z; a half sphere when Height is Diameter/2.</summary>
    public class DishData : AnyPrimitive
    {
        public DishData(Point3D bottomCenter, Orientation orientation, double height, double diameter)
        {
            BottomCenter = bottomCenter;
            Orientation = orientation;
            Height = height;
            Diameter = diameter;
        }

        public Point3D BottomCenter { get; }
        public Orientation Orientation { get; }
        public double Height { get; }
        public double Diameter { get; }
        /// <summary>
        /// This is an exact floating-point comparison: Height 50 with Diameter 100 gives true, but
        /// Height 50.0000001 gives false.
        /// </summary>
        public bool IsShpereSegment => Height == Diameter / 2;
        public Point3D TopCenter => BottomCenter + Orientation.Z * Height;
        public override bool HasVolume => Height > 0 && Diameter > 0;
    }

    /// <summary>Rectangular frustum: bottom B × C widths on BottomCenter, top shifted by the offsets.</summary>
    public class PyramidData : AnyPrimitive
    {
        public PyramidData(Point3D bottomCenter, Orientation orientation, double height, double bottomBWidth, double bottomCWidth,
            double topBWidth, double topCWidth, double topBOffset, double topCOffset)
        {
            BottomCenter = bottomCenter;
            Orientation = orientation;
            Height = height;
            BottomBWidth = bottomBWidth;
            BottomCWidth = bottomCWidth;
            TopBWidth = topBWidth;
            TopCWidth = topCWidth;
            TopBOffset = topBOffset;
            TopCOffset = topCOffset;
        }

        public Point3D BottomCenter { get; }
        public Orientation Orientation { get; }
        /// <summary>
        /// B and C are the local X and Y axes, so the B widths span Orientation.X and the C widths
        /// span Orientation.Y.
        /// </summary>
        public Vector3D BAxis => Orientation.X;
        public Vector3D CAxis => Orientation.Y;
        public Vector3D Up => Orientation.Z;
        public double Height { get; }
        public double BottomBWidth { get; }
        public double BottomCWidth { get; }
        public double TopBWidth { get; }
        public double TopCWidth { get; }
        public double TopBOffset { get; }
        public double TopCOffset { get; }
        /// <summary>
        /// Example with Orientation axes equal to the world axes: BottomCenter (0,0,0), Height 200,
        /// TopBOffset 10 and TopCOffset -5 give a TopCenter of (10,-5,200).
        /// </summary>
        public Point3D TopCenter => BottomCenter + Up * Height + BAxis * TopBOffset + CAxis * TopCOffset;
        /// <summary>
        /// Only the bottom widths are checked, so a top width of 0 still counts as a solid and
        /// gives a pointed top.
        /// </summary>
        public override bool HasVolume => Height > 0 && BottomBWidth > 0 && BottomCWidth > 0;
    }

    /// <summary>Truncated cone along Orientation.Z, top shifted by TopBOffset along Orientation.X.</summary>
    public class SnoutData : AnyPrimitive
    {
        /// <summary>
        /// With topBOffset left at 0 the top circle is centred straight above BottomCenter.
        /// </summary>
        public SnoutData(Point3D bottomCenter, Orientation orientation, double height, double bottomDiameter, double topDiameter, double topBOffset = 0)
        {
            BottomCenter = bottomCenter;
            Orientation = orientation;
            Height = height;
            BottomDiameter = bottomDiameter;
            TopDiameter = topDiameter;
            TopBOffset = topBOffset;
        }

        public Point3D BottomCenter { get; }
        public Orientation Orientation { get; }
        public double Height { get; }
        public double BottomDiameter { get; }
        public double TopDiameter { get; }
        public double TopBOffset { get; }
        public Point3D TopCenter => BottomCenter + Orientation.Z * Height + Orientation.X * TopBOffset;
        /// <summary>
        /// A cone with one diameter 0 still has volume; only both diameters 0, or a Height that is
        /// not positive, makes it empty.
        /// </summary>
        public override bool HasVolume => Height > 0 && (BottomDiameter > 0 || TopDiameter > 0);
    }

    /// <summary>
    /// A section swept along Arc; B is the arc start, A its end, the directions point away from the arc
    /// to the corner the two tangents meet in.
    /// </summary>
    public abstract class TorusData : AnyPrimitive
    {
        protected TorusData(Arc arc, double diameter)
        {
            Arc = arc;
            Diameter = diameter;
        }

        public Arc Arc { get; }
        public double Diameter { get; }
        /// <summary>
        /// B is the point at angle 0, on the anchor's X axis at Arc.Radius; for a radius of 100
        /// that is local (100,0,0).
        /// </summary>
        public Point3D BPosition => Arc.Anchor.LocalToGlobal(new Point3D(Arc.Radius, 0, 0));
        /// <summary>
        /// A lies at angle AngleRadians in the anchor's XY plane; for radius 100 and a quarter turn
        /// (π/2) it is local (0,100,0), up to rounding of the cosine.
        /// </summary>
        public Point3D APosition => Arc.Anchor.LocalToGlobal(new Point3D(Arc.Radius * System.Math.Cos(Arc.AngleRadians), Arc.Radius * System.Math.Sin(Arc.AngleRadians), 0));
        /// <summary>
        /// R·tan(θ/2) is the distance from either arc end to the point where the two end tangents
        /// cross; radius 100 and 90° give 100, and it grows without bound as the angle nears 180°.
        /// </summary>
        private double TangentLength => Arc.Radius * System.Math.Tan(Arc.AngleRadians / 2);
        /// <summary>
        /// At B the sweep heads along +Y, so this vector points back against the sweep; for radius
        /// 100 and 90° it is (0,-100,0) in the anchor's axes.
        /// </summary>
        public Vector3D BDirection => -Arc.Anchor.Orientation.Y * TangentLength;
        public Vector3D ADirection
        {
            get
            {
                var o = Arc.Anchor.Orientation;
                // (-sin θ, cos θ) is the direction the sweep is heading at A, so this vector
                // points onward past the arc's end; for radius 100 and 90° it is (-100,0,0) in the
                // anchor's axes.
                return (o.X * -System.Math.Sin(Arc.AngleRadians) + o.Y * System.Math.Cos(Arc.AngleRadians)) * TangentLength;
            }
        }
    }

    public class RectangularTorusData : TorusData
    {
        public RectangularTorusData(Arc arc, double diameter, double height) : base(arc, diameter) => Height = height;

        /// <summary>Axial size of the section; Diameter is its radial size.</summary>
        public double Height { get; }
        /// <summary>
        /// The angle may be negative (only 0 is rejected), but the radius and both section sizes
        /// must be strictly positive.
        /// </summary>
        public override bool HasVolume => Arc.Radius > 0 && Arc.AngleRadians != 0 && Diameter > 0 && Height > 0;
    }

    public class CircularTorusData : TorusData
    {
        public CircularTorusData(Arc arc, double diameter) : base(arc, diameter) { }

        public override bool HasVolume => Arc.Radius > 0 && Arc.AngleRadians != 0 && Diameter > 0;
    }
}
