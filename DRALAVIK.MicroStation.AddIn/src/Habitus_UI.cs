/*
 * Two XML-serializable configuration classes. A per-user settings object (root element
 * UserConfiguration) gets its defaults from property initializers. A global object (root
 * GlobalConfiguration) holds a list of named RGB colours, each written with its name and three
 * byte channels as XML attributes. The global Default property builds a fresh eleven-entry colour
 * list on every call.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;

namespace DRALAVIK.MicroStation.AddIn
{
    [XmlRoot("UserConfiguration")]
    public class ClsLicad4MSdotNetUserXmlConfig
    {
        /// <summary>
        /// The temp path is evaluated per instance. XmlSerializer sets only the elements it finds
        /// in the file, so any setting missing from the stored file keeps its initializer value.
        /// </summary>
        public String CurrentL3Dpath { get; set; } = Path.GetTempPath();
        
        public int HangermarkFontHeight { get; set; } = 122;

        public Boolean PipeCenterPointVisible { get; set; } = true;
        public Boolean HangerMarkVisible { get; set; } = true;

        /// <summary>
        /// Levels are held as strings, and all three level properties default to "1".
        /// </summary>
        public String PipeCenterPointLevel { get; set; } = "1";
       
        public int PipeCenterPointCrossSize { get; set; } = 10;

        public String SupportLevel { get; set; } = "1";

        public String HangermarkLevel { get; set; } = "1";

        public ClsLicad4MSdotNetUserXmlConfig() : base() { }

        /// <summary>
        /// These three flags have no initializer, so they start false.
        /// </summary>
        public Boolean LoggingEnabled { get; set; }
        public Boolean SuppressEInvalidExceptions { get; set; }
        public Boolean ReOpenPlacePartDialog { get; set; }

        /// <summary>
        /// Draws parts in the colours the catalogue names (see ClsLicad4MSdotNetGlobalXmlConfig).
        /// </summary>
        public Boolean UseColorsFromCatalog { get; set; } = true;
    }
}


namespace DRALAVIK.MicroStation.AddIn
{
    [XmlRoot("GlobalConfiguration")]
    public class ClsLicad4MSdotNetGlobalXmlConfig
    {
        /// <summary>
        /// The constructor is private, so code outside the class obtains a populated instance
        /// through Default rather than by construction.
        /// </summary>
        private ClsLicad4MSdotNetGlobalXmlConfig()
        {
                        
        }

        public static ClsLicad4MSdotNetGlobalXmlConfig Default
        {
            get
            {
                // A new object and a new list are built on each access, so a caller can change the
                // result without affecting later calls.
                ClsLicad4MSdotNetGlobalXmlConfig cLicadXmlConfig = new ClsLicad4MSdotNetGlobalXmlConfig();
                                                                                
                cLicadXmlConfig.Colors = new List<XmlLicad4MSdotNetColors>();

                // Each channel is a byte from 0 to 255. Several names share one value:
                // SilverSteel, GraySteel and GrayCoat are all 211, 211, 211.
                cLicadXmlConfig.Colors.Add(new XmlLicad4MSdotNetColors("SilverSteel", 211, 211, 211));
                cLicadXmlConfig.Colors.Add(new XmlLicad4MSdotNetColors("BlueSilverSteel", 176, 196, 222));
                cLicadXmlConfig.Colors.Add(new XmlLicad4MSdotNetColors("LightBrazenSteel", 240, 230, 180));
                cLicadXmlConfig.Colors.Add(new XmlLicad4MSdotNetColors("GraySteel", 211, 211, 211));
                
                cLicadXmlConfig.Colors.Add(new XmlLicad4MSdotNetColors("BlueCoat", 0, 135, 185));
                cLicadXmlConfig.Colors.Add(new XmlLicad4MSdotNetColors("RedCoat", 139, 0, 0));
                cLicadXmlConfig.Colors.Add(new XmlLicad4MSdotNetColors("DarkRedCoat", 104, 0, 0));
                cLicadXmlConfig.Colors.Add(new XmlLicad4MSdotNetColors("BlackCoat", 32, 32, 32));
                cLicadXmlConfig.Colors.Add(new XmlLicad4MSdotNetColors("GrayCoat", 211, 211, 211));
                
                cLicadXmlConfig.Colors.Add(new XmlLicad4MSdotNetColors("BlackRubber", 0, 0, 0));
                cLicadXmlConfig.Colors.Add(new XmlLicad4MSdotNetColors("YellowRubber", 191, 188, 95));

                return cLicadXmlConfig;
            }
        }

        /// <summary>
        /// The list is serialized as a Colors element holding one Color element per entry.
        /// </summary>
        [XmlArray("Colors")]
        [XmlArrayItem("Color")]
        public List<XmlLicad4MSdotNetColors> Colors { get; set; }
    }

    public class XmlLicad4MSdotNetColors
    {
        private XmlLicad4MSdotNetColors()
        {
        }

        public XmlLicad4MSdotNetColors(String _Name, Byte _R, Byte _G, Byte _B)
        {
            this.Name = _Name;
            this.R = _R;
            this.G = _G;
            this.B = _B;
        }

        /// <summary>
        /// The four properties are written as attributes, so one entry is a single Color element,
        /// for example Name RedCoat with R 139, G 0 and B 0.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public String Name { get; set; }

        [System.Xml.Serialization.XmlAttribute()]
        public Byte R { get; set; }

        [System.Xml.Serialization.XmlAttribute()]
        public Byte G { get; set; }

        [System.Xml.Serialization.XmlAttribute()]
        public Byte B { get; set; }
    }
}
