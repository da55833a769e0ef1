/*
 * Process-wide settings holder. Init must supply an ISettings before Instance is read, and Painter
 * reads UseColorsFromCatalog from it when applying colors.
 */
using System;

namespace DRALAVIK.Painter
{
    public interface ISettings
    {
        bool UseColorsFromCatalog { get; }

        bool HangermarkVisible { get; }
        string HangermarkLevel { get; }
        int HangermarkFontHeight { get; }
        bool PipeCenterPointVisible { get; }
        int PipeCenterPointCrossSize { get; }
        string PipeCenterPointLevel { get; }

        string SupportLevel { get; }
        /// <remarks>
        /// tuple byte byte byte
        /// </remarks>
        Tuple<byte, byte, byte> GetColor(string name);
    }

    public class Settings
    {
        private static ISettings? instance = null;
        /// <summary>
        /// Init replaces any earlier instance. Passing null makes later reads throw again.
        /// </summary>
        public static ISettings Instance => instance ?? throw new NotSupportedException("DRALAVIK.Painter.Settings not initialised!");
        public static void Init(ISettings settings) { instance = settings; }
    }
}
