using System;
using System.Globalization;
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

    internal class OlePoint : COMwrapper, Interfaces.IOlePoint
    {
        internal OlePoint(String OleServer) : base(OleServer, "Point")
        { 
        }
        
        internal OlePoint(String OleServer, String className) : base(OleServer, className)
        {
        }

        internal OlePoint(object COMobject) : base(COMobject)
        {
        }

        public double X
        {
            get
            {
                // Plain cast from the boxed result, so a null or non-double value from the server
                // throws here instead of giving a default.
                return (double)GetPropertyValue();
            }
            set
            {
                SetPropertyValue(value);
            }
        }

        public double Y
        {
            get
            {
                return (double)GetPropertyValue();
            }
            set
            {
                SetPropertyValue(value);
            }
        }

        public double Z
        {
            get
            {
                return (double)GetPropertyValue();
            }
            set
            {
                SetPropertyValue(value);
            }
        }

        public override String ToString()
        {
            // Invariant culture keeps the decimal point a dot; a point at 1.5, -2, 0 prints as
            // P(1.50,-2.00,0.00).
            return "P(" + X.ToString("0.00", CultureInfo.InvariantCulture) +
                  "," + Y.ToString("0.00", CultureInfo.InvariantCulture) +
                  "," + Z.ToString("0.00", CultureInfo.InvariantCulture) + ")";
        }
    }
}
