using System;
using System.Linq;

namespace DRALAVIK.LICAD.COM.Interop.Classes
{
    /* ****************
     * general explaination
     * all these classes (OlePart...) are used to wrap the original c# classes of the
     * com server. this was done, because dralavik wants to have a 'common code' that
     * runs on all licad versions. this common code is compiled with the
     * com server from version 9 and the com server from licad 10.1.
     * i.e. the code has no functionality that only exists with one of the com servers
     * all access to properties of the com server are done via the base class COMwrapper
     * 
     * ************************/

    internal class OlePipe : COMwrapper, Interfaces.IOlePipe
    {
        /// <summary>
        /// Sub-objects are wrapped once and cached, so later reads reuse the first server object
        /// instead of asking again.
        /// </summary>
        private Interfaces.IOleCoorSys _Orientation = null;
        private Interfaces.IOlePoint _Movement = null;

        /// <summary>
        /// This constructor creates a new server object of class "Pipe" on the named server rather
        /// than wrapping an existing one.
        /// </summary>
        internal OlePipe(String OleServer) :
            base(OleServer, "Pipe")
        { 
        }

        internal OlePipe(Object COMobject) :
            base(COMobject)
        { 
        }

        public Double X
        {
            get
            {
                return GetDoublePropertyValue();
            }
            set
            {
                // Setters write straight to the server object; the wrapper keeps no copy, so the
                // next get reads back whatever the server stored.
                SetPropertyValue(value);
            }
        }

        public Double Y
        {
            get
            {
                return GetDoublePropertyValue();
            }
            set
            {
                SetPropertyValue(value);
            }
        }

        public Double Z
        {
            get
            {
                return GetDoublePropertyValue();
            }
            set
            {
                SetPropertyValue(value);
            }
        }

        public Interfaces.IOleCoorSys Orientation
        {
            get
            {
                // The cache is filled on first read and never cleared, so if the server later
                // swaps the orientation object this keeps the old one.
                if (_Orientation == null)
                    _Orientation = new OleCoorSys(GetPropertyValue());
                return _Orientation;
            }
        }

        public Double Diameter
        {
            get
            {
                return GetDoublePropertyValue();
            }
            set
            {
                SetPropertyValue(value);
            }
        }

        public Double Temperature
        {
            get
            {
                return GetDoublePropertyValue();
            }
            set
            {
                SetPropertyValue(value);
            }
        }

        public Double Insulation
        {
            get
            {
                return GetDoublePropertyValue();
            }
            set
            {
                SetPropertyValue(value);
            }
        }

        public Interfaces.IOlePoint Movement
        {
            get
            {
                // Cached like the orientation; changes made through the returned point go to the
                // server object it wraps.
                if (_Movement == null)
                    _Movement = new OlePoint(GetPropertyValue());
                return _Movement;
            }
        }

        public Double Load
        {
            get
            {
                return GetDoublePropertyValue();
            }
            set
            {
                SetPropertyValue(value);
            }
        }

        public Boolean IsHotLoad
        {
            get
            {
                return GetBoolPropertyValue();
            }
            set
            {
                SetPropertyValue(value);
            }
        }
    }
}
