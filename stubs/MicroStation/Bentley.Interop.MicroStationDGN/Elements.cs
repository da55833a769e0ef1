// Stand-in for MicroStation's COM object model (Bentley.Interop.MicroStationDGN elements): only the members this
// product calls. An element keeps its defining points and the transforms applied to it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DRALAVIK.Tests")]

namespace Bentley.Interop.MicroStationDGN
{
    public class Element
    {
        internal Transform3d Placement = Transform3d.Identity;
        internal MsdDrawingMode? LastRedraw;

        internal Element(IEnumerable<Point3d> points = null) { Own = (points ?? Enumerable.Empty<Point3d>()).ToList(); }

        /// <summary>The defining points before the element's own transforms.</summary>
        internal List<Point3d> Own;
        internal virtual IEnumerable<Point3d> LocalPoints => Own;

        /// <summary>The defining points where the element now lies.</summary>
        internal IEnumerable<Point3d> Points => LocalPoints.Select(p => Placement.Times(p));

        public int Color { get; set; }
        public Level Level { get; set; }

        /// <summary>Valid while it has geometry.</summary>
        public bool IsValid => Points.Any();
        public bool IsSmartSolidElement => this is SmartSolidElement;
        public SmartSolidElement AsSmartSolidElement => this as SmartSolidElement;

        /// <summary>
        /// MemberwiseClone makes the copy share the Own list with the source, and for cells,
        /// complex shapes and smart solids also the Children, Chain, United and Subtracted lists;
        /// MicroStation's Clone gives an independent in-memory copy of the element.
        /// </summary>
        public Element Clone() => (Element)MemberwiseClone();

        public void Transform(Transform3d transform) { Placement = transform.After(Placement); }
        public void Transform(ref Transform3d transform) { Transform(transform); }

        /// <summary>Moves by the offset.</summary>
        public void Move(Point3d offset) { Transform(new Transform3d { Matrix = Matrix3d.Identity, Translation = new Vector3d(offset.X, offset.Y, offset.Z) }); }
        public void Move(ref Point3d offset) { Move(offset); }

        public void ScaleAll(Point3d origin, double scaleX, double scaleY, double scaleZ)
        {
            var m = new Matrix3d(scaleX, 0, 0, 0, scaleY, 0, 0, 0, scaleZ);
            Transform(Application.FixedPoint(m, origin));
        }

        public void ScaleUniform(Point3d origin, double scale) { ScaleAll(origin, scale, scale, scale); }
        public void ScaleUniform(ref Point3d origin, double scale) { ScaleUniform(origin, scale); }

        /// <summary>Rotates about the X, then the Y, then the Z axis through the pivot (radians).</summary>
        public void Rotate(ref Point3d pivot, double angleX, double angleY, double angleZ)
        {
            var rx = Application.AxisRotation(new Vector3d(1, 0, 0), angleX);
            var ry = Application.AxisRotation(new Vector3d(0, 1, 0), angleY);
            var rz = Application.AxisRotation(new Vector3d(0, 0, 1), angleZ);
            Transform(Application.FixedPoint(rz.Times(ry).Times(rx), pivot));
        }

        /// <summary>
        /// Only records the mode in LastRedraw and draws nothing, whereas MicroStation's Redraw
        /// displays the element in the views with that drawing mode.
        /// </summary>
        public void Redraw(MsdDrawingMode mode) { LastRedraw = mode; }
    }

    public class ChainableElement : Element
    {
        internal ChainableElement(IEnumerable<Point3d> points) : base(points) { }
    }

    public class LineElement : ChainableElement
    {
        internal LineElement(IEnumerable<Point3d> points) : base(points) { }
    }

    public class ArcElement : ChainableElement
    {
        internal ArcElement(IEnumerable<Point3d> points) : base(points) { }
    }

    public class CurveElement : Element
    {
        internal CurveElement(IEnumerable<Point3d> points) : base(points) { }
    }

    public class ShapeElement : Element
    {
        internal readonly MsdFillMode Fill;
        internal ShapeElement(IEnumerable<Point3d> points, MsdFillMode fill) : base(points) { Fill = fill; }
    }

    public class ConeElement : Element
    {
        internal readonly double BaseRadius, TopRadius;
        internal ConeElement(double baseRadius, Point3d baseCenter, double topRadius, Point3d topCenter) : base(new[] { baseCenter, topCenter })
        {
            BaseRadius = baseRadius; TopRadius = topRadius;
        }
    }

    public class ComplexShapeElement : Element
    {
        internal readonly List<ChainableElement> Chain;
        internal ComplexShapeElement(IEnumerable<ChainableElement> chain) { Chain = chain.ToList(); }

        internal override IEnumerable<Point3d> LocalPoints => Chain.SelectMany(c => c.Points);

        /// <summary>Unit normal of the closed outline (Newell's method), following its winding.</summary>
        public Vector3d Normal
        {
            get
            {
                var p = Points.ToList();
                double x = 0, y = 0, z = 0;
                for (int i = 0; i < p.Count; i++)
                {
                    var a = p[i];
                    var b = p[(i + 1) % p.Count];
                    x += (a.Y - b.Y) * (a.Z + b.Z);
                    y += (a.Z - b.Z) * (a.X + b.X);
                    z += (a.X - b.X) * (a.Y + b.Y);
                }
                var n = new Vector3d(x, y, z);
                var len = n.Length;
                return len == 0 ? n : new Vector3d(x / len, y / len, z / len);
            }
        }
    }

    public class CellElement : Element
    {
        internal readonly List<Element> Children;

        internal CellElement(string name, IEnumerable<Element> children, Point3d origin) : base(new[] { origin })
        {
            Name = name;
            Children = children.ToList();
        }

        public string Name { get; set; }

        internal override IEnumerable<Point3d> LocalPoints => Children.SelectMany(c => c.Points);
    }

    public class TextStyle
    {
        public double Height { get; set; }
        public double Width { get; set; }
    }

    public class TextElement : Element
    {
        internal readonly string Text;
        internal TextElement(string text, Point3d origin) : base(new[] { origin }) { Text = text; }
        public TextStyle TextStyle { get; } = new TextStyle();
    }

    /// <summary>A solid: its own points, or the solids united into it, less the solids subtracted from it.</summary>
    public class SmartSolidElement : Element
    {
        internal readonly List<Element> United = new List<Element>();
        internal readonly List<Element> Subtracted = new List<Element>();
        internal bool Capped;

        internal SmartSolidElement(IEnumerable<Point3d> points) : base(points) { }

        internal override IEnumerable<Point3d> LocalPoints => Own.Concat(United.SelectMany(e => e.Points));

        public void CapSurface() { Capped = true; }
    }

    public class ElementEnumerator
    {
        private readonly List<Element> elements;
        private int index = -1;

        internal ElementEnumerator(IEnumerable<Element> elements) { this.elements = elements.ToList(); }

        public bool MoveNext() => ++index < elements.Count;
        public Element Current => index >= 0 && index < elements.Count ? elements[index] : null;
    }
}
