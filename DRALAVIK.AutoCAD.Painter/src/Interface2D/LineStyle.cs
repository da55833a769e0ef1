/*
 * Mutable line style holding a color, line type, layer name and current-layer flag, with a shared
 * Default instance.
 */
using System;

namespace DRALAVIK.AutoCAD.Painter.Interface2D; 

public class LineStyle: ILineStyle {
  #region Static members
  public static LineStyle Default { get; private set; } = new();
  #endregion

  #region ILineStyle
  public LineColor Color { get; set; }
  public LineType LineType { get; set; }
  public string LayerName { get; set; }
  public Boolean UseActualLayer { get; set; }
  #endregion

  /// <summary>
  /// Defaults: white, solid, no layer name, current layer kept.
  /// </summary>
  public LineStyle() {
    Color = LineColor.White;
    LineType = LineType.Solid;
    LayerName = String.Empty;
    UseActualLayer = true;
  }
}
