namespace DRALAVIK.AutoCAD.Painter.Interface2D
{
  /// <summary>
  /// Enum Layers
  /// </summary>
  public enum Layers {
    PartLines,
    CenterLines,
    /// <summary>
    /// HelpLines is 3, so 2 is unused and MarkPoints is 4. Stored or cast numbers depend on these
    /// values.
    /// </summary>
    HelpLines = 3,
    MarkPoints
  }
}
