/*
 * Line types; ToAcadLinetype maps ThreeDotDash and Hidden to CONTINUOUS.
 */
namespace DRALAVIK.BricsCAD.Painter.Interface2D
{
  public enum LineType
  {
    Solid,
    Dash,
    Dot,
    DashDot,
    ByLayer,
    ThreeDotDash,
    Hidden
  }
}
