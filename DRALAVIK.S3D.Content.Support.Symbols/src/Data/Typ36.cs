/*
 * Stores one immutable row of type data: a type string, an LGmin/LGmax pair and eight E values,
 * all set once in the constructor. The constructor also derives E_Min and E_Max, and since no
 * property has a setter, those two stay in step with the E values for the object's lifetime.
 */
using System;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Model;
using Dravarix.Constructor.Constants;
using Dravarix.Core.Message;
using Dravarix.Dralavik.Constructor.Geometry;
using Dravarix.Dralavik.Constructor.Runtime;
using Dravarix.Habitus.Geobuilder;
using Dravarix.Habitus.Geobuilder.FreeForm;

namespace DRALAVIK.S3D.Content.Support.Symbols.Data
{
    /// <summary>
    /// Type 36
    /// </summary>
    class Typ36
    {
        /// <summary>
        /// CTOR
        /// </summary>
        public Typ36(string Typ, int LGmin, int LGmax, int E_1, int E_2, int E_3, int E_4, int E_5, int E_6, int E_7, int E_8)
        {
            this.Typ = Typ;
            this.LGmin = LGmin;
            this.LGmax = LGmax;
            this.E_1 = E_1;
            this.E_2 = E_2;
            this.E_3 = E_3;
            this.E_4 = E_4;
            this.E_5 = E_5;
            this.E_6 = E_6;
            this.E_7 = E_7;
            this.E_8 = E_8;

            // E_Min is copied from E_1 as passed; the other seven values are not compared here.
            E_Min = E_1;
            // E_Max is taken over all eight E values through MathExt.MaxValue and widened from int
            // to double, so 120 is held as 120.0.
            E_Max = MathExt.MaxValue(E_1, E_2, E_3, E_4, E_5, E_6, E_7, E_8);
        }

        public string Typ { get; }

        public int LGmin { get; }

        public int LGmax { get; }

        public int E_1 { get; }

        public int E_2 { get; }

        public int E_3 { get; }

        public int E_4 { get; }

        public int E_5 { get; }

        public int E_6 { get; }

        public int E_7 { get; }

        public int E_8 { get; }
        
        public double E_Min { get; }

        public double E_Max { get; }
    }
}
