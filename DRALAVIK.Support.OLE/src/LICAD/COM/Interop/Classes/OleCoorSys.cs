/*
 * Wraps a coordinate system whose three axes, xDir, yDir and zDir, are each fetched once as a
 * point wrapper and then reused.
 */
using DRALAVIK.LICAD.COM.Interop.Interfaces;

namespace DRALAVIK.LICAD.COM.Interop.Classes
{
    internal class OleCoorSys : COMwrapper, IOleCoorSys
    {
        #region private
        IOlePoint _xDir = null;
        IOlePoint _yDir = null;
        IOlePoint _zDir = null;
        #endregion

        #region constructors
        internal OleCoorSys(object COMobject)
            : base(COMobject)
        {
            // nothing to do
        }
        #endregion

        #region IOleCoorSys impl.
        public IOlePoint xDir
        {
            get
            {
                if (_xDir == null) _xDir = new OlePoint(GetPropertyValue());
                return _xDir;
            }
        }
        public IOlePoint yDir
        {
            get
            {
                if (_yDir == null) _yDir = new OlePoint(GetPropertyValue());
                return _yDir;
            }
        }
        public IOlePoint zDir
        {
            get
            {
                if (_zDir == null) _zDir = new OlePoint(GetPropertyValue());
                return _zDir;
            }
        }
        #endregion

        public override string ToString()
        {
            // Reading the axes here fills their caches, so printing reaches the server at most
            // once per axis.
            return $"CoorSys{{xDir={((IOleCoorSys)this).xDir},yDir={((IOleCoorSys)this).yDir},zDir={((IOleCoorSys)this).zDir}}}";
        }

    }
}
