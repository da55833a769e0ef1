// Stand-in for BricsCAD's .NET API (Bricscad.Hlr): hidden-line removal; only the members the plug-in calls. The
// engine gives, for each collected entity, the outline of its bounding box seen along the view direction.
using System;
using System.Collections.Generic;
using System.Linq;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Runtime;

namespace Bricscad.Hlr
{
  /// <summary>Control flags of the engine, handed over as a number.</summary>
  [Flags]
  public enum HlrControl { }

  public enum Visibility { Visible = 1, GroupedVisibility = 3 }

  public sealed class HlrData : IDisposable
  {
    internal HlrData(Entity result) { ResultEntity = result; }

    public Entity ResultEntity { get; }
    public Visibility EntityVisibility => Visibility.Visible;
    public Visibility HlrVisibility => Visibility.Visible;

    public void Dispose() { }
  }

  public sealed class HlrCollector : IDisposable
  {
    internal readonly List<Entity> Input = new List<Entity>();
    internal readonly List<HlrData> Output = new List<HlrData>();

    public bool DeleteState { get; set; }

    public void AddEntity(Entity entity) => Input.Add(entity);

    public int OutputDataLength => Output.Count;

    public HlrData OutputData(int index) => Output[index];

    public void Dispose() { }
  }

  public sealed class HlrEngine : IDisposable
  {
    private readonly Point3d target;
    private readonly Vector3d viewDir;

    public HlrEngine(Point3d target, Vector3d viewDir, HlrControl control)
    {
      this.target = target;
      this.viewDir = viewDir.GetNormal();
    }

    public ErrorStatus Run(HlrCollector collector)
    {
      // an orthonormal frame (u, v) of the view plane through the target
      var u = (Math.Abs(viewDir.X) < 0.9 ? Vector3d.XAxis : Vector3d.YAxis);
      u = (u - viewDir * (u.X * viewDir.X + u.Y * viewDir.Y + u.Z * viewDir.Z)).GetNormal();
      var v = viewDir.CrossProduct(u);
      double Dot(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
      foreach (var entity in collector.Input)
      {
        if (!(entity.Bounds is Extents3d box)) continue;
        var corners = new[] { box.MinPoint.X, box.MaxPoint.X }.SelectMany(x => new[] { box.MinPoint.Y, box.MaxPoint.Y }
          .SelectMany(y => new[] { box.MinPoint.Z, box.MaxPoint.Z }.Select(z => new Point3d(x, y, z) - target))).ToList();
        double u0 = corners.Min(c => Dot(c, u)), u1 = corners.Max(c => Dot(c, u));
        double v0 = corners.Min(c => Dot(c, v)), v1 = corners.Max(c => Dot(c, v));
        var p = new[] { (u0, v0), (u1, v0), (u1, v1), (u0, v1) }.Select(t => target + u * t.Item1 + v * t.Item2).ToArray();
        for (int i = 0; i < 4; i++)
        {
          var line = new Line(p[i], p[(i + 1) % 4]);
          line.Layer = entity.Layer;
          collector.Output.Add(new HlrData(line));
        }
      }
      return ErrorStatus.OK;
    }

    public void Dispose() { }
  }
}
