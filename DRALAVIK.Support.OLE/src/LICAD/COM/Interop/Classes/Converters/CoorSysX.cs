/*
 * Exposes an ICoorSys through the OLE coordinate system interface, wrapping each of the three axis
 * directions in a new PointX on every read.
 */
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.LICAD.COM.Interop.Classes.Converters
{
    internal class CoorSysX : CoorSys, Interfaces.IOleCoorSys
    {
        public CoorSysX(ICoorSys coorSys) : base(coorSys)
        {
        }

        Interfaces.IOlePoint Interfaces.IOleCoorSys.xDir => new PointX(xDir);
        Interfaces.IOlePoint Interfaces.IOleCoorSys.yDir => new PointX(yDir);
        Interfaces.IOlePoint Interfaces.IOleCoorSys.zDir => new PointX(zDir);
    }
}
