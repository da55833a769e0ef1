/*
 * Serializable 3D point whose X, Y and Z are XML attributes. The parameterless constructor gives
 * the origin, and the other constructor copies coordinates from a non-null IPoint.
 */
using System.Xml.Serialization;
using System.Xml.XPath;
using DRALAVIK.Support.Interface;


namespace DRALAVIK.Support.Serialization
{
    public class Point
    {
        [XmlAttribute]
        public double X { get; set; }
        [XmlAttribute]
        public double Y { get; set; }
        [XmlAttribute]
        public double Z { get; set; }

        public Point() { 
            X = 0;
            Y = 0;
            Z = 0;
        }

        public Point(IPoint p)
        {
            X = p.X;
            Y = p.Y;
            Z = p.Z;
        }
    }
}
