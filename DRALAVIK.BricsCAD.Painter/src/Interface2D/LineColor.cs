/*
 * Named line colors; ToAcadColor maps each to a color index, unmapped ones to 7.
 */
namespace DRALAVIK.BricsCAD.Painter.Interface2D
{
  public enum LineColor
  {
    White = 0,
    Black = 1,
    Yellow = 2,
    Red = 3,
    Gray = 4,
    LightGray = 5,
    Green = 6,
    Cyan = 7,
    Blue = 8,
    Magenta = 9,
    ByLayer = 10,
    Binary4 = 11,
    Binary2 = 12
  }
}
