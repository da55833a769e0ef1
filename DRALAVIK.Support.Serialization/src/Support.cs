/*
 * Root XML record for one pipe support, built from an ISupport source and written by
 * XmlSerializer. The copy constructor copies scalar values directly. It hands sub-objects to the
 * Pipe, Load, Dynamic, ConnectionPoint, Vector and Part constructors, and each copies its share of
 * the data into serializable objects. Lists keep the source order. The parameterless constructor
 * lets the serializer rebuild an instance on read.
 */
using DRALAVIK.Support.Interface;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace DRALAVIK.Support.Serialization
{
    public class Support
    {
        /// <summary>
        /// Not copied from the source, so every instance built by this code carries 1 unless a
        /// caller changes it.
        /// </summary>
        [XmlAttribute]
        public int XmlInterfaceVersion { get; set; } = 1;

        [XmlAttribute("ConfigurationNumber")]
        public int ConfigurationNumber { get; set; } = 0;
        public List<double> InternalHeights { get; set; } = null;
        [XmlAttribute]
        public string LicadDrwNo { get; set; } = string.Empty;
        [XmlAttribute]
        public string HangerMarkNo { get; set; } = string.Empty;
        public Pipe Pipe { get; set; } = null;
        [XmlAttribute]
        public int Height { get; set; } = 0;
        [XmlAttribute]
        public string CustomerDrawingNumber { get; set; } = string.Empty;
        public Load Load { get; set; } = null;
        [XmlAttribute]
        public double Movement3D { get; set; } = 0;
        [XmlAttribute]
        public double PresetPosition { get; set; } = 0;
        [XmlAttribute]
        public double SpringRate { get; set; } = 0;
        [XmlAttribute]
        public int RevisionNumber { get; set; } = 0;
        [XmlAttribute]
        public double Width { get; set; } = 0;
        [XmlAttribute]
        public double WidthDB { get; set; } = 0;

        /// <summary>
        /// Written as a BuildingConnectionPoints element containing one ConnectionPoints element
        /// per item.
        /// </summary>
        [XmlArray("BuildingConnectionPoints"), XmlArrayItem("ConnectionPoints")]
        public List<ConnectionPoint> BuildingConnectionPoints { get; set; } = null;
        [XmlAttribute]
        public string CatalogKind { get; set; } = string.Empty;
        [XmlAttribute]
        public string Catalog { get; set; } = string.Empty;
        [XmlAttribute]
        public int ForceDeviation { get; set; } = 0;
        [XmlAttribute]
        public double WorkingRange { get; set; } = 0;
        /// <summary>
        /// These two travel values sit directly on Support as attributes, while the other travel
        /// values go inside the nested Dynamic element.
        /// </summary>
        [XmlAttribute]
        public double DYN_WEG_HOR { get; set; }
        [XmlAttribute]
        public double DYN_WEG_LAT { get; set; }
        public Dynamic Dynamic { get; set; } = null;

        [XmlElement("ZDirection")]
        public Vector ZDirection { get; set; } = null;
        [XmlAttribute]
        public long ProjectID { get; set; } = 0;
        [XmlAttribute]
        public string ProjectDatabase { get; set; } = string.Empty;
        /// <summary>
        /// Starts as enum value 1 for deserialized instances that lack the attribute; the copy
        /// constructor overwrites it from the source.
        /// </summary>
        [XmlAttribute]
        public SupportAlignments Alignment { get; set; } = (SupportAlignments)1;

        [XmlArray("Parts"), XmlArrayItem("Part")]
        public List<Part> Parts { get; set; } = null;

        public Support() { }

        /// <summary>
        /// The source, its Pipe, BuildingConnectionPoints and PartList are dereferenced without
        /// checks, so all of them must be non-null. Load and Dynamic read their values from the
        /// same source object, not from a sub-object.
        /// </summary>
        public Support(ISupport s)
        {
            ConfigurationNumber         = s.ConfigurationNumber;
            InternalHeights             = s.InternalHeights;
            LicadDrwNo                  = s.LicadDrwNo;
            HangerMarkNo                = s.HangerMarkNo;
            Pipe                        = new Pipe(s.Pipe);
            Height                      = s.Height;
            CustomerDrawingNumber       = s.CustomerDrawingNumber;
            Load                        = new Load(s);
            Movement3D                  = s.Movement3D;
            PresetPosition              = s.PresetPosition;
            SpringRate                  = s.SpringRate;
            RevisionNumber              = s.RevisionNumber;
            Width                       = s.Width;
            WidthDB                     = s.WidthDB;
            // Each source point becomes a new ConnectionPoint with its own copies of position and
            // orientation, in the source order.
            BuildingConnectionPoints    = s.BuildingConnectionPoints.Select(cp => new ConnectionPoint(cp)).ToList();
            CatalogKind                 = s.CatalogKind;
            Catalog                     = s.Catalog;
            ForceDeviation              = s.ForceDeviation;
            WorkingRange                = s.WorkingRange;
            Dynamic                     = new Dynamic(s);
            ZDirection                  = new Vector(s.zDirection);
            ProjectID                   = s.ProjectID;
            ProjectDatabase             = s.ProjectDatabase;
            Alignment                   = s.Alignment;
            DYN_WEG_HOR                 = s.DYN_WEG_HOR;
            DYN_WEG_LAT                 = s.DYN_WEG_LAT;
            // A null entry in PartList makes the Part constructor throw ArgumentNullException,
            // which aborts the whole copy.
            Parts                       = s.PartList.Select(p => new Part(p)).ToList();
        }
    }
}
