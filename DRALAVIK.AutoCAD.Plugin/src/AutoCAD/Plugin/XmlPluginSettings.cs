/*
 * Root of the plugin's XML settings, which groups the common, 2D and 3D sections under the element
 * names in the attributes. Each section starts as a new default object.
 */
using Dravarix.Habitus.Geometry;
using System.Xml.Serialization;

namespace DRALAVIK.AutoCAD.Plugin
{
    [XmlRoot("Settings")]
    public class XmlPluginSettings
    {
        [XmlElement("Common")]
        public XmlPluginSettingsCommon Common { get; set; } = new XmlPluginSettingsCommon();
        [XmlElement("TwoD")]
        public XmlPluginSettings2D TwoD { get; set; } = new XmlPluginSettings2D();

        [XmlElement("ThreeD")]
        public XmlPluginSettings3D ThreeD { get; set; } = new XmlPluginSettings3D();


    }
}
