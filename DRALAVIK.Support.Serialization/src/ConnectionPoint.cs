/*
 * Serializable connection point: a Point position inherited from the base, plus its own copied
 * orientation frame.
 */
using DRALAVIK.Support.Interface;

namespace DRALAVIK.Support.Serialization
{
    public class ConnectionPoint : Point
    {
        public CoorSys Orientation { get; set; } = null;
        public ConnectionPoint() { }
        public ConnectionPoint(IConnectionPoint cp) : base(cp)
        {
            Orientation = new CoorSys(cp.Orientation);
        }
    }
}
