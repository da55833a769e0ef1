/*
 * Serializable coordinate frame whose three axis vectors are written as XAxis, YAxis and ZAxis
 * elements; the copy constructor wraps each source axis in a new Vector.
 */
using System.Xml.Serialization;

namespace DRALAVIK.Support.Serialization
{
    public class CoorSys
    {
        [XmlElement("XAxis")]
        public Vector XDir { get; set; } = null;

        [XmlElement("YAxis")]
        public Vector YDir { get; set; } = null;
        [XmlElement("ZAxis")]
        public Vector ZDir { get; set; } = null;

        public CoorSys() { }
        public CoorSys(Interface.ICoorSys other)
        {
            XDir = new Vector(other.xDir);
            YDir = new Vector(other.yDir);
            ZDir = new Vector(other.zDir);
        }
    }
}
