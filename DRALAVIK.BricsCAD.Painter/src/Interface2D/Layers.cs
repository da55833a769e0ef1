namespace DRALAVIK.BricsCAD.Painter.Interface2D
{
  /// <summary>
  /// Values are not contiguous: there is no 2, and HelpLines is 3.
  /// </summary>
  public enum Layers
  {
    /// <summary>
    /// <see cref="ISettings2D.PartLayerName"/>
    /// </summary>
    PartLines = 0,
    /// <summary>
    /// <see cref="ISettings2D.CenterlineLayerName"/>
    /// </summary>
    CenterLines = 1,
    /// <summary>
    /// <see cref="ISettings2D.HelplineLayerName"/>
    /// </summary>
    HelpLines = 3,
    /// <summary>
    /// Always placed on the fixed layer "Markpoints", with no settings entry.
    /// </summary>
    MarkPoints = 4
  }
}
