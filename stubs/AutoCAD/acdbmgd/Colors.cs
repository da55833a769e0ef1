// Stand-in for AutoCAD's API (Autodesk.AutoCAD.Colors, .GraphicsInterface): only the members this product calls.
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByLayer = 192, ByBlock = 193, ByColor = 194, ByAci = 195 }

    public class Color
    {
        // RGB of the first ten AutoCAD colour indexes; the other indexes are kept as given, shown grey.
        private static readonly byte[,] aci = { { 0, 0, 0 }, { 255, 0, 0 }, { 255, 255, 0 }, { 0, 255, 0 }, { 0, 255, 255 },
                                               { 0, 0, 255 }, { 255, 0, 255 }, { 255, 255, 255 }, { 128, 128, 128 }, { 192, 192, 192 } };
        private Color(ColorMethod method, short index, byte r, byte g, byte b)
        {
            ColorMethod = method; ColorIndex = index; Red = r; Green = g; Blue = b;
        }
        public ColorMethod ColorMethod { get; }
        public short ColorIndex { get; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
        public static Color FromRgb(byte red, byte green, byte blue) => new Color(ColorMethod.ByColor, -1, red, green, blue);
        public static Color FromColorIndex(ColorMethod method, short index)
        {
            if (index >= 0 && index < 10) return new Color(method, index, aci[index, 0], aci[index, 1], aci[index, 2]);
            return new Color(method, index, 128, 128, 128);
        }
    }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public class Drawable : RXObject
    {
    }

    public class WorldGeometry
    {
        /// <summary>What a jig drew in the current frame.</summary>
        public List<Drawable> Drawn { get; } = new List<Drawable>();
        public bool Draw(Drawable value)
        {
            Drawn.Add(value);
            return true;
        }
    }

    public class WorldDraw
    {
        public WorldGeometry Geometry { get; } = new WorldGeometry();
    }

    public enum TransientDrawingMode { Main = 0, Highlight = 2, DirectShortTerm = 3, DirectTopmost = 4 }

    public class TransientManager
    {
        public static TransientManager CurrentTransientManager { get; } = new TransientManager();
        public List<Drawable> Transients { get; } = new List<Drawable>();
        /// <summary>
        /// Only records the drawable: mode, sub-mode and viewport numbers are ignored and nothing
        /// is shown, whereas AutoCAD draws it as transient graphics in the given viewports.
        /// </summary>
        public bool AddTransient(Drawable drawable, TransientDrawingMode mode, int subDrawingMode, IntegerCollection viewportNumbers)
        {
            if (Transients.Contains(drawable)) return false;
            Transients.Add(drawable);
            return true;
        }
        public bool EraseTransient(Drawable drawable, IntegerCollection viewportNumbers) => Transients.Remove(drawable);
    }
}
