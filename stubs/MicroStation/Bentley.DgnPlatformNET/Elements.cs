// Stand-in for MicroStation's API (Bentley.DgnPlatformNET.Elements): only the members this product calls.
// An element keeps its model, its defining points and the transforms applied to it; AddToModel puts it into the
// model's element list.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Bentley.GeometryNET;

[assembly: InternalsVisibleTo("ustation")]
[assembly: InternalsVisibleTo("DRALAVIK.Tests")]

namespace Bentley.DgnPlatformNET.Elements
{
    public class Element : IDisposable
    {
        internal readonly DgnModel Model;
        internal DTransform3d Placement = DTransform3d.Identity;
        internal uint Color;
        internal LevelId Level;
        internal readonly List<DgnEC.ItemInstance> Items = new List<DgnEC.ItemInstance>();

        internal Element(DgnModel model) { Model = model; }

        /// <summary>The defining points before the element's own transforms.</summary>
        internal virtual IEnumerable<DPoint3d> LocalPoints => Enumerable.Empty<DPoint3d>();

        /// <summary>The defining points where the element now lies.</summary>
        internal IEnumerable<DPoint3d> Points => LocalPoints.Select(p => Placement.Multiply(p));

        public bool IsValid => Model != null;

        public void ApplyTransform(TransformInfo transform) { Placement = DTransform3d.Then(Placement, transform.Transform); }

        /// <summary>
        /// Only appends the element to the model's list and returns nothing; MicroStation's
        /// AddToModel writes the element into the model and returns a status.
        /// </summary>
        public void AddToModel() { Model.Elements.Add(this); }

        /// <summary>
        /// Does nothing here; in MicroStation, disposing an element releases its native resources.
        /// </summary>
        public void Dispose() { }
    }

    public class CellHeaderElement : Element
    {
        internal readonly List<Element> Children;

        private CellHeaderElement(DgnModel model, string name, IEnumerable<Element> children) : base(model)
        {
            CellName = name;
            Children = children.ToList();
        }

        public string CellName { get; set; }

        internal override IEnumerable<DPoint3d> LocalPoints => Children.SelectMany(c => c.Points);

        public static CellHeaderElement CreateOrphanCellElement(DgnModel model, string name, IEnumerable<Element> children) =>
            new CellHeaderElement(model, name, children);
    }

    public class LineElement : Element
    {
        private readonly DSegment3d segment;
        /// <summary>
        /// The template is ignored here, as in every constructor in this stub that takes one;
        /// MicroStation copies symbology such as level and colour from the template.
        /// </summary>
        public LineElement(DgnModel model, Element template, DSegment3d segment) : base(model) { this.segment = segment; }
        internal override IEnumerable<DPoint3d> LocalPoints => new[] { segment.Start, segment.End };
    }

    public class ArcElement : Element
    {
        private readonly DPoint3d center;
        private readonly double radius1, radius2, start, sweep;
        private readonly DMatrix3d rotation;

        public ArcElement(DgnModel model, Element template, DEllipse3d ellipse)
            : this(model, template, ellipse.Center, ellipse.Radius, ellipse.Radius, DMatrix3d.Identity, ellipse.StartAngle.Radians, ellipse.SweepAngle.Radians) { }

        public ArcElement(DgnModel model, Element template, DPoint3d center, double radius1, double radius2, DMatrix3d rotation, double startRadians, double sweepRadians)
            : base(model)
        {
            this.center = center; this.radius1 = radius1; this.radius2 = radius2; this.rotation = rotation;
            start = startRadians; sweep = sweepRadians;
        }

        /// <summary>Start, middle and end of the arc.</summary>
        internal override IEnumerable<DPoint3d> LocalPoints =>
            new[] { 0, 0.5, 1 }.Select(f => center + rotation * new DVector3d(radius1 * Math.Cos(start + f * sweep), radius2 * Math.Sin(start + f * sweep), 0));
    }

    public class ShapeElement : Element
    {
        private readonly DPoint3d[] points;
        public ShapeElement(DgnModel model, Element template, DPoint3d[] points) : base(model) { this.points = points.ToArray(); }
        internal override IEnumerable<DPoint3d> LocalPoints => points;
        public CurveVector GetCurveVector() => new CurveVector(Points);
    }

    public class EllipseElement : Element
    {
        private readonly ArcElement arc;
        public EllipseElement(DgnModel model, Element template, DEllipse3d ellipse) : base(model) { arc = new ArcElement(model, template, ellipse); }
        internal override IEnumerable<DPoint3d> LocalPoints => arc.Points;
        public CurveVector GetCurveVector() => new CurveVector(Points);
    }

    public class ComplexShapeElement : Element
    {
        private readonly List<Element> components = new List<Element>();
        internal bool Complete;

        public ComplexShapeElement(DgnModel model, Element template) : base(model) { }

        public void AddComponentElement(Element element) { components.Add(element); }
        public void AddComponentComplete() { Complete = true; }

        internal override IEnumerable<DPoint3d> LocalPoints => components.SelectMany(c => c.Points);
        public CurveVector GetCurveVector() => new CurveVector(Points);
    }

    /// <summary>A solid made from a primitive, or from a body of united and subtracted solids.</summary>
    internal class SolidElement : Element
    {
        internal readonly SolidPrimitive Primitive;
        internal readonly SolidKernelEntity Body;

        internal SolidElement(DgnModel model, SolidPrimitive primitive) : base(model) { Primitive = primitive; }
        internal SolidElement(DgnModel model, SolidKernelEntity body) : base(model) { Body = body; }

        internal override IEnumerable<DPoint3d> LocalPoints =>
            Body == null ? Enumerable.Empty<DPoint3d>() : Body.United.SelectMany(e => e.Points);
    }
}
