/*
 * Serializable description of one part of a support: mostly flat XML attributes, plus Position,
 * Offset3DFromPipeCenter and Orientation child elements. The IPart constructor copies every value
 * from the source and builds new Point and CoorSys objects for the geometry. The parameterless
 * constructor serves deserialization. Several properties are written under attribute names that
 * differ from their property names.
 */
using DRALAVIK.Support.Interface;
using System;
using System.Xml.Serialization;

namespace DRALAVIK.Support.Serialization
{
    public class Part
    {
        [XmlAttribute]
        public string PartNo { get; set; } = string.Empty;

        [XmlAttribute]
        public string OrderPartNo { get; set; } = string.Empty;

        [XmlAttribute("Dimension_E")]
        public double E_Dim { get; set; } = 0;
        public Point Position { get; set; } = null;
        public Point Offset3DFromPipeCenter { get; set; } = null;
        /// <summary>
        /// CoorSys is an element named Orientation, while Ori is an attribute with the same name.
        /// XML keeps elements and attributes apart, so the two do not collide.
        /// </summary>
        [XmlElement("Orientation")]
        public CoorSys CoorSys { get; set; } = null;
        [XmlAttribute]
        public string Description { get; set; } = string.Empty;
        [XmlAttribute]
        public string Dimension { get; set; } = string.Empty;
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
        /// <summary>
        /// Needed by XmlSerializer, which creates the object first and then fills its properties
        /// from attributes and child elements.
        /// </summary>
        public Part() { }
        public Part(IPart p)
        {
            // Rejects a null part up front, instead of failing partway through the copy.
            if (p == null) throw new ArgumentNullException();
            PartNo              = p.PartNo;
            E_Dim               = p.E_Dim;
            Position            = new Point(p.Position);
            // A missing offset becomes a zero point, so a serialized part always has an
            // Offset3DFromPipeCenter element. Position and CoorSys have no such fallback and need
            // non-null source values.
            Offset3DFromPipeCenter = p.Offset3DFromPipeCenter != null ? new Point(p.Offset3DFromPipeCenter) : new Point();
            CoorSys             = new CoorSys(p.CoorSys);
            Description         = p.Description;
            Dimension           = p.Dimension;
            OrderPartNo         = p.OrderPartNo;
            Weight              = p.Weight;
            Material            = p.Material;
            No                  = p.No;
            Ori                 = p.Ori;
            Rot90               = p.Rot90;
            Ori_Bottom          = p.Ori_Bottom;
            TopCon              = p.TopCon;
            BotCon              = p.BotCon;
            Width               = p.Width;
            PipeDiameter        = p.PipeDiameter;
            Preset              = p.Preset;
            Length              = p.Length;
            DB_Width            = p.DB_Width;
            ActTrvl             = p.ActTrvl;
            WithLug             = p.WithLug;
        }
    }
}
