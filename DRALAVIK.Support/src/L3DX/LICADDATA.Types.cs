using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace DRALAVIK.Support.L3DX
{
    /// <summary>
    /// Common base of the Static and Dynamic input data of TechnicalData
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    public partial class LISEGAL3DSupportTechnicalDataBaseInput
    {
    }

    /// <summary>
    /// L3DX element: program that wrote the file (Version attribute, name as text)
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class LISEGAL3DSupportTechnicalDataFileCreator : LICADDATAInformationCreator
    {
    }

    /// <summary>
    /// L3DX element: program that created the support (Version attribute, name as text)
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class LISEGAL3DSupportTechnicalDataSupportCreator : LICADDATAInformationCreator
    {
    }

    /// <summary>
    /// Text value with a Units attribute, the string counterpart of ValueWithUnits
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class StringValueWithUnits
    {
        [XmlAttribute()]
        public string Units { get; set; }

        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>
    /// L3DX element: travel of a dynamic support
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class LICADDATASupportTechnicalDataDynamicMovement
    {
        public ValueWithUnits Positive { get; set; }

        public ValueWithUnits Negative { get; set; }
    }

    /// <summary>
    /// L3DX element: direction of a coordinate system axis
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public partial class Vector
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }
    }
}
