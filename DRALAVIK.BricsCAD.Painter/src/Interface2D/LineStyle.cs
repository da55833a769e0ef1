/*
 * A mutable line style with one shared static Default instance built once.
 */
namespace DRALAVIK.BricsCAD.Painter.Interface2D
{
  public class LineStyle : ILineStyle
  {
    public static LineStyle Default { get; private set; }
    static LineStyle()
    {
      Default = new LineStyle();
    }

    /// <summary>
    /// Defaults are white, solid, empty layer name and UseActualLayer true; Default is mutable, so
    /// changing it affects every user.
    /// </summary>
    public LineStyle()
    {
      Color = LineColor.White;
      LineType = LineType.Solid;
      LayerName = string.Empty;
      UseActualLayer = true;
    }

    /// <inheritdoc />
    public LineColor Color { get; set; }

    /// <inheritdoc />
    public LineType LineType { get; set; }

    /// <inheritdoc />
    public string LayerName { get; set; }

    /// <inheritdoc />
    public bool UseActualLayer { get; set; }
  }
}
