/*
 * Converts between System.Drawing and AutoCAD RGB colours and does per-channel arithmetic in
 * doubles, clamping each result channel to 0..255 through FromDouble and Cut.
 */
using Autodesk.AutoCAD.Colors;
using Cold = System.Drawing.Color;

namespace DRALAVIK.AutoCAD.Painter {
  public static class Colour3D {
    /// <summary>
    /// Clamps before the cast, which truncates: −3 gives 0, 300 gives 255 and 12.9 gives 12.
    /// </summary>
    private static byte Cut(double value) {
      unchecked {
        double tmp = value < 0.0 ? 0.0 : 255.0 < value ? 255.0 : value;
        return (byte) tmp;
      }
    }

    public static Color WinColor(Cold value) {
      var result = Color.FromRgb(value.R, value.G, value.B);
      return result;
    }
    /// <summary>
    /// The three-argument FromArgb sets alpha to 255.
    /// </summary>
    public static Cold FromWinColor(Color webColor) {
      return Cold.FromArgb(webColor.Red, webColor.Green, webColor.Blue);
    }
    /// <summary>
    /// Adds the offset to each channel, e.g. 20 on (250,10,0) gives (255,30,20).
    /// </summary>
    public static Color Add(double summand, Color color) {
      unchecked { return FromDouble((double) color.Red + summand, (double) color.Green + summand, (double) color.Blue + summand); }
    }
    public static Color Mul(double factor, Color color) {
      unchecked { return FromDouble((double) color.Red * factor, (double) color.Green * factor, (double) color.Blue * factor); }
    }

    /// <summary>
    /// lhs plus color scaled by factor, per channel, e.g. lhs (100,0,0), factor 0.5 and color
    /// (100,200,50) give (150,100,25).
    /// </summary>
    public static Color Mul(Color lhs, double factor, Color color) {
      unchecked {
        return FromDouble(
          (double) lhs.Red   + (double) color.Red * factor,
          (double) lhs.Green + (double) color.Green * factor,
          (double) lhs.Blue  + (double) color.Blue * factor
        );
      }
    }
    public static Color Mul(double factor, Color opposite, Color color) {
      unchecked {
        return FromDouble(
          (double)opposite.Red + ((double)color.Red * factor),
          (double)opposite.Green + ((double)color.Green * factor),
          (double)opposite.Blue + ((double)color.Blue * factor)
        );
      }

    }

    public static Color FromDouble(double r, double g, double b) {
      return Color.FromRgb(Cut(r), Cut(g), Cut(b));
    }
  }
}
