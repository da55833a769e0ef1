// Stand-in for AutoCAD's API (Autodesk.Windows.Palettes): only the members this product calls.
using System.Windows.Media;

namespace Autodesk.Windows.Palettes
{
    public enum PaletteThemeDefaults { LightOverallColor = 0, DarkOverallColor = 1 }

    /// <summary>Colours of the host's light or dark palette theme.</summary>
    public class PaletteTheme
    {
        public PaletteTheme(PaletteThemeDefaults defaults)
        {
            bool light = defaults == PaletteThemeDefaults.LightOverallColor;
            PaletteTabBackgroundColor = light ? Color.FromRgb(0xF0, 0xF0, 0xF0) : Color.FromRgb(0x3B, 0x44, 0x53);
            TextInputActiveTextColor = light ? Color.FromRgb(0x00, 0x00, 0x00) : Color.FromRgb(0xF5, 0xF5, 0xF5);
        }
        public Color PaletteTabBackgroundColor { get; set; }
        public Color TextInputActiveTextColor { get; set; }
    }
}
