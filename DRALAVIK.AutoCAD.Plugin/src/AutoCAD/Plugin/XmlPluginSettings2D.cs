/*
 * Holds the 2D drawing settings: whether to build a block and use layers, plus a colour, line
 * type, layer name and actual-layer flag each for parts, centre lines and help lines.
 */
using DRALAVIK.AutoCAD.Painter.Interface2D;
using DRALAVIK.Support.OLE;
using System;

namespace DRALAVIK.AutoCAD.Plugin
{
    /// <summary>
    /// Contains all 2D settings.
    /// </summary>
    public class XmlPluginSettings2D
    {
        public bool MakeBlock { get; set; } = true;
        public bool UseLayer { get; set; } = false;

        /// <summary>
        /// Colours and line types are kept as enum names, e.g. LineColor.Magenta is stored as
        /// "Magenta", so the XML holds readable text.
        /// </summary>
        public String PartColor { get; set; } = LineColor.Magenta.ToString();
        public String PartLineType { get; set; } = LineType.Solid.ToString();
        public String PartLayerName { get; set; } = String.Empty;
        public bool PartUseActualLayer { get; set; } = true;

        public String CenterLineColor { get; set; } = LineColor.Red.ToString();
        public String CenterLineLineType { get; set; } = LineType.DashDot.ToString();
        /// <summary>
        /// Unlike the part and help-line layers, the centre-line layer name is not empty by
        /// default.
        /// </summary>
        public String CenterlineLayerName { get; set; } = "3";
        public bool CenterlineUseActualLayer { get; set; } = true;

        public String HelpLineColor { get; set; } = LineColor.Yellow.ToString();
        public String HelpLineLineType { get; set; } = LineType.Dash.ToString();
        public String HelplineLayerName { get; set; } = String.Empty;
        public bool HelplineUseActualLayer { get; set; } = true;
    }

}
