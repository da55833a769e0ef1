/*
 * Describes how a 2D line is drawn: color, type and layer.
 */
namespace DRALAVIK.BricsCAD.Painter.Interface2D
{
  public interface ILineStyle
  {
    LineColor Color { get; }

    LineType LineType { get; }

    string LayerName { get; }

    bool UseActualLayer { get; }
  }
}
