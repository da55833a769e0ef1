/*
 * Declares the 2D paint settings: a layer-use switch and, for each of parts, centerlines and
 * helplines, a color, a line type, a layer name and a flag for keeping the current layer.
 */
using DRALAVIK.AutoCAD.Painter.Interface2D;

namespace DRALAVIK.AutoCAD.Painter; 

/// <summary>
/// Interface für wichtige Einstellungen eines 2D Paint Vorganges
/// </summary>
public interface ISettings2D {
  bool UseLayer { get; }

  #region Parts
  LineColor PartColor { get; }

  LineType PartLineType { get; }

  string PartLayerName { get; }

  bool PartUseActualLayer { get; }
  #endregion

  #region Centerline
  LineColor CenterLineColor { get; }

  LineType CenterLineLineType { get; }

  string CenterlineLayerName { get; }

  bool CenterlineUseActualLayer { get; }
  #endregion

  #region Helpline
  LineColor HelpLineColor { get; }

  LineType HelpLineLineType { get; }

  string HelplineLayerName { get; }

  bool HelplineUseActualLayer { get; }
  #endregion
}
