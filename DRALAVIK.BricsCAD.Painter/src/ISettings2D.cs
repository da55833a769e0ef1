namespace DRALAVIK.BricsCAD.Painter
{
  public interface ISettings2D
  {
    /// <summary>
    /// Allows to use BCAD.ApplicationServices.Layers
    /// </summary>
    bool UseLayer { get; }

    /// <summary>
    /// A part line is a line which shows a part of an item which is displayed in plan view.
    /// </summary>
    Interface2D.LineColor PartColor { get; }

    Interface2D.LineType PartLineType { get; }

    /// <summary>
    /// Used only in layer mode and only while PartUseActualLayer is false.
    /// </summary>
    string PartLayerName { get; }

    /// <summary>
    /// When true, PartLayerName is ignored and part lines stay on the entity's current layer.
    /// </summary>
    bool PartUseActualLayer { get; }

    /// <summary>
    /// The colours are used only when UseLayer is false.
    /// </summary>
    Interface2D.LineColor CenterLineColor { get; }

    Interface2D.LineType CenterLineLineType { get; }

    string CenterlineLayerName { get; }

    bool CenterlineUseActualLayer { get; }

    Interface2D.LineColor HelpLineColor { get; }

    Interface2D.LineType HelpLineLineType { get; }

    string HelplineLayerName { get; }

    bool HelplineUseActualLayer { get; }
  }
}
