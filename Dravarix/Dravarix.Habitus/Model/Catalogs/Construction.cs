using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Model.Primitives;

namespace Dravarix.Habitus.Model.Catalogs
{
    /// <summary>Something built from the catalogue, placed by Anchor in its parent's frame (mm).</summary>
    public abstract class Construction
    {
        private Anchor anchor;
        private readonly Func<Anchor> placement;

        /// <param name="placement">gives the anchor on its first read</param>
        protected Construction(string name, object linkedObject, Func<Anchor> placement)
        {
            Name = name;
            LinkedObject = linkedObject;
            this.placement = placement;
        }

        public string Name { get; }
        /// <summary>The support or part this construction stands for.</summary>
        public object LinkedObject { get; }
        public Anchor Anchor
        {
            get => anchor ??= placement();
            set => anchor = value;
        }
        public Point3D Position => Anchor.Position;

        public virtual void Paint(IPainter3D painter)
        {
        }

        public override string ToString() => $"{GetType().Name} {Name}";
    }

    /// <summary>A support: its parts in list order.</summary>
    public class ConstructionGroup : Construction
    {
        public ConstructionGroup(string name, object linkedObject, Func<Anchor> placement, IEnumerable<Construction> members)
            : base(name, linkedObject, placement)
        {
            Members = new List<Construction>(members);
        }

        public IEnumerable<Construction> Members { get; }

        public override void Paint(IPainter3D painter)
        {
            foreach (var member in Members)
                member.Paint(painter);
        }
    }

    /// <summary>One part: painted in one group placed by its anchor, so the host gets one solid per part.</summary>
    public class ConstructionPart : Construction
    {
        private readonly Action<IPainter3D> shape;

        /// <param name="shape">draws the part in part-local coordinates</param>
        public ConstructionPart(string name, object linkedObject, Func<Anchor> placement, string colorName, Action<IPainter3D> shape)
            : base(name, linkedObject, placement)
        {
            ColorName = colorName;
            this.shape = shape;
        }

        public string ColorName { get; }

        public override void Paint(IPainter3D painter)
        {
            using (var group = painter.BeginGroup(Anchor))
            {
                group.ColorName = ColorName;
                shape(group);
            }
        }
    }
}
