using System;

namespace DRALAVIK.MicroStation.Painter {
    /// <summary>
    /// Receives one finished log line; SupportBuilder passes severity and message already formatted
    /// into it.
    /// </summary>
    public delegate void EventLog(string message);

    /// <summary>
    /// Read-only drawing options. SupportBuilder looks up the level names by name in the active
    /// model and falls back to the level "Default" when a name is missing.
    /// </summary>
    public interface ISettings {

        /// <summary>
        /// true if there are colors set in the IBW catalog that should be used in drawing
        /// </summary>
        bool UseColorsFromCatalog { get; }

        /// <summary>
        /// true if we want a hanger mark in the drawing
        /// </summary>
        bool HangerMarkVisible { get; }

        /// <summary>
        /// name of the level where the hanger mark shall be drawn on
        /// </summary>
        string HangermarkLevel { get; }

        /// <summary>
        /// font height of the hanger mark in number of master units
        /// </summary>
        int HangermarkFontHeight { get; }

        /// <summary>
        /// true if a cross at the center of the pipe should be drawn
        /// </summary>
        bool PipeCenterPointVisible { get; }

        /// <summary>
        /// size of the cross in number of master units
        /// </summary>
        int PipeCenterPointCrossSize { get; }

        /// <summary>
        /// name of the level where the cross at the center of the pipe should be drawn on
        /// </summary>
        string PipeCenterPointLevel { get; }

        /// <summary>
        /// name of the level where all parts (solids) will be drawn on
        /// </summary>
        string SupportLevel { get; }

        /// <summary>
        /// get the color associated with the named color from the underlying project tree 
        /// or the own internal color structure
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        Tuple<byte, byte, byte> GetColor(String name);

    }
}
