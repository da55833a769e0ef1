using System.Xml.Serialization;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.Support.Serialization
{
    /// <summary>
    /// Components are written as X, Y and Z attributes, like Point. The parameterless constructor
    /// is the one XmlSerializer uses.
    /// </summary>
    public class Vector
    {
        [XmlAttribute]
        public double X { get; set; }
        [XmlAttribute]
        public double Y { get; set; }
        [XmlAttribute]
        public double Z { get; set; }

        public Vector() { }

        public Vector(IVector v)
        {
            X = v.X;
            Y = v.Y;
            Z = v.Z;
        }
    }
}
