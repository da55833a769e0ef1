// Stand-in for AutoCAD's hidden-line-removal API (Autodesk.AutoCAD.HLR): only the members this product calls.
// It is no hidden-line engine: it projects each collected entity onto the view plane and reports the outline
// of the projected points (their convex hull) as visible lines.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.HLR
{
    public enum Visibility { Visible = 1, Hidden = 2, Occluded = 3 }

    public class AcMgHlrData : IDisposable
    {
        internal AcMgHlrData(Entity result, Visibility visibility) { ResultEntity = result; EntityVisibility = visibility; HlrVisibility = visibility; }
        public Entity ResultEntity { get; }
        public Visibility EntityVisibility { get; }
        public Visibility HlrVisibility { get; }
        public void Dispose() { }
    }

    public class AcMgHlrCollector : IDisposable
    {
        internal readonly List<Entity> Input = new List<Entity>();
        internal readonly List<AcMgHlrData> Output = new List<AcMgHlrData>();
        public bool DeleteState { get; set; }
        public void addEntity(Entity entity) => Input.Add(entity);
        public int OutputDataLength => Output.Count;
        public AcMgHlrData OutputData(int index) => Output[index];
        public void Dispose() { }
    }

    public class AcMgHlrEngine : IDisposable
    {
        private readonly Point3d target;
        private readonly Vector3d direction;
        public AcMgHlrEngine(Point3d target, Vector3d viewDirection, int control)
        {
            this.target = target; direction = viewDirection.GetNormal(); Control = control;
        }
        public int Control { get; }
        public int run(AcMgHlrCollector collector)
        {
            if (direction.IsZeroLength()) return 4; // eInvalidInput
            var x = Math.Abs(direction.Z) > 0.9 ? Vector3d.XAxis : direction.CrossProduct(Vector3d.ZAxis).GetNormal();
            var y = x.CrossProduct(direction.Negate()).GetNormal();
            foreach (var entity in collector.Input)
            {
                if (entity.Bounds == null) continue;
                var pts = entity.ShapePoints
                    .Select(p => new Point3d((p - target).DotProduct(x), (p - target).DotProduct(y), 0)).ToList();
                var hull = Hull(pts);
                for (int i = 0; i < hull.Count; i++)
                {
                    var a = hull[i]; var b = hull[(i + 1) % hull.Count];
                    if (a == b) continue;
                    // Every segment is reported as Visible, so this stub never produces Hidden or
                    // Occluded data, whereas AutoCAD's engine also returns the hidden parts of the
                    // collected entities.
                    collector.Output.Add(new AcMgHlrData(new Line(target + x * a.X + y * a.Y, target + x * b.X + y * b.Y), Visibility.Visible));
                }
            }
            return 0;
        }
        private static List<Point3d> Hull(List<Point3d> points)
        {
            var p = points.Distinct().OrderBy(q => q.X).ThenBy(q => q.Y).ToList();
            if (p.Count < 3) return p;
            double Cross(Point3d o, Point3d a, Point3d b) => (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
            var h = new List<Point3d>();
            for (int pass = 0; pass < 2; pass++)
            {
                int start = h.Count;
                foreach (var q in p)
                {
                    while (h.Count >= start + 2 && Cross(h[h.Count - 2], h[h.Count - 1], q) <= 0) h.RemoveAt(h.Count - 1);
                    h.Add(q);
                }
                h.RemoveAt(h.Count - 1);
                p.Reverse();
            }
            return h;
        }
        public void Dispose() { }
    }
}
