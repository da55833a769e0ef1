/*
 * Data classes that XmlSerializer maps to the plugin settings file: a root element named Settings
 * that holds Common, TwoD and ThreeD sections. Property initializers supply the defaults, and
 * these remain for any element missing from the file.
 */
using System;
using System.Xml.Serialization;
using DRALAVIK.BricsCAD.Painter.Interface2D;

namespace DRALAVIK.BricsCAD.Plugin
{
    public class XmlPluginSettings2D
    {
        public bool MakeBlock { get; set; } = true;
        public bool UseLayer { get; set; } = false;

        /// <summary>
        /// Enums are stored by member name, and Settings2D parses them back with Enum.Parse.
        /// </summary>
        public string PartColor { get; set; } = LineColor.ByLayer.ToString();
        public string PartLineType { get; set; } = LineType.ByLayer.ToString();
        public string PartLayerName { get; set; } = string.Empty;
        public bool PartUseActualLayer { get; set; } = true;

        public string CenterLineColor { get; set; } = LineColor.Binary4.ToString();
        public string CenterLineLineType { get; set; } = LineType.ThreeDotDash.ToString();
        public string CenterlineLayerName { get; set; } = "3";
        public bool CenterlineUseActualLayer { get; set; } = true;

        public string HelpLineColor { get; set; } = LineColor.Binary2.ToString();
        public string HelpLineLineType { get; set; } = LineType.Hidden.ToString();
        public string HelplineLayerName { get; set; } = string.Empty;
        public bool HelplineUseActualLayer { get; set; } = true;
    }

    /// <summary>
    /// Serialized as an element named Settings rather than the class name.
    /// </summary>
    [XmlRoot(ElementName = "Settings")]
    public class XmlPluginSettings
        // XML serialization requires parameterless public constructor on DTO classes
    {
        [XmlElement("Common", Type = typeof(XmlPluginSettingsCommon))]
        public XmlPluginSettingsCommon Common { get; set; } = new XmlPluginSettingsCommon();

        [XmlElement("TwoD", Type = typeof(XmlPluginSettings2D))]
        public XmlPluginSettings2D TwoD { get; set; } = new XmlPluginSettings2D();

        [XmlElement("ThreeD", Type = typeof(XmlPluginSettings3D))]
        public XmlPluginSettings3D ThreeD { get; set; } = new XmlPluginSettings3D();
    }
}
