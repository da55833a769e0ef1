// Stand-in for BricsCAD's .NET API (Teigha.Colors): only the members the plug-in calls.
namespace Teigha.Colors
{
  public enum ColorMethod { ByLayer = 0xC0, ByBlock = 0xC1, ByColor = 0xC2, ByAci = 0xC3 }

  public sealed class Color
  {
    private Color(ColorMethod method, short index, byte red, byte green, byte blue)
    {
      ColorMethod = method; ColorIndex = index; Red = red; Green = green; Blue = blue;
    }

    public ColorMethod ColorMethod { get; }
    public short ColorIndex { get; }
    public byte Red { get; }
    public byte Green { get; }
    public byte Blue { get; }

    public static Color FromRgb(byte red, byte green, byte blue) => new Color(ColorMethod.ByColor, -1, red, green, blue);

    /// <summary>
    /// Red, green and blue stay 0 here, whereas BricsCAD gives the palette's values for an indexed
    /// color.
    /// </summary>
    public static Color FromColorIndex(ColorMethod method, short index) => new Color(method, index, 0, 0, 0);

    public override string ToString() => ColorMethod == ColorMethod.ByColor ? $"{Red},{Green},{Blue}" : ColorIndex.ToString();
  }
}
