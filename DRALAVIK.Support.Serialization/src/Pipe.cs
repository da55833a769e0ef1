/*
 * Serializable pipe data: a position with orientation, diameter, temperature, insulation, a
 * movement vector, load, a hot-load flag and a Z angle. The IPipe constructor copies each value
 * into new objects.
 */
using System.Xml.Serialization;

namespace DRALAVIK.Support.Serialization
{
    public class Pipe
    {
        public ConnectionPoint Position { get; set; } = null;
        [XmlAttribute]
        public double Diameter { get; set; } = 0;
        [XmlAttribute]
        public int Temperature { get; set; } = 0;
        [XmlAttribute]
        public int Insulation { get; set; } = 0;
        public Vector Movement { get; set; } = null;
        [XmlAttribute]
        public double Load { get; set; } = 0;
        [XmlAttribute]
        public bool IsHotLoad { get; set; } = false;
        [XmlAttribute("Angle_Z")]
        public double Zangle { get; set; } = 0;
        public Pipe() { }
        public Pipe(Interface.IPipe pipe)
        {
            // The pipe object itself is the source for the connection point. Any IPipe passed here
            // must also implement IConnectionPoint, or the cast throws InvalidCastException.
            Position        = new ConnectionPoint((Interface.IConnectionPoint)pipe);
            Diameter        = pipe.Diameter;
            Temperature     = pipe.Temperature;
            Insulation      = pipe.Insulation;
            Movement        = new Vector(pipe.Movement);
            Load            = pipe.Load;
            IsHotLoad       = pipe.IsHotLoad;
            Zangle          = pipe.Zangle;
        }
    }
}
