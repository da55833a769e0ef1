/*
 * Wraps a connection point: a point inherited from OlePoint plus an orientation, whose coordinate
 * system is fetched once from the COM property Orientation and then reused.
 */
using DRALAVIK.LICAD.COM.Interop.Interfaces;

namespace DRALAVIK.LICAD.COM.Interop.Classes
{
    internal class OleConnectionPoint : OlePoint, IOleConnectionPoint
    {
        #region private
        IOleCoorSys _Orientation = null;
        #endregion

        #region constructors
        internal OleConnectionPoint(string OleServer)
            : base(OleServer, "ConnectionPoint")
        {
            // nothing to do
        }
        internal OleConnectionPoint(string OleServer, string className)
        : base(OleServer, className)
        {
            // nothing to do
        }
        /// <summary>
        /// Creates a new server object, then assigns the position and the nine axis components from
        /// ConPoint; each Orientation access goes through the cached wrapper, so the axis objects
        /// are fetched from the server once.
        /// </summary>
        internal OleConnectionPoint(string OleServer, DRALAVIK.Support.Interface.IConnectionPoint ConPoint)
            : this(OleServer)
        {
            X = ConPoint.X;
            Y = ConPoint.Y;
            Z = ConPoint.Z;

            Orientation.xDir.X = ConPoint.Orientation.xDir.X;
            Orientation.xDir.Y = ConPoint.Orientation.xDir.Y;
            Orientation.xDir.Z = ConPoint.Orientation.xDir.Z;

            Orientation.yDir.X = ConPoint.Orientation.yDir.X;
            Orientation.yDir.Y = ConPoint.Orientation.yDir.Y;
            Orientation.yDir.Z = ConPoint.Orientation.yDir.Z;

            Orientation.zDir.X = ConPoint.Orientation.zDir.X;
            Orientation.zDir.Y = ConPoint.Orientation.zDir.Y;
            Orientation.zDir.Z = ConPoint.Orientation.zDir.Z;
        }
        internal OleConnectionPoint(object COMobject)
            : base(COMobject)
        {
            // nothing to do
        }
        #endregion

        #region IOleConnectionPoint impl.
        public IOleCoorSys Orientation
        {
            get
            {
                // If the first read fails, the cache holds a wrapper around null, whose axes then
                // read and write nothing.
                if (_Orientation == null) _Orientation = new OleCoorSys(GetPropertyValue());
                return _Orientation;
            }
        }
        #endregion
    }
}
