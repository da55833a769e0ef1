using System;

namespace DRALAVIK.AutoCAD.Painter.Interface2D; 

/// <summary>
/// Inteface einer Linien Eigenschaft
/// </summary>
public interface ILineStyle {
  #region Definition
  LineColor Color { get; }
  LineType LineType { get; }
  String LayerName { get; }
  /// <summary>
  /// Holds one category's values, matching a group in ISettings2D.
  /// </summary>
  Boolean UseActualLayer { get; }
  #endregion
}
