// Stand-in for BricsCAD's .NET API (Teigha.GraphicsInterface): only the members the plug-in calls.
using System.Collections.Generic;

namespace Teigha.GraphicsInterface
{
  public abstract class Drawable : Teigha.Runtime.RXObject
  {
  }

  /// <summary>Keeps what a jig draws in the order drawn.</summary>
  public class WorldGeometry
  {
    public List<Drawable> Drawn { get; } = new List<Drawable>();

    public bool Draw(Drawable value)
    {
      Drawn.Add(value);
      return true;
    }
  }

  public class WorldDraw
  {
    public WorldGeometry Geometry { get; } = new WorldGeometry();
  }
}
