/*
 * Serializable form of the OLE input parameters that select and place a support: catalog, mark and
 * configuration identifiers, the pipe, up to two connection points, and sizing values. The
 * OLE-based constructor copies each field and builds new Pipe and ConnectionPoint objects. The
 * parameterless constructor gives XmlSerializer a blank instance to fill.
 */
using DRALAVIK.Support.Interface;
using System.Xml.Serialization;

namespace DRALAVIK.Support.Serialization
{
    public class InputParameters
    {
        [XmlAttribute]
        public string Catalog { get; set; }
        [XmlAttribute]
        public string HangerMarkNo { get; set; }
        [XmlAttribute]
        public int ConfigNo { get; set; }
        public Pipe Pipe { get; set; }
        public ConnectionPoint Connection1 { get; set; }
        public ConnectionPoint Connection2 { get; set; }
        [XmlAttribute]
        public double Trapeze2Zoffset { get; set; }
        [XmlAttribute]
        public double Width { get; set; }
        [XmlAttribute]
        public string PipeKind { get; set; }
        [XmlAttribute]
        public string CustomerDrwNo { get; set; }

        /// <summary>
        /// A connection missing from the source stays null, and XmlSerializer then leaves out its
        /// element. Pipe is built without that check, so input.Pipe must be present.
        /// </summary>
        public InputParameters(OLE.InputParameters input)
        {
            Catalog = input.Catalog;
            HangerMarkNo = input.HangerMarkNo;
            ConfigNo = input.ConfigNo;
            Pipe = new Pipe(input.Pipe);
            Connection1 = input.Connection1 != null ? new ConnectionPoint(input.Connection1) : null;
            Connection2 = input.Connection2 != null ? new ConnectionPoint(input.Connection2) : null;
            Trapeze2Zoffset = input.Trapeze2Zoffset;
            Width = input.Width;
            PipeKind = input.PipeKind;
            CustomerDrwNo = input.CustomerDrwNo;
        }

        /// <summary>
        /// Strings start empty rather than null, so they are written as empty attributes instead of
        /// being left out.
        /// </summary>
        public InputParameters()
        {
            Catalog = "";
            HangerMarkNo = "";
            ConfigNo = 0;
            Pipe = null;
            Connection1 = null;
            Connection2 = null;
            Trapeze2Zoffset = 0;
            Width = 0;
            PipeKind = "";
            CustomerDrwNo = "";
        }
    }
}
