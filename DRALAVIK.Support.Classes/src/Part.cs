/*
 * Keeps every value of a part in one dictionary of typed entries keyed by parameter name, where
 * each ParamDef checks on assignment that a new value fits its declared type. The typed properties
 * read and write their entry through GetParamValue and SetParamValue, which take the calling
 * property's name as the key, so each such property name must match a dictionary key exactly. The
 * constructor wraps the dictionary in a read-only view, and Clone gives the copy its own
 * dictionary and view. NeedsWidth decides from the leading digits of PartNo, and ToString uses it
 * to pick which widths to print.
 */
using DRALAVIK.Support.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DRALAVIK.Support.Classes
{
    [Serializable]
    public class Part : IPart2, IPartInternal
    {
        /// <summary>
        /// Wraps fParameters rather than copying it, so it shows every later value change; it must
        /// be rebuilt whenever fParameters is replaced, as Clone does.
        /// </summary>
        ReadOnlyDictionary<string, IParamDef> fParameters_ro;

        #region Backing storage for Parameters
        /// <summary>
        /// Each default must be null or of its declared type, otherwise the ParamDef constructor
        /// throws while the part is being created. The double entries start at NaN, so a new part
        /// reports NaN for Weight, Width, Length and the like rather than 0.
        /// </summary>
        Dictionary<string, IParamDef> fParameters =
            new Dictionary<string, IParamDef>()
            {
                //ID  mm Definition                                 Muss Geotrennt werden Sollen
                { "PartNo",                     new ParamDef(typeof(string),            "") },             //    2.9 Yes

                { "E_Dim",                      new ParamDef(typeof(double),             double.NaN) },    //B   2.0    NoE

                //class INose
                {
                    "Position",
                    new ParamDef(typeof(IPoint), null )
                },  //dP  2.0    NoE
                {
                    "Offset3DFromPipeCenter",
                    new ParamDef(typeof(IPoint), null )
                },   //    3.5    No

                {   "CoorSys",
                    new ParamDef(typeof(ICoorSys), null)
                },   //C   2.0    NoE
                {   "Description",   
                    new ParamDef(typeof(string),            "")
                },             //X   3.0    No
                {   "Dimension",
                    new ParamDef(typeof(string),            "")
                },             //Y   2.9    No
                {   "OrderPartNo",        
                    new ParamDef(typeof(string),            "")
                },             //z   2.9    No
                {   "Weight",          
                    new ParamDef(typeof(double),             double.NaN)    
                },  //W   3.0    NoE
                {   "Material" ,      
                    new ParamDef(typeof(string),            "")
                },             //M   3.0    No
                {   "No",        
                    new ParamDef(typeof(int),                0)
                },             //N   3.0    NoE
                {   "Ori",         
                    new ParamDef(typeof(int),                0)    
                },  //O   2.9    No
                {   "Rot90",         
                    new ParamDef(typeof(int),                0)    
                },  //R   2.9    No
                {   "Ori_Bottom", 
                    new ParamDef(typeof(int),                0)    
                },  //b   3.1    No
                {   "TopCon",        
                    new ParamDef(typeof(int),                0)
                },             //t   1.1    No
                {   "BotCon",       
                    new ParamDef(typeof(int),                0)    
                },  //u   1.2    No

                {   "Width" ,          
                    new ParamDef(typeof(double),             double.NaN)   
                },  //T   2.0    No
                {   "PipeDiameter",          
                    new ParamDef(typeof(double),             double.NaN)   
                },  //P   3.0    NoE

                {   "RotationAngleInLine",   
                    new ParamDef(typeof(IAngle),               null)    
                },  //r   3.3    NoE

                {   "Preset",                
                    new ParamDef(typeof(double),             double.NaN)   
                },  //V   3.5    No
                {   "Length",                
                    new ParamDef(typeof(double),             double.NaN)   
                },  //l   3.5    No

                //class ISpring
                {   "DB_Width",            
                    new ParamDef(typeof(double),   double.NaN)        
                },  //D   3.5    No
                {   "ActTrvl",             
                    new ParamDef(typeof(double),   double.NaN)        
                },  //a   3.6    No
                {   "WithLug" ,      
                    new ParamDef(typeof(bool),     false)   }      //4.1.1        NoE

            };

        #endregion







        //------------------------Implementation of all IPart Interface properties ---------------------------

        public IReadOnlyDictionary<string, IParamDef> Parameters
        {
            get => fParameters_ro;
        }

        public object this[string ParamName]
        {
            // Get hands back the whole ParamDef entry, type and value, and throws
            // KeyNotFoundException for an unknown name; set stores into that entry's Value through
            // SetParamValue with the name passed explicitly.
            get => fParameters[ParamName];
            set => SetParamValue(value, ParamName);
        }
        public object GetParamValueTypeChecked(string ParamName)
        {
            IParamDef p;
            // An unknown name yields null; otherwise the stored value is run through
            // Convert.ChangeType to the entry's declared type.
            if (Parameters.TryGetValue(ParamName, out p))
                return Convert.ChangeType(p.Value, p.Type);
            else
                return null;
        }

        /// <summary>
        /// A boxed double unboxes directly, so for a new part GetParamDoubleValue("Width") returns
        /// NaN, not null. Calling it on an int or string entry makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public double? GetParamDoubleValue(string ParamName) => (double?)GetParamValueTypeChecked(ParamName);

        public int? GetParamIntValue(string ParamName) => (int?)GetParamValueTypeChecked(ParamName);

        /// <summary>
        /// Both an unknown name and a null value come back as an empty string.
        /// </summary>
        public string GetParamStringValue(string ParamName) => (string)GetParamValueTypeChecked(ParamName) ?? "";


        public IEnumerable<String> ParameterNames { get => Parameters.Keys; }

        public bool ParameterExist(string ParameterName)
        {
            return Parameters.ContainsKey(ParameterName);
        }




        /// <summary>
        /// CallerMemberName fills in the calling property's name, so inside Weight's getter the key
        /// is "Weight". A name with no entry throws KeyNotFoundException unwrapped.
        /// </summary>
        object GetParamValue([CallerMemberName] string propertyName = "")
        {
            return fParameters[propertyName].Value;
        }

        void SetParamValue(object value, [CallerMemberName] string propertyName = "")
        {
            // A missing key or a value of the wrong type (EParamDefinition from ParamDef) is
            // rethrown with the part number, property name and value in the message and the
            // original as inner exception.
            try
            {
                fParameters[propertyName].Value = value;
            }
            catch (Exception ex)
            {
                var x = new Exception($"Part: {PartNo} : " +
                                      $"Setting property \"{propertyName}\" to \"{value}\" failure"
                                      , ex);
                throw x;
            }
        }



        /// <summary>
        /// Null stored values fall back to the value after ??. Since ParamDef never stores a null
        /// over an existing value, this only matters for entries whose default is null.
        /// </summary>
        public String PartNo { get => (String)GetParamValue() ?? ""; set => SetParamValue(value); }

        public double E_Dim { get => (double?)GetParamValue() ?? 0.0; set => SetParamValue(value); }

        /// <summary>
        /// An unset Position reads as the shared Point.Origin instance, so callers get that same
        /// object rather than a copy.
        /// </summary>
        public IPoint Position { get => (IPoint)GetParamValue() ?? Point.Origin; set => SetParamValue(value); }

        /// <summary>
        /// Unlike Position, there is no fallback: this returns null until a point is assigned, and
        /// assigning null later leaves the previous point in place.
        /// </summary>
        public IPoint Offset3DFromPipeCenter { get => (IPoint)GetParamValue(); set => SetParamValue(value); }

        /// <summary>
        /// A null entry yields a new default CoorSys on every read, and that object is not stored.
        /// </summary>
        public ICoorSys CoorSys { get => (ICoorSys)GetParamValue() ?? new DRALAVIK.Support.Classes.CoorSys(); set => SetParamValue(value); }

        public String Description { get => (String)GetParamValue() ?? ""; set => SetParamValue(value); }

        public String Dimension { get => (String)GetParamValue() ?? ""; set => SetParamValue(value); }

        public String OrderPartNo { get => (String)GetParamValue() ?? ""; set => SetParamValue(value); }

        public double Weight { get => (double?)GetParamValue() ?? 0.0; set => SetParamValue(value); }

        public String Material { get => (String)GetParamValue() ?? ""; set => SetParamValue(value); }

        public int No { get => (int?)GetParamValue() ?? 0; set { SetParamValue((int?)value); } }

        public int Ori { get => (int?)GetParamValue() ?? 0; set => SetParamValue(value); }

        public int Rot90 { get => (int?)GetParamValue() ?? 0; set => SetParamValue(value); }

        public int Ori_Bottom { get => (int?)GetParamValue() ?? 0; set => SetParamValue(value); }

        public int TopCon { get => (int?)GetParamValue() ?? 0; set => SetParamValue(value); }

        public int BotCon { get => (int?)GetParamValue() ?? 0; set => SetParamValue(value); }

        public double Width { get => (double?)GetParamValue() ?? 0.0; set => SetParamValue(value); }

        public double PipeDiameter { get => (double?)GetParamValue() ?? 0.0; set => SetParamValue(value); }

        public double Preset { get => (double?)GetParamValue() ?? 0.0; set => SetParamValue(value); }

        public double Length { get => (double?)GetParamValue() ?? 0.0; set => SetParamValue(value); }

        public double DB_Width { get => (double?)GetParamValue() ?? 0.0; set => SetParamValue(value); }

        public double ActTrvl { get => (double?)GetParamValue() ?? 0.0; set => SetParamValue(value); }

        /// <summary>
        /// A new part reads false, the table default; the true fallback applies only to a null
        /// entry.
        /// </summary>
        public bool WithLug { get => (bool?)GetParamValue() ?? true; set => SetParamValue(value); }

        public bool NeedsWidth
        {
            get
            {
                // A PartNo shorter than two characters gives an empty prefix, which matches none
                // of the cases below, so the result is false.
                String PartId = ((PartNo != null) && PartNo.Length >= 2) ? PartNo.Substring(0, 2) : "";

                bool needsWidth = PartId switch
                {
                    "34" or "45" or "46" or "48" or "78" or "79" => true,
                    _ => false,
                };



                if (!needsWidth)
                {
                    if (PartId == "49")
                    {
                        // Part numbers starting "49" need a width only when characters three and
                        // four are "00": "4900" gives true and "4912" false. A PartNo shorter than
                        // four characters gives an empty suffix and false.
                        string partId49xx = (PartNo?.Length >= 4) ? PartNo?.Substring(2, 2) : "";
                        if (partId49xx == "00")
                            needsWidth = true;
                    }
                }


                if (!needsWidth)
                {
                    if (PartId == "76")
                    {
                        // For prefix "76" the answer depends on the stored width; NaN > 0 is
                        // false, so a new part with no width set gives false.
                        needsWidth = Width > 0;
                    }
                }

                return needsWidth;

            }
        }




        //---------------------------  Other Functions --------


        /// <summary>
        /// Erzeugt eine Komponente ohne Einfügepunktoriefntierung.
        /// Die Positionierung der Komponente erfolgt per default-Konstruktor 
        /// am Punkt (0;0;0) ohne Winkeltransformation.
        /// </summary>
        public Part()
        {
            // The field initializer has already filled fParameters, so the view is built over the
            // full table before any property is touched.
            fParameters_ro = new ReadOnlyDictionary<string, IParamDef>(fParameters);

            Position = Point.Origin;
            // ParamDef ignores null, so this leaves the entry at its null default.
            Offset3DFromPipeCenter = null;
            CoorSys = new DRALAVIK.Support.Classes.CoorSys();
        }



        public Part Clone()
        {
            // MemberwiseClone copies only references, so at this point the copy still shares the
            // original's dictionary and entries.
            Part p = (Part)this.MemberwiseClone();
            // The copy gets its own parameter storage, so setting a value on it leaves this part as it is.
            p.fParameters = fParameters.ToDictionary(kv => kv.Key, kv => (IParamDef)new ParamDef(kv.Value.Type, kv.Value.Value));
            // The view must be rebuilt, or the copy's Parameters would still show the original's
            // dictionary.
            p.fParameters_ro = new ReadOnlyDictionary<string, IParamDef>(p.fParameters);

            // The ParamDef copies carry over value references, so the point and coordinate-system
            // values are replaced with new objects to keep the copy from sharing them with the
            // original. Other reference values are carried over as they are.
            p.Position = new Point(p.Position);
            p.Offset3DFromPipeCenter = (p.Offset3DFromPipeCenter != null) ? new DRALAVIK.Support.Classes.Point(p.Offset3DFromPipeCenter) : null;
            p.CoorSys = new DRALAVIK.Support.Classes.CoorSys(p.CoorSys);

            return p;
        }


        public override string ToString()
        {
            // string.Format uses the current culture here, while the points inside use invariant
            // formatting via Point.ToString.
            String s = string.Format("Part{{{0}, E ={1}", PartNo, E_Dim);

            if (NeedsWidth)
            {
                // Parts that need a width print both widths, NaN included; other parts print each
                // width only when it is not NaN.
                s += string.Format(", NeedsWidth{{Width = {0},DB_Width ={1}}}", Width, DB_Width);
            }
            else
            {
                s += !double.IsNaN(Width) ? string.Format(", Width={0}", Width) : "";
                s += !double.IsNaN(DB_Width) ? string.Format(", Width_DB={0}", DB_Width) : "";
            }

            // Length appears only when it is a number with magnitude above 0.1: 0.05 and NaN are
            // left out, -2 is printed.
            s += (!(Double.IsNaN(Length) || Math.Abs(Length) - 0.1 <= 0)) ? string.Format(", Length={0}", Length) : "";
            s += string.Format(", Position={0}, Offset3DFromPipeCenter={1}, \"{2}\"}}", Position, Offset3DFromPipeCenter, Description);

            return s;

        }



        // ----------------  Klass ParamDef  ----------
        internal class ParamDef : IParamDef
        {

            /// <summary>
            /// Starts null and stays null when the default passed in is null.
            /// </summary>
            object _Value = null;
            public Type Type { get; set; } = null;

            private ParamDef() { }
            internal ParamDef(Type Type, object Value)
            {
                this.Type = Type;
                // Going through SetValue applies the type check to the defaults in the table as
                // well.
                SetValue(Value);
            }

            private void SetValue(object value)
            {
                // A null value is ignored, leaving the previous value in place, so an entry cannot
                // be cleared once set.
                if (value != null)
                {
                    // IsAssignableFrom accepts the declared type and its subtypes or
                    // implementations but makes no numeric conversion: part["Weight"] = 5 passes a
                    // boxed int to a double entry and throws. A null Type rejects every non-null
                    // value.
                    if (!(Type?.IsAssignableFrom(value.GetType()) ?? false))
                        throw new EParamDefinition(string.Format("Parameter definition error: Value ({0}) does not match (Type = {1})", value, Type));

                    _Value = value;
                }
            }

            public object Value
            {
                get => _Value;
                set => SetValue(value);
            }

        }

    }


}
