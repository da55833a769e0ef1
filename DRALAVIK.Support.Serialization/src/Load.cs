/*
 * Serializable set of support loads, written as the attributes Hot, Cold, Hydro, Preset and Input,
 * plus a flag that says whether the input load is the hot load. The constructor copies them from
 * an ISupport.
 */
using DRALAVIK.Support.Interface;
using System.Xml.Serialization;

namespace DRALAVIK.Support.Serialization
{
    public class Load
    {
        [XmlAttribute("Hot")]
        public double HotLoad { get; set; } = 0;
        [XmlAttribute("InputLoadIsHotLoad")]
        public bool InputLoadIsHotLoad { get; set; } = false;
        [XmlAttribute("Cold")]
        public double ColdLoad { get; set; } = 0;
        [XmlAttribute("Hydro")]
        public double HydroLoad { get; set; } = 0;
        [XmlAttribute("Preset")]
        public double PresetLoad { get; set; } = 0;
        [XmlAttribute("Input")]
        public double InputLoad { get; set; } = 0;
        public Load() { }
        /// <summary>
        /// s must not be null, because HotLoad and InputLoadIsHotLoad are read from it without a
        /// null check.
        /// </summary>
        public Load(ISupport s)
        {
            HotLoad              = s.HotLoad;
            InputLoadIsHotLoad   = s.InputLoadIsHotLoad;
            ColdLoad             = s?.ColdLoad ?? 0;
            HydroLoad            = s?.HydroLoad ?? 0;
            PresetLoad           = s?.PresetLoad ?? 0;
            InputLoad            = s?.InputLoad ?? 0;
        }
    }
}
