/*
 * Converts an ISupport to XML and back through a tree of plain Xml* classes that XmlSerializer can
 * handle. XmlSupport is the <Support> root; it copies the support's values into nested XmlPipe,
 * XmlLoad, XmlDynamic, XmlConnectionPoint and XmlPart objects. The ToXml extensions write that
 * tree either to a compact string or to an indented UTF-8 file. XmlToSupport reads a string or
 * file into an XmlSupport and builds the result through ToISupport. Each Xml* class has a public
 * parameterless constructor for deserialization and a copy constructor, taking the matching
 * interface or ISupport, for writing. Where an Xml attribute gives a name, that name, not the
 * property name, appears in the XML.
 */
using DRALAVIK.Support.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace DRALAVIK.TeklaStructures.Utilities
{
    public static class SupportXmlSerializer
    {
        /// <summary>
        /// The XmlWriter is disposed before outStream.ToString(), so all buffered output reaches
        /// the string. Because a StringWriter is UTF-16, the declaration it writes states utf-16.
        /// </summary>
        public static string ToXml(this ISupport support)
        {
            XmlSerializer writer = new XmlSerializer(typeof(XmlSupport));
            using (StringWriter outStream = new StringWriter())
            {
                var settings = new XmlWriterSettings { Indent = false, OmitXmlDeclaration = false };

                using (XmlWriter outXmlStream = XmlWriter.Create(outStream, settings))
                {
                    XmlSupport xmlSupport = new XmlSupport(support);
                    writer.Serialize(outXmlStream, xmlSupport);
                }

                string xml = outStream.ToString();
                return xml;
            }
        }

        /// <summary>
        /// Overwrites filename with indented XML; the StreamWriter with Encoding.UTF8 also writes a
        /// UTF-8 byte order mark.
        /// </summary>
        public static void ToXml(this ISupport support, string filename)
        {
            XmlSerializer writer = new XmlSerializer(typeof(XmlSupport));
            using (StreamWriter outStream = new StreamWriter(filename, false, Encoding.UTF8))
            {
                var settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = false };

                using (XmlWriter outXmlStream = XmlWriter.Create(outStream, settings))
                {
                    XmlSupport xmlSupport = new XmlSupport(support);
                    writer.Serialize(outXmlStream, xmlSupport);
                }
            }
        }

        /// <summary>
        /// Malformed XML, or a root other than &lt;Support&gt;, makes Deserialize throw
        /// InvalidOperationException. The null-conditional call returns null rather than throwing
        /// if no XmlSupport comes back.
        /// </summary>
        public static ISupport XmlToSupport(string xml)
        {
            XmlSerializer reader = new XmlSerializer(typeof(XmlSupport));

            using (StringReader stringReader = new StringReader(xml))
            {
                using (XmlReader xmlReader = XmlReader.Create(stringReader, new XmlReaderSettings()))
                {
                    XmlSupport support = reader.Deserialize(xmlReader) as XmlSupport;
                    return support?.ToISupport();
                }
            }
        }

        public static ISupport XmlToSupport(FileInfo xmlFile)
        {
            XmlSerializer reader = new XmlSerializer(typeof(XmlSupport));
            // detectEncodingFromByteOrderMarks is true, so the BOM written by the file overload of
            // ToXml is recognised and skipped.
            using (StreamReader stringReader = new StreamReader(xmlFile.FullName, true))
            {
                using (XmlReader xmlReader = XmlReader.Create(stringReader, new XmlReaderSettings()))
                {
                    XmlSupport support = reader.Deserialize(xmlReader) as XmlSupport;
                    return support?.ToISupport();
                }
            }
        }
    }

    /// <summary>
    /// Components are written as X, Y and Z attributes. The deserializer uses the parameterless
    /// constructor, so any attribute absent from the XML leaves that component at 0.
    /// </summary>
    public class XmlVector
    {
        [XmlAttribute]
        public double X { get; set; }

        [XmlAttribute]
        public double Y { get; set; }

        [XmlAttribute]
        public double Z { get; set; }

        public XmlVector()
        {
            X = 0;
            Y = 0;
            Z = 0;
        }

        /// <summary>
        /// Used by Vector.Cross to carry a computed product into a new Vector.
        /// </summary>
        public XmlVector(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// v must be non-null, since its members are read directly.
        /// </summary>
        public XmlVector(IVector v)
        {
            X = v.X;
            Y = v.Y;
            Z = v.Z;
        }
    }

    /// <summary>
    /// Uses the same X/Y/Z attribute layout as XmlVector. It can only be created empty (the origin)
    /// or copied from an IPoint.
    /// </summary>
    public class XmlPoint
    {
        [XmlAttribute]
        public double X { get; set; }

        [XmlAttribute]
        public double Y { get; set; }

        [XmlAttribute]
        public double Z { get; set; }

        public XmlPoint()
        {
            X = 0;
            Y = 0;
            Z = 0;
        }

        public XmlPoint(IPoint p)
        {
            X = p.X;
            Y = p.Y;
            Z = p.Z;
        }
    }

    /// <summary>
    /// The axes are written as the child elements XAxis, YAxis and ZAxis. An axis absent from the
    /// XML stays null after reading; CoorSys in XmlInterface substitutes a zero vector for it.
    /// </summary>
    public class XmlCoorSys
    {
        [XmlElement("XAxis")]
        public XmlVector XDir { get; set; }

        [XmlElement("YAxis")]
        public XmlVector YDir { get; set; }

        [XmlElement("ZAxis")]
        public XmlVector ZDir { get; set; }

        public XmlCoorSys()
        {
        }

        /// <summary>
        /// other and each of its three axes must be non-null, because every axis goes through
        /// XmlVector(IVector).
        /// </summary>
        public XmlCoorSys(ICoorSys other)
        {
            XDir = new XmlVector(other.xDir);
            YDir = new XmlVector(other.yDir);
            ZDir = new XmlVector(other.zDir);
        }
    }

    /// <summary>
    /// Keeps the inherited X/Y/Z attributes and adds the orientation as a nested Orientation
    /// element.
    /// </summary>
    public class XmlConnectionPoint : XmlPoint
    {
        public XmlCoorSys Orientation { get; set; }

        public XmlConnectionPoint()
        {
        }

        public XmlConnectionPoint(IConnectionPoint cp) : base(cp)
        {
            Orientation = new XmlCoorSys(cp.Orientation);
        }
    }

    /// <summary>
    /// Position and Movement are child elements and the scalars are attributes; Zangle is written
    /// as Angle_Z.
    /// </summary>
    public class XmlPipe
    {
        public XmlConnectionPoint Position { get; set; }

        [XmlAttribute]
        public double Diameter { get; set; }

        [XmlAttribute]
        public int Temperature { get; set; }

        [XmlAttribute]
        public int Insulation { get; set; }

        public XmlVector Movement { get; set; }

        [XmlAttribute]
        public double Load { get; set; }

        [XmlAttribute]
        public bool IsHotLoad { get; set; }

        [XmlAttribute("Angle_Z")]
        public double Zangle { get; set; }

        public XmlPipe()
        {
        }

        /// <summary>
        /// The pipe itself serves as its position, so IPipe must be usable as an IConnectionPoint.
        /// Its point and orientation form the Position element.
        /// </summary>
        public XmlPipe(IPipe pipe)
        {
            Position = new XmlConnectionPoint(pipe);
            Diameter = pipe.Diameter;
            Temperature = pipe.Temperature;
            Insulation = pipe.Insulation;
            Movement = new XmlVector(pipe.Movement);
            Load = pipe.Load;
            IsHotLoad = pipe.IsHotLoad;
            Zangle = pipe.Zangle;
        }
    }

    /// <summary>
    /// Most part values are attributes, several under names that differ from the property, for
    /// example E_Dim as Dimension_E, Ori as Orientation, Rot90 as Rotate90 and ActTrvl as
    /// ActTravel. Position, Offset3DFromPipeCenter and CoorSys (as Orientation) are child elements.
    /// The Orientation attribute and the Orientation element do not clash, because XML keeps
    /// attribute and element names apart.
    /// </summary>
    public class XmlPart
    {
        [XmlAttribute]
        public string PartNo { get; set; } = string.Empty;

        [XmlAttribute("Dimension_E")]
        public double E_Dim { get; set; } = 0;

        public XmlPoint Position { get; set; }

        public XmlPoint Offset3DFromPipeCenter { get; set; }

        [XmlElement("Orientation")]
        public XmlCoorSys CoorSys { get; set; } = null;

        [XmlAttribute]
        public string Description { get; set; } = string.Empty;

        [XmlAttribute]
        public string Dimension { get; set; } = string.Empty;

        [XmlAttribute]
        public string OrderPartNo { get; set; } = string.Empty;

        [XmlAttribute]
        public double Weight { get; set; } = 0;

        [XmlAttribute]
        public string Material { get; set; } = string.Empty;

        [XmlAttribute]
        public int No { get; set; } = 0;

        [XmlAttribute("Orientation")]
        public int Ori { get; set; } = 0;

        [XmlAttribute("Rotate90")]
        public int Rot90 { get; set; } = 0;

        [XmlAttribute("OrientationBottom")]
        public int Ori_Bottom { get; set; } = 0;

        [XmlAttribute("TopConnection")]
        public int TopCon { get; set; } = 0;

        [XmlAttribute("BottomConnection")]
        public int BotCon { get; set; } = 0;

        [XmlAttribute]
        public double Width { get; set; } = 0;

        [XmlAttribute]
        public double PipeDiameter { get; set; } = 0;

        [XmlAttribute("Preset")]
        public double Preset { get; set; } = 0;

        [XmlAttribute]
        public double Length { get; set; } = 0;

        [XmlAttribute("WidthDatabase")]
        public double DB_Width { get; set; } = 0;

        [XmlAttribute("ActTravel")]
        public double ActTrvl { get; set; } = 0;

        [XmlAttribute]
        public bool WithLug { get; set; } = false;
        public XmlPart()
        {
        }

        /// <summary>
        /// A missing offset becomes a zero point, so Offset3DFromPipeCenter is never null after
        /// this constructor. Position and CoorSys get no such fallback and need non-null sources.
        /// </summary>
        public XmlPart(IPart p)
        {
            if (p == null)
            {
                throw new ArgumentNullException();
            }

            PartNo = p.PartNo;
            E_Dim = p.E_Dim;
            Position = new XmlPoint(p.Position); // point
            Offset3DFromPipeCenter = p.Offset3DFromPipeCenter != null
                ? new XmlPoint(p.Offset3DFromPipeCenter)
                : new XmlPoint(); //point
            CoorSys = new XmlCoorSys(p.CoorSys); // coorsys
            Description = p.Description;
            Dimension = p.Dimension;
            OrderPartNo = p.OrderPartNo;
            Weight = p.Weight;
            Material = p.Material;
            No = p.No;
            Ori = p.Ori;
            Rot90 = p.Rot90;
            Ori_Bottom = p.Ori_Bottom;
            TopCon = p.TopCon;
            BotCon = p.BotCon;
            Width = p.Width;
            PipeDiameter = p.PipeDiameter;
            Preset = p.Preset;
            Length = p.Length;
            DB_Width = p.DB_Width;
            ActTrvl = p.ActTrvl;
            WithLug = p.WithLug;
        }
    }

    /// <summary>
    /// The load values are attributes with the short names Hot, Cold, Hydro, Preset and Input.
    /// </summary>
    public class XmlLoad
    {
        [XmlAttribute("Hot")]
        public double HotLoad { get; set; }

        [XmlAttribute("InputLoadIsHotLoad")]
        public bool InputLoadIsHotLoad { get; set; }

        [XmlAttribute("Cold")]
        public double ColdLoad { get; set; }

        [XmlAttribute("Hydro")]
        public double HydroLoad { get; set; }

        [XmlAttribute("Preset")]
        public double PresetLoad { get; set; }

        [XmlAttribute("Input")]
        public double InputLoad { get; set; }

        public XmlLoad()
        {
        }

        /// <summary>
        /// s must be non-null, since HotLoad and InputLoadIsHotLoad are read from it directly.
        /// </summary>
        public XmlLoad(ISupport s)
        {
            HotLoad = s.HotLoad;
            InputLoadIsHotLoad = s.InputLoadIsHotLoad;
            ColdLoad = s?.ColdLoad ?? 0;
            HydroLoad = s?.HydroLoad ?? 0;
            PresetLoad = s?.PresetLoad ?? 0;
            InputLoad = s?.InputLoad ?? 0;
        }
    }

    public class XmlDynamicLoad
    {
        [XmlAttribute("H_Normal")]
        public double DYN_LOAD_Hnormal { get; set; }

        [XmlAttribute("H_Emergency")]
        public double DYN_LOAD_Hemergency { get; set; }

        [XmlAttribute("H_Faulted")]
        public double DYN_LOAD_Hfaulted { get; set; }

        public XmlDynamicLoad()
        {
        }

        /// <summary>
        /// A null s yields 0 for all three loads.
        /// </summary>
        public XmlDynamicLoad(ISupport s)
        {
            DYN_LOAD_Hnormal = s?.DYN_LOAD_Hnormal ?? 0;
            DYN_LOAD_Hemergency = s?.DYN_LOAD_Hemergency ?? 0;
            DYN_LOAD_Hfaulted = s?.DYN_LOAD_Hfaulted ?? 0;
        }
    }

    public class XmlDynamicTravel
    {
        [XmlAttribute("Positive")]
        public double DYN_WEG_POS { get; set; }

        [XmlAttribute("Negative")]
        public double DYN_WEG_NEG { get; set; }

        [XmlAttribute("Travel")]
        public double DYN_TRAVEL { get; set; }

        public XmlDynamicTravel()
        {
        }

        /// <summary>
        /// A null s yields 0 for all three travel values.
        /// </summary>
        public XmlDynamicTravel(ISupport s)
        {
            DYN_WEG_POS = s?.DYN_WEG_POS ?? 0;
            DYN_WEG_NEG = s?.DYN_WEG_NEG ?? 0;
            DYN_TRAVEL = s?.DYN_TRAVEL ?? 0;
        }
    }

    public class XmlDynamic
    {
        public XmlDynamicLoad Load { get; set; }

        public XmlDynamicTravel Travel { get; set; }

        [XmlAttribute("BlockingPosition")]
        public double DYN_BLOCKPOS { get; set; }

        public XmlDynamic()
        {
        }

        /// <summary>
        /// Load and Travel are nested child elements and the blocking position is an attribute; a
        /// null s gives all of them zero values.
        /// </summary>
        public XmlDynamic(ISupport s)
        {
            Load = new XmlDynamicLoad(s);
            Travel = new XmlDynamicTravel(s);
            DYN_BLOCKPOS = s?.DYN_BLOCKPOS ?? 0;
        }
    }

    /// <summary>
    /// The support is written as the root element &lt;Support&gt;. Writing always stamps
    /// XmlInterfaceVersion 1 from its initializer, since no constructor changes it; on reading, the
    /// value from the file replaces it.
    /// </summary>
    [XmlRoot("Support")]
    public class XmlSupport
    {
        [XmlAttribute]
        public int XmlInterfaceVersion { get; set; } = 1;

        [XmlAttribute("ConfigurationNumber")]
        public int ConfigurationNumber { get; set; }

        /// <summary>
        /// Having no array attributes, the list is written with XmlSerializer's default item
        /// element &lt;double&gt; for each height.
        /// </summary>
        public List<double> InternalHeights { get; set; }

        [XmlAttribute]
        public string LicadDrwNo { get; set; } = string.Empty;

        [XmlAttribute]
        public string HangerMarkNo { get; set; } = string.Empty;

        public XmlPipe Pipe { get; set; }

        [XmlAttribute]
        public int Height { get; set; }

        [XmlAttribute]
        public string CustomerDrawingNumber { get; set; } = string.Empty;

        public XmlLoad Load { get; set; }

        [XmlAttribute]
        public double Movement3D { get; set; }

        [XmlAttribute]
        public double PresetPosition { get; set; }

        [XmlAttribute]
        public double SpringRate { get; set; }

        [XmlAttribute]
        public int RevisionNumber { get; set; }

        [XmlAttribute]
        public double Width { get; set; }

        [XmlAttribute]
        public double WidthDB { get; set; }

        /// <summary>
        /// Written as one &lt;BuildingConnectionPoints&gt; element with a &lt;ConnectionPoints&gt;
        /// child for each point.
        /// </summary>
        [XmlArray("BuildingConnectionPoints")]
        [XmlArrayItem("ConnectionPoints")]
        public List<XmlConnectionPoint> BuildingConnectionPoints { get; set; }

        [XmlAttribute]
        public string CatalogKind { get; set; } = string.Empty;

        [XmlAttribute]
        public string Catalog { get; set; } = string.Empty;

        [XmlAttribute]
        public int ForceDeviation { get; set; }

        [XmlAttribute]
        public double WorkingRange { get; set; }

        public XmlDynamic Dynamic { get; set; }

        /// <summary>
        /// The enum is written by member name; Horizontal applies when the attribute is absent on
        /// reading.
        /// </summary>
        [XmlAttribute]
        public SupportAlignments Alignment { get; set; } = SupportAlignments.Horizontal;

        [XmlElement("ZDirection")]
        public XmlVector ZDirection { get; set; }

        [XmlAttribute]
        public long ProjectID { get; set; }

        [XmlAttribute]
        public string ProjectDatabase { get; set; } = string.Empty;

        [XmlAttribute]
        public double DYN_WEG_HOR { get; set; }

        [XmlAttribute]
        public double DYN_WEG_LAT { get; set; }

        /// <summary>
        /// Written as &lt;Parts&gt; with one &lt;Part&gt; child for each part.
        /// </summary>
        [XmlArray("Parts")]
        [XmlArrayItem("Part")]
        public List<XmlPart> Parts { get; set; }

        public XmlSupport()
        {
        }

        /// <summary>
        /// Create XmlSupport from ISupport.
        /// </summary>
        /// <param name="s">Source of information.</param>
        public XmlSupport(ISupport s)
        {
            // s.Pipe, s.BuildingConnectionPoints, s.PartList and s.zDirection must be non-null,
            // because each is passed on or enumerated without a check.
            ConfigurationNumber = s.ConfigurationNumber;
            InternalHeights = s.InternalHeights;
            LicadDrwNo = s.LicadDrwNo;
            HangerMarkNo = s.HangerMarkNo;
            Pipe = new XmlPipe(s.Pipe); // Support.Pipe -> yield xml
            Height = s.Height;
            CustomerDrawingNumber = s.CustomerDrawingNumber;
            // Load and Dynamic are built from the whole support, because their values are members
            // of ISupport itself.
            Load = new XmlLoad(s);
            Movement3D = s.Movement3D;
            PresetPosition = s.PresetPosition;
            SpringRate = s.SpringRate;
            RevisionNumber = s.RevisionNumber;
            Width = s.Width;
            WidthDB = s.WidthDB;
            BuildingConnectionPoints = s.BuildingConnectionPoints
                .Select(cp => new XmlConnectionPoint(cp)).ToList();
            CatalogKind = s.CatalogKind;
            Catalog = s.Catalog;
            ForceDeviation = s.ForceDeviation;
            WorkingRange = s.WorkingRange;
            Dynamic = new XmlDynamic(s);
            ZDirection = new XmlVector(s.zDirection);
            ProjectID = s.ProjectID;
            ProjectDatabase = s.ProjectDatabase;
            Alignment = s.Alignment;
            DYN_WEG_HOR = s.DYN_WEG_HOR;
            DYN_WEG_LAT = s.DYN_WEG_LAT;
            // Each entry goes through XmlPart(IPart), so a null entry in PartList throws
            // ArgumentNullException.
            Parts = s.PartList.Select(p => new XmlPart(p)).ToList();
        }

        /// <summary>
        /// XmlToSupport gets its ISupport through this call, which hands the whole deserialized
        /// tree to the Support constructor.
        /// </summary>
        public ISupport ToISupport()
        {
            return new Support(this);
        }

    }
}
