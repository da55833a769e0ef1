/*
 * Groups a support's dynamic load and travel values into one XML element, with two child elements
 * and a BlockingPosition attribute. Dynamic's constructor passes the same support source to
 * DynamicLoad and DynamicTravel, and each copies its own three values. A null source gives zeros
 * at every level.
 */
using DRALAVIK.Support.Interface;
using System.Xml.Serialization;

namespace DRALAVIK.Support.Serialization
{
    public class Dynamic
    {
        public DynamicLoad Load { get; set; } = null;
        public DynamicTravel Travel { get; set; } = null;
        [XmlAttribute("BlockingPosition")]
        public double DYN_BLOCKPOS { get; set; } = 0;
        public Dynamic() { }
        /// <summary>
        /// A null source is tolerated: both children and DYN_BLOCKPOS fall back to 0 through
        /// null-conditional access. Load and Travel are still created, so they are never null after
        /// this constructor.
        /// </summary>
        public Dynamic(ISupport s)
        {
            Load = new DynamicLoad(s);
            Travel = new DynamicTravel(s);
            DYN_BLOCKPOS = s?.DYN_BLOCKPOS ?? 0;
        }
    }

    public class DynamicLoad
    {
        [XmlAttribute("H_Normal")]
        public double DYN_LOAD_Hnormal { get; set; } = 0;
        [XmlAttribute("H_Emergency")]
        public double DYN_LOAD_Hemergency { get; set; } = 0;
        [XmlAttribute("H_Faulted")]
        public double DYN_LOAD_Hfaulted { get; set; } = 0;
        public DynamicLoad() { }
        public DynamicLoad(ISupport s)
        {
            DYN_LOAD_Hnormal = s?.DYN_LOAD_Hnormal ?? 0;
            DYN_LOAD_Hemergency = s?.DYN_LOAD_Hemergency ?? 0;
            DYN_LOAD_Hfaulted = s?.DYN_LOAD_Hfaulted ?? 0;
        }

    }

    public class DynamicTravel
    {
        [XmlAttribute("Positive")]
        public double DYN_WEG_POS { get; set; } = 0;
        [XmlAttribute("Negative")]
        public double DYN_WEG_NEG { get; set; } = 0;
        [XmlAttribute("Travel")]
        public double DYN_TRAVEL { get; set; } = 0;
        public DynamicTravel() { }
        public DynamicTravel(ISupport s)
        {
            DYN_WEG_POS = s?.DYN_WEG_POS ?? 0;
            DYN_WEG_NEG = s?.DYN_WEG_NEG ?? 0;
            DYN_TRAVEL = s?.DYN_TRAVEL ?? 0;
        }
    }
}
