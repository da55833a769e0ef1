/*
 * Maps L3DX XML documents onto a tree of XmlSerializer classes rooted at LICADDATA, whose
 * Information and Support nodes hold header data, technical input, geometry and a part list.
 * FromL3dX and FromL3dXcontent build that tree from a file or a string and return null when
 * deserialization fails. ToL3dX writes the tree back out as indented UTF-8 XML. ToISupport walks a
 * loaded tree and copies its values into a Classes.Support, filling either the static or the
 * dynamic load fields according to the runtime type of TechnicalData.InputData. The value classes
 * ValueWithUnits and YesNo carry a number or flag from element text, alongside optional
 * attributes.
 */
using DRALAVIK.Support.Interface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace DRALAVIK.Support.L3DX
{
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public partial class LICADDATA
    {
        /// <summary>
        /// Both fields stay null until XmlSerializer fills them from the Information and Support
        /// child elements or a caller sets them; ToISupport reads only Support and throws when it
        /// is null.
        /// </summary>
        private LISEGAL3DInformation informationField;

        private LISEGAL3DSupport supportField;

        public LISEGAL3DInformation Information
        {
            get
            {
                return this.informationField;
            }
            set
            {
                this.informationField = value;
            }
        }

        /// <remarks/>
        public LISEGAL3DSupport Support
        {
            get
            {
                return this.supportField;
            }
            set
            {
                this.supportField = value;
            }
        }

        /// <summary>
        /// Converts an L3DX instance to an ISupport
        /// </summary>
        /// <param name="me"></param>
        /// <returns></returns>
        public static ISupport ToISupport(LICADDATA me) => me.ToISupport();
        /// <summary>
        /// Builds a new Classes.Support from the loaded tree. It first requires Support,
        /// TechnicalData and Data, throwing a plain Exception that names the missing node. It then
        /// sets the catalogue kind, the static or dynamic load block, fixed defaults, header
        /// strings and dimensions, and finally adds one Classes.Part per PartList entry. Any
        /// ValueWithUnits element that is absent, such as Data.Height or PipeCenter.X, surfaces as
        /// a NullReferenceException when its Value is read, not as one of the named exceptions.
        /// </summary>
        public ISupport ToISupport()
        {
            // The three checks run in order, so a document lacking both Support and Data reports
            // only the Support message; after them technicalData and data are non-null for the
            // rest of the method.
            if (this.Support == null) throw new Exception("Sub node L3DX.Support not found");
            if (this.Support.TechnicalData == null) throw new Exception("Sub node L3DX.Support.TechnicalData not found");
            if (this.Support.Data == null) throw new Exception("Sub node L3DX.Support.Data not found");

            var result = new Classes.Support();
            var technicalData = this.Support.TechnicalData;
            var data = this.Support.Data;

            // Plain copy that is repeated further down with an empty-string fallback, so a null
            // drawing number ends up as "".
            result.LicadDrwNo = technicalData.LICADDrawingNo;
            // When Catalogues is absent the null-conditional chain yields null and the id falls
            // back to 1. Selected is an int, so a Catalogues element with no Selected child gives
            // 0, which the switch's default case also maps to "MS".
            var id = (int?)(technicalData?.Catalogues?.Selected) ?? 1;
            // Catalog is fixed and only the kind varies; the "MS" set here is overwritten by
            // whichever switch branch runs.
            result.Catalog = "2020";
            result.CatalogKind = "MS";
            // Example: Selected 3 gives "IS" and Selected 2 gives "MN", while 0, 5 or -1 fall to
            // the default and give "MS".
            switch (id)
            {
                case 1://DRALAVIK-Catalog 2020 MS
                    result.CatalogKind = "MS";
                    break;
                case 2://DRALAVIK-Catalog 2020 MN
                    result.CatalogKind = "MN";
                    break;
                case 3://DRALAVIK-Catalog 2020 IS
                    result.CatalogKind = "IS";
                    break;
                case 4://DRALAVIK-Catalog 2020 IN
                    result.CatalogKind = "IN";
                    break;
                default:
                    result.CatalogKind = "MS";
                    break;
            }
            // The branch is chosen by InputData's runtime type, which for a document read by
            // XmlSerializer follows the element name Static or Dynamic under TechnicalData. If
            // InputData is null, neither branch runs, and the Pipe, load and travel members keep
            // whatever a new Classes.Support starts with.
            if (technicalData?.InputData is LISEGAL3DSupportTechnicalDataStatic)
            {
                var inputdata = (LISEGAL3DSupportTechnicalDataStatic)technicalData?.InputData;
                // The pipe takes its diameter from the static input and its centre from
                // Data.PipeCenter, with a new default CoorSys.
                result.Pipe = new Classes.Pipe(
                    inputdata.PipeDiameter.Value,
                    new Classes.Point(data.PipeCenter.X.Value, data.PipeCenter.Y.Value, data.PipeCenter.Z.Value),
                    new Classes.CoorSys()
                );

                // The static branch writes zero to each DYN_ member, while the dynamic branch
                // writes zero to each static load member, so a result carries numbers for only one
                // kind of input.
                result.DYN_TRAVEL = 0;
                result.DYN_TRAVEL = 0;
                result.DYN_WEG_LAT = 0;
                result.DYN_WEG_NEG = 0;
                result.DYN_WEG_POS = 0;
                result.DYN_WEG_HOR = 0;
                result.DYN_BLOCKPOS = 0;
                result.DYN_LOAD_Hnormal = 0;
                result.DYN_LOAD_Hfaulted = 0;
                result.DYN_LOAD_Hemergency = 0;

                // The cast truncates toward zero, so a ForceDeviation of 12.9 becomes 12 and -3.5
                // becomes -3.
                result.ForceDeviation = (int)inputdata.ForceDeviation.Value;
                result.ColdLoad = inputdata.ColdLoad.Value;
                result.HotLoad = inputdata.HotLoad.Value;
                result.HydroLoad = inputdata.HydroLoad.Value;
                // InputLoad is a ValueWithUnitsAndName, but only its numeric Value is copied; its
                // Name and Units attributes do not reach the result.
                result.InputLoad = inputdata.InputLoad.Value;
                // TotalTravel feeds both Movement3D here and WorkingRange at the end of the
                // branch, so both receive the same number.
                result.Movement3D = inputdata.TotalTravel.Value;
                result.PresetLoad = inputdata.PresetLoad.Value;
                result.PresetPosition = inputdata.PresetPosition.Value;
                result.SpringRate = inputdata.Springrate.Value;
                result.Pipe = new Classes.Pipe(inputdata.PipeDiameter.Value, new Classes.Point(data.PipeCenter.X.Value, data.PipeCenter.Y.Value, data.PipeCenter.Z.Value), new Classes.CoorSys());
                result.WorkingRange = inputdata.TotalTravel.Value;
            }
            else if (technicalData?.InputData is LICADDATASupportTechnicalDataDynamic)
            {
                // The dynamic input supplies three horizontal load cases, a movement pair, a
                // piston position and a working range instead of the static loads.
                var inputdata = (LICADDATASupportTechnicalDataDynamic)technicalData?.InputData;

                result.Pipe = new Classes.Pipe(
                    inputdata.PipeDiameter.Value,
                    new Classes.Point(data.PipeCenter.X.Value, data.PipeCenter.Y.Value, data.PipeCenter.Z.Value),
                    new Classes.CoorSys()
                );

                result.DYN_TRAVEL = inputdata.PistonPosition.Value;
                result.DYN_TRAVEL = inputdata.TravelWorkingRange.Value;
                // The lateral and horizontal travel members get NaN here, whereas the static
                // branch writes 0 to them.
                result.DYN_WEG_LAT = double.NaN;
                result.DYN_WEG_HOR = double.NaN;
                result.DYN_WEG_NEG = inputdata.Movement.Positive.Value;
                result.DYN_WEG_POS = inputdata.Movement.Negative.Value;
                result.DYN_BLOCKPOS = inputdata.PistonPosition.Value;
                // The three horizontal loads are copied one to one from the Load_H_ elements; if
                // any of those elements is missing, reading its Value throws
                // NullReferenceException.
                result.DYN_LOAD_Hnormal = inputdata.Load_H_Normal.Value;
                result.DYN_LOAD_Hfaulted = inputdata.Load_H_Faulted.Value;
                result.DYN_LOAD_Hemergency = inputdata.Load_H_Emergency.Value;

                // The static-only members, including ForceDeviation and WorkingRange, are zeroed
                // so that they hold no value for a dynamic support.
                result.ForceDeviation = 0;
                result.ColdLoad = 0;
                result.HotLoad = 0;
                result.HydroLoad = 0;
                result.InputLoad = 0;
                result.Movement3D = 0;
                result.PresetLoad = 0;
                result.PresetPosition = 0;
                result.SpringRate = 0;
                result.Pipe = new Classes.Pipe(inputdata.PipeDiameter.Value, new Classes.Point(data.PipeCenter.X.Value, data.PipeCenter.Y.Value, data.PipeCenter.Z.Value), new Classes.CoorSys());
                result.WorkingRange = 0;
            }

            // These members get the same values whatever the document contains: an empty building
            // connection list, configuration 100, version 12.1, project id and revision 0, an
            // empty project database name, no internal heights and a z direction of (0, 0, 1).
            result.BuildingConnectionPoints = new List<IConnectionPoint>();
            result.ConfigurationNumber = 100;
            result.InputLoadIsHotLoad = false;
            result.InternalHeights = null;
            result.LicadVersionNumber = new Classes.Version(12, 1);
            result.ProjectDatabase = "";
            result.ProjectID = 0;
            result.RevisionNumber = 0;
            result.zDirection = new Classes.Vector(0, 0, 1);

            // Each header string falls back to "" when the element held null, so the result never
            // carries null for these three; technicalData is already known to be non-null, so the
            // ?. only guards the property value.
            result.CustomerDrawingNumber = technicalData?.CustomerDrawingNo ?? "";
            result.HangerMarkNo = technicalData?.HangerMarkNo ?? "";
            result.LicadDrwNo = technicalData?.LICADDrawingNo ?? "";
            // Height is truncated to int, so 1250.8 becomes 1250, while both widths keep their
            // double values; Width takes the input value and WidthDB the database value.
            result.Height = (int)data.Height.Value;
            result.Width = data.Width.Input.Value;
            result.WidthDB = data.Width.Database.Value;

            // Support is already known to be non-null from the first check, so only PartList
            // decides here; a document without a PartList element yields a result with no parts
            // added.
            if (Support != null && Support?.PartList != null)
            {
                foreach (var p in Support.PartList)
                {

                    // Each part copies its description, material, counter, E dimension, database
                    // width, width, pipe diameter, weight and offset (as Position) from the
                    // document, and turns OrderPartNo and PartNo into strings with ToString. The
                    // rest are fixed: zero travel, length, preset, top connection and bottom
                    // orientation, an empty Dimension, a new CoorSys and WithLug true. The three
                    // flag members become 0 when their source is null and otherwise take the
                    // source's int conversion.
                    var prt = new Classes.Part()
                    {
                        Description = p.Description,
                        E_Dim = p.E.Value,
                        ActTrvl = 0,
                        BotCon = p.WithBottomConnection != null ? (int)p.WithBottomConnection : 0,
                        CoorSys = new Classes.CoorSys(),
                        DB_Width = p.WidthDB.Value,
                        Dimension = "",
                        Length = 0,
                        Material = p.Material,
                        No = p.Counter,
                        OrderPartNo = p.OrderPartNo.ToString(),
                        PartNo = p.PartNo.ToString(),
                        Position = new Classes.Point(p.Offset.X.Value, p.Offset.Y.Value, p.Offset.Z.Value),
                        Preset = 0,
                        Ori = p.VerticalFip != null ? (int)p.VerticalFip : 0,
                        Ori_Bottom = 0,
                        PipeDiameter = p.PipeDiameter.Value,
                        Weight = p.Weight.Value,
                        Rot90 = p.HorizontalRotateBy90 != null ? (int)p.HorizontalRotateBy90 : 0,
                        TopCon = 0,
                        Width = p.Width.Value,
                        WithLug = true
                    };

                    // Parts are appended in PartList order, so result.PartList follows the
                    // document order.
                    result.PartList.Add(prt);
                }
            }
            
            return result;
        }

        /// <summary>
        /// This method writes this instance to a L3DX file
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool ToL3dX(string filename)
        {
            // Any exception from creating the serializer, opening the file or writing is caught
            // and reported as false, so the caller learns only success or failure, not the cause.
            try
            {
                var ser = new XmlSerializer(this.GetType());

                // The false append flag truncates an existing file rather than appending to it,
                // and Encoding.UTF8 writes a byte order mark before the XML.
                using (var writer = new StreamWriter(filename, false, Encoding.UTF8))
                {
                    // Indent puts each element on its own indented line, and the XML declaration
                    // is kept in the output.
                    using (var xw = XmlWriter.Create(writer, new XmlWriterSettings() { Indent = true, OmitXmlDeclaration = false }))
                    {
                        ser.Serialize(xw, this);
                        // The return value is fixed here, but both using blocks still dispose
                        // before the method exits. The final flush to the file happens during that
                        // disposal, and if it throws, the catch turns the result into false.
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// This method reads an instance from a given L3DX file
        /// </summary>
        /// <param name="xmlFile"></param>
        /// <returns></returns>
        public static LICADDATA FromL3dX(FileInfo xmlFile)
        {
            // The serializer, StreamReader and XmlReader are created outside the try block, so a
            // missing or locked file throws from here instead of returning null; only failures
            // inside Deserialize become null.
            var ser = new XmlSerializer(typeof(LICADDATA));
            // The true argument lets the reader pick the encoding from a byte order mark, such as
            // the one ToL3dX writes, and otherwise read UTF-8.
            using (var streamReader = new StreamReader(xmlFile.FullName, true))
            {
                using (var xmlReader = XmlReader.Create(streamReader, new XmlReaderSettings()))
                {
                    try
                    {
                        var res = ser.Deserialize(xmlReader);
                        // A serializer built for LICADDATA yields a LICADDATA on success, so the
                        // as cast passes it through; a document whose root element is not
                        // LICADDATA throws inside Deserialize and lands in the catch instead.
                        return res as LICADDATA;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
        }

        // generate dummy stream object containing xml
        private static MemoryStream GenerateStreamFromString(string s)
        {
            // The StreamWriter is not disposed because disposing it would also close the
            // MemoryStream, which the caller still reads; Flush alone pushes the buffered
            // characters into the stream.
            var stream = new MemoryStream();
            // The default StreamWriter encodes the text as UTF-8 without a byte order mark.
            var writer = new StreamWriter(stream);

            writer.Write(s);
            writer.Flush();
            // Rewinding to 0 is needed because after writing, the position sits at the end of the
            // stream and a reader would see an empty document.
            stream.Position = 0;

            return stream;
        }
        /// <summary>
        /// Parses L3DX text held in memory the same way FromL3dX parses a file: the string becomes
        /// a rewound MemoryStream that is handed straight to XmlReader. Malformed XML, a wrong root
        /// element or an empty string ends in the catch and returns null. A null string writes
        /// nothing to the stream and so returns null as well. The outer using disposes the
        /// MemoryStream.
        /// </summary>
        public static LICADDATA FromL3dXcontent(string L3DXcontent)
        {
            var ser = new XmlSerializer(typeof(LICADDATA));
            using (var streamReader = GenerateStreamFromString(L3DXcontent))
            {
                using (var xmlReader = XmlReader.Create(streamReader, new XmlReaderSettings()))
                {
                    try
                    {
                        var res = ser.Deserialize(xmlReader);
                        return res as LICADDATA;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
        }
    }

    // ===================================================================================

    /// <summary>
    /// Helper class for LICADDATAInformationCreator, an element in L3DX
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class LICADDATAInformationCreator
    {
        /// <summary>
        /// Version is written as an XML attribute and the name as the element's text, so an element
        /// such as &lt;FileCreator Version="v"&gt;name&lt;/FileCreator&gt; maps to one instance.
        /// </summary>
        string versionField;
        string valueField;

        /// <summary>
        /// XmlSerializer uses this parameterless constructor when reading; both fields start null
        /// until the attribute and text are read.
        /// </summary>
        public LICADDATAInformationCreator()
        {
        }

        /// <summary>
        /// The Name argument becomes the element text and the Version argument becomes the
        /// attribute.
        /// </summary>
        public LICADDATAInformationCreator(string Name, string Version)
        {
            this.valueField = Name;
            this.versionField = Version;
        }

        /// <remarks/>
        [XmlAttribute()]
        public string Version
        {
            get
            {
                // Returning "" for a null field means this getter never yields null, so
                // serializing writes Version="" rather than leaving the attribute out.
                return this.versionField ?? "";
            }
            set
            {
                this.versionField = value;
            }
        }

        /// <remarks/>
        [XmlText()]
        public string Value
        {
            get
            {
                // The same null-to-empty rule applies to the text content, so a creator built with
                // a null name serializes as an empty element.
                return this.valueField ?? "";
            }
            set
            {
                this.valueField = value;
            }
        }
    }


    /// <summary>
    /// L3DX element
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class LISEGAL3DInformation
    {

        /// <summary>
        /// Header fields of the Information node; Generated is a DateTime serialized in XML
        /// date-time form, and it keeps DateTime's default value when its element is absent.
        /// </summary>
        private string versionField;

        private System.DateTime generatedField;

        /// <summary>
        /// FileCreator and SupportCreator share one class, so each is a name in element text with a
        /// Version attribute.
        /// </summary>
        private LICADDATAInformationCreator fileCreatorField;

        private LICADDATAInformationCreator supportCreatorField;

        /// <remarks/>
        public string Version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }

        /// <remarks/>
        public System.DateTime Generated
        {
            get
            {
                return this.generatedField;
            }
            set
            {
                this.generatedField = value;
            }
        }

        /// <remarks/>
        public LICADDATAInformationCreator FileCreator
        {
            get
            {
                return this.fileCreatorField;
            }
            set
            {
                this.fileCreatorField = value;
            }
        }

        /// <remarks/>
        public LICADDATAInformationCreator SupportCreator
        {
            get
            {
                return this.supportCreatorField;
            }
            set
            {
                this.supportCreatorField = value;
            }
        }
    }

    /// <summary>
    /// L3DX element
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class LISEGAL3DSupport
    {

        /// <summary>
        /// TechnicalData and Data must be present for ToISupport to succeed, while PartList may be
        /// absent.
        /// </summary>
        private LISEGAL3DSupportTechnicalData technicalDataField;

        private LISEGAL3DSupportData dataField;

        /// <summary>
        /// The XmlArrayItem attribute on the property writes the array as a PartList element that
        /// wraps one Part element per entry.
        /// </summary>
        private LISEGAL3DSupportPart[] partListField;

        /// <remarks/>
        public LISEGAL3DSupportTechnicalData TechnicalData
        {
            get
            {
                return this.technicalDataField;
            }
            set
            {
                this.technicalDataField = value;
            }
        }

        /// <remarks/>
        public LISEGAL3DSupportData Data
        {
            get
            {
                return this.dataField;
            }
            set
            {
                this.dataField = value;
            }
        }

        /// <remarks/>
        [XmlArrayItem("Part", IsNullable = false)]
        public LISEGAL3DSupportPart[] PartList
        {
            get
            {
                return this.partListField;
            }
            set
            {
                this.partListField = value;
            }
        }
    }

    /// <summary>
    /// L3DX element
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class LISEGAL3DSupportTechnicalData
    {

        /// <summary>
        /// The string fields start as "", so a freshly built object serializes empty elements
        /// instead of omitting them, and an element missing from a read document leaves its
        /// property "" rather than null.
        /// </summary>
        private string fileField = "";
        private string lICADDrawingNoField = "";
        private string hangerMarkNoField = "";
        private string customerDrawingNoField = "";
        private string calculationPointField = "";
        /// <summary>
        /// This field holds a Static or Dynamic subclass instance. The two XmlElement attributes on
        /// InputData pick the subclass from the element name when reading, and the element name
        /// from the runtime type when writing.
        /// </summary>
        private LISEGAL3DSupportTechnicalDataBaseInput baseInputField;
        private LISEGAL3DSupportTechnicalDataFileCreator fileCreatorField;
        private LISEGAL3DSupportTechnicalDataSupportCreator supportCreatorField;
        /// <summary>
        /// Catalogues is null when the document has no Catalogues element, which ToISupport treats
        /// as catalogue id 1.
        /// </summary>
        private LISEGAL3DSupportTechnicalDataCatalogues cataloguesField;

        /// <remarks/>
        public string File
        {
            get
            {
                return this.fileField;
            }
            set
            {
                this.fileField = value;
            }
        }

        /// <remarks/>
        public string LICADDrawingNo
        {
            get
            {
                return this.lICADDrawingNoField;
            }
            set
            {
                this.lICADDrawingNoField = value;
            }
        }

        /// <remarks/>
        public string HangerMarkNo
        {
            get
            {
                return this.hangerMarkNoField;
            }
            set
            {
                this.hangerMarkNoField = value;
            }
        }

        /// <remarks/>
        public string CustomerDrawingNo
        {
            get
            {
                return this.customerDrawingNoField;
            }
            set
            {
                this.customerDrawingNoField = value;
            }
        }

        /// <remarks/>
        public string CalculationPoint
        {
            get
            {
                return this.calculationPointField;
            }
            set
            {
                this.calculationPointField = value;
            }
        }

        /// <remarks/>
        [XmlElement("Static", typeof(LISEGAL3DSupportTechnicalDataStatic))]
        [XmlElement("Dynamic", typeof(LICADDATASupportTechnicalDataDynamic))]
        public LISEGAL3DSupportTechnicalDataBaseInput InputData
        {
            get
            {
                return this.baseInputField;
            }
            set
            {
                this.baseInputField = value;
            }
        }

        /// <remarks/>
        public LISEGAL3DSupportTechnicalDataFileCreator FileCreator
        {
            get
            {
                return this.fileCreatorField;
            }
            set
            {
                this.fileCreatorField = value;
            }
        }

        /// <remarks/>
        public LISEGAL3DSupportTechnicalDataSupportCreator SupportCreator
        {
            get
            {
                return this.supportCreatorField;
            }
            set
            {
                this.supportCreatorField = value;
            }
        }

        /// <remarks/>
        public LISEGAL3DSupportTechnicalDataCatalogues Catalogues
        {
            get
            {
                return this.cataloguesField;
            }
            set
            {
                this.cataloguesField = value;
            }
        }
    }

    /// <summary>
    /// L3DX element
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(TypeName = "Static")]
    public partial class LISEGAL3DSupportTechnicalDataStatic : LISEGAL3DSupportTechnicalDataBaseInput
    {

        /// <summary>
        /// Each static input value carries Units as an attribute and the number as element text;
        /// InputLoad also carries a Name attribute.
        /// </summary>
        private ValueWithUnitsAndName inputLoadField;

        private ValueWithUnits hotLoadField;

        private ValueWithUnits coldLoadField;

        private ValueWithUnits presetLoadField;

        private ValueWithUnits hydroLoadField;

        private ValueWithUnits springrateField;

        /// <summary>
        /// Movement holds X, Y and Z travel components as separate unit values.
        /// </summary>
        private LISEGAL3DSupportTechnicalDataStaticMovement movementField;

        private ValueWithUnits presetPositionField;

        private ValueWithUnits pipeDiameterField;

        private ValueWithUnits insulationField;

        private ValueWithUnits temperatureField;

        /// <summary>
        /// TotalTravel is the value ToISupport copies into both Movement3D and WorkingRange.
        /// </summary>
        private ValueWithUnits totalTravelField;

        /// <summary>
        /// ForceDeviation is stored as a double here, but ToISupport truncates it to an int.
        /// </summary>
        private ValueWithUnits forceDeviationField;

        private ValueWithUnits f_PresetField;

        /// <remarks/>
        public ValueWithUnitsAndName InputLoad
        {
            get
            {
                return this.inputLoadField;
            }
            set
            {
                this.inputLoadField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits HotLoad
        {
            get
            {
                return this.hotLoadField;
            }
            set
            {
                this.hotLoadField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits ColdLoad
        {
            get
            {
                return this.coldLoadField;
            }
            set
            {
                this.coldLoadField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits PresetLoad
        {
            get
            {
                return this.presetLoadField;
            }
            set
            {
                this.presetLoadField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits HydroLoad
        {
            get
            {
                return this.hydroLoadField;
            }
            set
            {
                this.hydroLoadField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits Springrate
        {
            get
            {
                return this.springrateField;
            }
            set
            {
                this.springrateField = value;
            }
        }

        /// <remarks/>
        public LISEGAL3DSupportTechnicalDataStaticMovement Movement
        {
            get
            {
                return this.movementField;
            }
            set
            {
                this.movementField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits PresetPosition
        {
            get
            {
                return this.presetPositionField;
            }
            set
            {
                this.presetPositionField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits PipeDiameter
        {
            get
            {
                return this.pipeDiameterField;
            }
            set
            {
                this.pipeDiameterField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits Insulation
        {
            get
            {
                return this.insulationField;
            }
            set
            {
                this.insulationField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits Temperature
        {
            get
            {
                return this.temperatureField;
            }
            set
            {
                this.temperatureField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits TotalTravel
        {
            get
            {
                return this.totalTravelField;
            }
            set
            {
                this.totalTravelField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits ForceDeviation
        {
            get
            {
                return this.forceDeviationField;
            }
            set
            {
                this.forceDeviationField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits F_Preset
        {
            get
            {
                return this.f_PresetField;
            }
            set
            {
                this.f_PresetField = value;
            }
        }
    }

    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class ValueWithUnits
    {

        /// <summary>
        /// Units comes from an attribute and Value from the element text, so &lt;HotLoad
        /// Units="u"&gt;12.5&lt;/HotLoad&gt; reads as Value 12.5 with Units "u".
        /// </summary>
        private string unitsField;
        /// <summary>
        /// Value is a double parsed from text, so text that is not a valid XML number makes
        /// deserialization of the whole document fail, which the readers turn into null; a missing
        /// element leaves the owning property null rather than 0.
        /// </summary>
        private double valueField;

        /// <remarks/>
        [XmlAttribute()]
        public string Units
        {
            get
            {
                return this.unitsField;
            }
            set
            {
                this.unitsField = value;
            }
        }

        /// <remarks/>
        [XmlText()]
        public double Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances while reading.
        /// </summary>
        public ValueWithUnits() { }
        /// <summary>
        /// Value is set through the field and Units through the property; both reach the same
        /// storage the serializer uses.
        /// </summary>
        public ValueWithUnits(double newValue, string newUnits)
        {
            this.valueField = newValue;
            this.Units = newUnits;
        }
    }

    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class ValueWithUnitsAndName : ValueWithUnits
    {

        /// <summary>
        /// Name is a third attribute next to Units, so the element carries Name and Units
        /// attributes plus the numeric text.
        /// </summary>
        private string nameField;

        /// <remarks/>
        [XmlAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public ValueWithUnitsAndName() { }
        /// <summary>
        /// The base constructor stores the value and units before the name is stored.
        /// </summary>
        public ValueWithUnitsAndName(string name, double newValue, string newUnits) : base(newValue, newUnits)
        {
            this.nameField = name;
        }
    }

    /// <summary>
    /// L3DX element
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class LISEGAL3DSupportTechnicalDataStaticMovement
    {

        /// <summary>
        /// Each axis is an independent unit value and stays null if its element is absent.
        /// </summary>
        private ValueWithUnits xField;

        private ValueWithUnits yField;

        private ValueWithUnits zField;

        /// <remarks/>
        public ValueWithUnits X
        {
            get
            {
                return this.xField;
            }
            set
            {
                this.xField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits Y
        {
            get
            {
                return this.yField;
            }
            set
            {
                this.yField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits Z
        {
            get
            {
                return this.zField;
            }
            set
            {
                this.zField = value;
            }
        }
    }

    /// <summary>
    /// L3DX element
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(TypeName = "Dynamic")]
    public partial class LICADDATASupportTechnicalDataDynamic : LISEGAL3DSupportTechnicalDataBaseInput
    {

        /// <summary>
        /// The dynamic input has three horizontal load cases, a movement node, pipe diameter,
        /// insulation, temperature, working range and piston position; ToISupport reads all of them
        /// except insulation and temperature.
        /// </summary>
        private ValueWithUnits load_H_NormalField;
        private ValueWithUnits load_H_EmergencyField;
        private ValueWithUnits load_H_FaultedField;
        private LICADDATASupportTechnicalDataDynamicMovement movementField;
        private ValueWithUnits pipeDiameterField;
        private ValueWithUnits insulationField;
        private ValueWithUnits temperatureField;
        private ValueWithUnits travelWorkingRangeField;
        private ValueWithUnits pistonPositionField;

        /// <remarks/>
        public ValueWithUnits Load_H_Normal
        {
            get
            {
                return this.load_H_NormalField;
            }
            set
            {
                this.load_H_NormalField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits Load_H_Emergency
        {
            get
            {
                return this.load_H_EmergencyField;
            }
            set
            {
                this.load_H_EmergencyField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits Load_H_Faulted
        {
            get
            {
                return this.load_H_FaultedField;
            }
            set
            {
                this.load_H_FaultedField = value;
            }
        }

        /// <remarks/>
        public LICADDATASupportTechnicalDataDynamicMovement Movement
        {
            get
            {
                return this.movementField;
            }
            set
            {
                this.movementField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits PipeDiameter
        {
            get
            {
                return this.pipeDiameterField;
            }
            set
            {
                this.pipeDiameterField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits Insulation
        {
            get
            {
                return this.insulationField;
            }
            set
            {
                this.insulationField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits Temperature
        {
            get
            {
                return this.temperatureField;
            }
            set
            {
                this.temperatureField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits TravelWorkingRange
        {
            get
            {
                return this.travelWorkingRangeField;
            }
            set
            {
                this.travelWorkingRangeField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits PistonPosition
        {
            get
            {
                return this.pistonPositionField;
            }
            set
            {
                this.pistonPositionField = value;
            }
        }
    }

    /// <summary>
    /// L3DX element
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class LISEGAL3DSupportTechnicalDataItem
    {

        /// <summary>
        /// Item fields map one to one onto child elements; No and Qty are ints and Weight is a
        /// double, so non-numeric text in those elements makes deserialization fail.
        /// </summary>
        private int noField;

        private string typeField;

        private string descriptionField;

        private string dimensionField;

        private int qtyField;

        private double weightField;

        private string materialField;

        /// <remarks/>
        public int No
        {
            get
            {
                return this.noField;
            }
            set
            {
                this.noField = value;
            }
        }

        /// <remarks/>
        public string Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        /// <remarks/>
        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        /// <remarks/>
        public string Dimension
        {
            get
            {
                return this.dimensionField;
            }
            set
            {
                this.dimensionField = value;
            }
        }

        /// <remarks/>
        public int Qty
        {
            get
            {
                return this.qtyField;
            }
            set
            {
                this.qtyField = value;
            }
        }

        /// <remarks/>
        public double Weight
        {
            get
            {
                return this.weightField;
            }
            set
            {
                this.weightField = value;
            }
        }

        /// <remarks/>
        public string Material
        {
            get
            {
                return this.materialField;
            }
            set
            {
                this.materialField = value;
            }
        }
    }

    /// <summary>
    /// L3DX element
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class LISEGAL3DSupportTechnicalDataCatalogues
    {

        /// <summary>
        /// With XmlElement on an array, the entries appear as repeated Catalogue elements directly
        /// under Catalogues, with no extra wrapper element.
        /// </summary>
        private LISEGAL3DSupportTechnicalDataCataloguesCatalogue[] catalogueField;

        /// <summary>
        /// Selected is the id that ToISupport switches on: 1 to 4 choose MS, MN, IS or IN, and any
        /// other value, including the default 0, gives MS.
        /// </summary>
        private int selectedField;

        /// <remarks/>
        [XmlElement("Catalogue")]
        public LISEGAL3DSupportTechnicalDataCataloguesCatalogue[] Catalogue
        {
            get
            {
                return this.catalogueField;
            }
            set
            {
                this.catalogueField = value;
            }
        }

        /// <remarks/>
        public int Selected
        {
            get
            {
                return this.selectedField;
            }
            set
            {
                this.selectedField = value;
            }
        }
    }

    /// <summary>
    /// L3DX element
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class LISEGAL3DSupportTechnicalDataCataloguesCatalogue
    {

        /// <summary>
        /// Each Catalogue carries its numeric id in the Value attribute and its element text in
        /// Value1.
        /// </summary>
        private int valueField;

        private string value1Field;

        /// <remarks/>
        [XmlAttribute()]
        public int Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        /// <remarks/>
        [XmlText()]
        public string Value1
        {
            get
            {
                return this.value1Field;
            }
            set
            {
                this.value1Field = value;
            }
        }
    }


    /// <summary>
    /// L3DX element
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class LISEGAL3DSupportData
    {

        /// <summary>
        /// Height, Width and PipeCenter must each be present for ToISupport, since it reads their
        /// values without null checks.
        /// </summary>
        private ValueWithUnits heightField;

        private LISEGAL3DSupportDataWidth widthField;

        private LISEGAL3DSupportDataPipeCenter pipeCenterField;

        /// <remarks/>
        public ValueWithUnits Height
        {
            get
            {
                return this.heightField;
            }
            set
            {
                this.heightField = value;
            }
        }

        /// <remarks/>
        public LISEGAL3DSupportDataWidth Width
        {
            get
            {
                return this.widthField;
            }
            set
            {
                this.widthField = value;
            }
        }

        /// <remarks/>
        public LISEGAL3DSupportDataPipeCenter PipeCenter
        {
            get
            {
                return this.pipeCenterField;
            }
            set
            {
                this.pipeCenterField = value;
            }
        }
    }

    /// <summary>
    /// L3DX element
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class LISEGAL3DSupportDataWidth
    {

        /// <summary>
        /// Width keeps two numbers, the input value and the database value, which ToISupport copies
        /// to Width and WidthDB.
        /// </summary>
        private ValueWithUnits inputField;

        private ValueWithUnits databaseField;

        /// <remarks/>
        public ValueWithUnits Input
        {
            get
            {
                return this.inputField;
            }
            set
            {
                this.inputField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits Database
        {
            get
            {
                return this.databaseField;
            }
            set
            {
                this.databaseField = value;
            }
        }
        public LISEGAL3DSupportDataWidth() { }
        /// <summary>
        /// Both values receive the same Units string; the first argument goes to Database and the
        /// second to Input, so (200, 210, "u") gives Database 200 and Input 210.
        /// </summary>
        public LISEGAL3DSupportDataWidth(double DBwith, double InputWidth, string Units)
        {
            this.Database = new ValueWithUnits(DBwith, Units);
            this.Input = new ValueWithUnits(InputWidth, Units);
        }
    }

    /// <summary>
    /// L3DX element
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class LISEGAL3DSupportDataPipeCenter
    {

        /// <summary>
        /// The three coordinates form the Classes.Point given to the result's Pipe in both branches
        /// of ToISupport.
        /// </summary>
        private ValueWithUnits xField;

        private ValueWithUnits yField;

        private ValueWithUnits zField;

        /// <remarks/>
        public ValueWithUnits X
        {
            get
            {
                return this.xField;
            }
            set
            {
                this.xField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits Y
        {
            get
            {
                return this.yField;
            }
            set
            {
                this.yField = value;
            }
        }

        /// <remarks/>
        public ValueWithUnits Z
        {
            get
            {
                return this.zField;
            }
            set
            {
                this.zField = value;
            }
        }
    }

    /// <summary>
    /// L3DX element
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class CoordinateSystem
    {

        /// <summary>
        /// Three direction vectors read from the Xdir, Ydir and Zdir child elements; each stays
        /// null when its element is absent.
        /// </summary>
        private Vector xdirField;

        private Vector ydirField;

        private Vector zdirField;

        /// <remarks/>
        public Vector Xdir
        {
            get
            {
                return this.xdirField;
            }
            set
            {
                this.xdirField = value;
            }
        }

        /// <remarks/>
        public Vector Ydir
        {
            get
            {
                return this.ydirField;
            }
            set
            {
                this.ydirField = value;
            }
        }

        /// <remarks/>
        public Vector Zdir
        {
            get
            {
                return this.zdirField;
            }
            set
            {
                this.zdirField = value;
            }
        }
    }

    /// <summary>
    /// Helper Class to handle YesNo true/false in XML files
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class YesNo
    {
        /// <summary>
        /// The field starts as "No", so a YesNo whose text was never set counts as 0.
        /// </summary>
        private string valueField = "No";

        /// <remarks/>
        [XmlText()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        /// <summary>
        /// Only the exact text "No" gives 0; "Yes", "no", "" and null all give 1, because the
        /// comparison is case-sensitive and tests for that one string alone.
        /// </summary>
        public int AsInt { get => valueField == "No" ? 0 : 1; }

        /// <summary>
        /// This implicit conversion lets a YesNo be used where an int is expected; converting a
        /// null instance throws NullReferenceException.
        /// </summary>
        public static implicit operator int(YesNo instance)
        {
            return instance.AsInt;
        }
    }

}
