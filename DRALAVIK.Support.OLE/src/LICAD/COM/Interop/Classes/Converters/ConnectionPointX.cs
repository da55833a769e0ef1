/*
 * Presents an IConnectionPoint through the OLE connection point interface; each Orientation read
 * builds a new CoorSysX from the base orientation.
 */
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.LICAD.COM.Interop.Classes.Converters
{
    internal class ConnectionPointX : ConnectionPoint, Interfaces.IOleConnectionPoint
    {
        public ConnectionPointX(IConnectionPoint p) : base(p, p.Orientation)
        {
        }

        Interfaces.IOleCoorSys Interfaces.IOleConnectionPoint.Orientation => new CoorSysX(Orientation);
        /// <summary>
        /// Setters discard any value assigned through this interface.
        /// </summary>
        double Interfaces.IOlePoint.X { get => X; set { } }
        double Interfaces.IOlePoint.Y { get => Y; set { } }
        double Interfaces.IOlePoint.Z { get => Z; set { } }
    }
}
