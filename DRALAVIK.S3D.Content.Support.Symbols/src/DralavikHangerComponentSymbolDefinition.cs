/*
 * An abstract base for hanger component symbols that builds a support part's inputs, ports and 3D
 * geometry from a Dravarix catalogue type, chosen by a caption that each subclass supplies. The
 * type's filtered parameters and four plugin attributes are numbered into a cached map that starts
 * after the two fixed inputs. AdditionalInputs declares one double input per map entry, and
 * CreateDravarixParameters reads the values back by the same indices. ConstructOutputs runs
 * CheckInputs, AddPorts and GenerateGeometries in that order, and GenerateGeometries paints the
 * constructed part through a builder whose NewSolid3d event stores each solid as a numbered
 * output. Failures become a to-do list warning, BOMDescription composes a bill-of-materials text,
 * and CreatePartFromPartNo creates the matching subclass by class name.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;
using Ingr.SP3D.Support.Middle;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.Common.Middle.Services;
using Ingr.SP3D.ReferenceData.Middle;
using System.Collections;
using System.Collections.ObjectModel;
using Dravarix.Habitus.Model.Math;
using Dravarix.Habitus.Model.Primitives;
using Dravarix.Habitus.Model.Catalogs;
using Dravarix.Dralavik.Constructor;
using Dravarix.Dralavik.Constructor.SingleParts;
using DRALAVIK.S3D.Content.Support.Symbols.Geometry;
using Dravarix.Habitus.Geometry;
using System.Windows.Media.Media3D;
using System.Runtime.CompilerServices;
using Vector = Ingr.SP3D.Common.Middle.Vector;


namespace DRALAVIK.S3D.Content.Support.Symbols
{
    [CacheOption(CacheOptionType.NonCached)]
    [SymbolVersion("1.0.0.0")]
    [VariableOutputs]
    public abstract class DralavikHangerComponentSymbolDefinition : HangerComponentSymbolDefinition, ICustomHgrBOMDescription
    {
        #region class DravarixParameter
        /// <summary>
        /// Immutable parameter handed to the Constructor. The bounds are kept as nullable values,
        /// and Min and Max report 0 when no bound was given, because the default of double is 0.
        /// </summary>
        internal class DravarixParameter : IParameter
        {
            // "values in mm (value related to MilliMeterIn function)
            public DravarixParameter(double value, double? min, double? max, ParameterType Type, string Caption)
            {
                this.min = min;
                this.max = max;
                this.Caption = Caption;
                this.Type = Type;
                this.Value = value;
            }

            private readonly double? min;
            private readonly double? max;

            public string Caption { get; }

            public ParameterType Type { get; }

            public double Value { get; }

            public double Min { get => this.min ?? default; }

            public double Max { get => this.max ?? default; }
            /// <summary>
            /// Keeps Type and Caption but takes the new value and bounds as passed. Bounds that are
            /// left out become null, so Min and Max read 0 on the clone rather than this instance's
            /// bounds.
            /// </summary>
            public IParameter CloneWith(double value, double? min = null, double? max = null)
            {
                return new DravarixParameter(
                    value: value,
                    min: min,
                    max: max,
                    Type: Type,
                    Caption: Caption
                );
            }
        }
        #endregion


        #region Definitions
        /// <summary>
        /// Captions to drop from a type's parameters before they become inputs or BOM attributes.
        /// Entries must already be upper case with underscores for spaces, because the captions are
        /// normalised before this list is checked.
        /// </summary>
        private readonly List<string> IgnoreList = new List<string>() { "INVERTE", "BLOCK_POS", "BLOCK_NEG" };
        /// <summary>
        /// A fresh identifier for each instance, written into every log line so entries from one
        /// symbol instance can be told apart.
        /// </summary>
        private readonly Guid MyGuid;
        /// <summary>
        /// Cache filled by DravarixCatalogPartType. If no type matches the caption, the cache stays
        /// null and the next access searches again.
        /// </summary>
        private IDralavikType _LiType;
        /// <summary>
        /// Incremented before each use, so the first solid is stored as Geometry003 (2 becomes 3,
        /// formatted with three digits). Nothing in this class resets it, so on the same instance
        /// the numbering keeps rising.
        /// </summary>
        protected int mOutputCounter = 2;

        private const string csPort1Name = "Port1";
        /// <summary>
        /// Joined with the concrete class name to give per-class interface names: a subclass named
        /// X reads catalogue values from IJUAHgrLSV3_X and occurrence values from IJOAHgrLSV3_X.
        /// </summary>
        private const string IJUA = "IJUAHgrLSV3_";
        private const string IJOA = "IJOAHgrLSV3_";

        #region input definitions

        /// <summary>
        /// The two fixed inputs take indices 1 and 2. FixedInputsCount must stay equal to their
        /// number, or the additional input indices would collide with them.
        /// </summary>
        [InputCatalogPart(1)]
        public InputCatalogPart m_PartInput;
        [InputString(2, "SIZE", "SIZE", "No Value")]
        public InputString m_oSIZE;

        [Aspect("Symbolic", "Simple Physical Aspect", AspectID.SimplePhysical)]
        [SymbolOutput(csPort1Name, csPort1Name)]
        public AspectDefinition m_Symbolic;

        /// <summary>
        /// Appended after the type's own parameters in InputValueInfos, so these entries always get
        /// the highest indices, in the order listed here.
        /// </summary>
        static readonly List<Tuple<string, ParameterType>> PluginAttributeNames =
            new List<Tuple<string, ParameterType>>()
            {
                new Tuple<string, ParameterType>("PLUGIN", ParameterType.String),
                new Tuple<string, ParameterType>("ORI", ParameterType.Orientation),
                new Tuple<string, ParameterType>("ORI_BOTTOM", ParameterType.OrientationBottom),
                new Tuple<string, ParameterType>("ROT90", ParameterType.Boolean),
            };

        // DravarixDralavikTypeCaption as method fo having all param infos set 
        public abstract string DravarixDralavikTypeCaption { get; }
        /// <summary>
        /// Built on the first read of InputValueInfos and reused afterwards. The constructor sets
        /// it to null, so a new instance rebuilds it from the catalogue.
        /// </summary>
        private Dictionary<string, Tuple<int, ParameterType>> _InputValueInfos;
        /// <summary>
        /// Default for every part number and orientation is Top. Subclasses override it to choose
        /// Bottom per part.
        /// </summary>
        public virtual OriginPositions OriginPosition(string PartNo, int Ori)
        {
            return OriginPositions.Top;
        }
        /// <summary>
        /// Captions are compared upper case with spaces as underscores, so "InvertE" matches "INVERTE".
        /// </summary>
        protected IEnumerable<IParameter> DravarixPartType_FilteredParameters => from p in DravarixCatalogPartType.Parameters where !IgnoreList.Contains(p.Caption.Replace(" ", "_").ToUpper()) select p;

        /// <summary>
        /// Throws inside the query when no type carries the subclass caption, because
        /// DravarixPartType_FilteredParameters then reads Parameters from null.
        /// </summary>
        protected IDralavikType DravarixCatalogPartType => _LiType ?? (_LiType = (from t in DravarixCatalogAllPartTypes where t.Caption == DravarixDralavikTypeCaption select t).FirstOrDefault());
        /// <summary>
        /// Looks only at the declared additional inputs, not at occurrence values. It throws when
        /// no input has the name and returns 0 when the input is not an InputDouble.
        /// </summary>
        protected double ValueOfInput(string InputName)
        {
            Input input = AdditionalInputs.FirstOrDefault((x) => x.Name == InputName);
            if (input != null)
            {
                return (input as InputDouble)?.Value ?? default;
            }
            else
            {
                throw new Exception("Input with name " + InputName + " not found");
            }
        }
        //calculation here in second part! AdditionalInputs is overridden!!!
        static int FixedInputsCount => 2;

        /// <summary>
        /// Evaluates to 3, so the first filtered parameter of the type becomes input 3.
        /// </summary>
        public static int FirstAdditionalAttributeIndex => FixedInputsCount + 1;

        private static string CurrentMethodName([CallerMemberName] string methodName = "")
        {
            return methodName;
        }
        #endregion

        /// <summary>
        /// Declares one double input per map entry, using the normalised caption as its name and
        /// description. The parameter's Min is passed as the fourth argument, and entries without a
        /// matching parameter, such as the plugin attributes normally, pass 0.
        /// </summary>
        public override IEnumerable<Input> AdditionalInputs
        {
            get
            {
                var result = new List<Input>();

                var filteredParameters = DravarixPartType_FilteredParameters;

                // Walks the same map that CreateDravarixParameters reads, so each input index here
                // matches the index used to fetch its value.
                foreach (KeyValuePair<string, Tuple<int, ParameterType>> InputValueInfo in InputValueInfos)
                {
                    var par = (from p in filteredParameters where p.Caption.Replace(" ", "_").ToUpper() == InputValueInfo.Key select p).FirstOrDefault();

                    var min = par != null ? par.Min : 0;
                    result.Add(new InputDouble(InputValueInfo.Value.Item1, InputValueInfo.Key, InputValueInfo.Key, min, true));
                }

                return result;
            }
        }
        #endregion

        /// <summary>
        /// Keeps only the first message. Later calls are ignored while one is set, so the earliest
        /// failure in a run is the one that is reported.
        /// </summary>
        internal void CreateToDoListMessageWhenPossible(ToDoMessageTypes MsgType, string ErrorMessage)
        {
            if (base.ToDoListMessage == null)
            {
                base.ToDoListMessage = new ToDoListMessage(MsgType, ErrorMessage);
            }
        }
        public DralavikHangerComponentSymbolDefinition()
        {
            MyGuid = Guid.NewGuid();
            Common.mylog("MyGuid = " + this.MyGuid + " - (" + this.GetType().Name + ") - " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, 0);
            _InputValueInfos = null;
        }

        private IEnumerable<IDralavikType> DravarixCatalogAllPartTypes => Constructor.AllTypes;

        /// <summary>
        /// Flattens the parts of every type, so DravarixCatalogPart searches across all types and
        /// not only the type selected by caption.
        /// </summary>
        private IEnumerable<IDralavikPart> DravarixCatalogAllParts => DravarixCatalogAllPartTypes.SelectMany((IDralavikType DravarixCatalogPartType) => DravarixCatalogPartType.Parts);

        public Information.CatalogPartData CatalogPartData { get; private set; }

        /// <summary>
        /// Returns an empty text when the SIZE input or its value is null.
        /// </summary>
        public string Size => m_oSIZE?.Value ?? ""; // where 822-211-x, x is set in in captioning of part

        protected Part S3dCatalogPart => (Part)m_PartInput.Value;

        /// <summary>
        /// Ordinal, case-sensitive match of the part caption against Size, taking the first hit
        /// over all types. Returns null when no part matches.
        /// </summary>
        protected IDralavikPart DravarixCatalogPart => DravarixCatalogAllParts.FirstOrDefault((IDralavikPart p) => p.Caption.Equals(Size));

        /// <summary>
        /// Throws when DravarixCatalogPart is null, so check the part before using this.
        /// </summary>
        protected IEnumerable<IParameter> DravarixCatalogPart_FilteredParameters => from p in DravarixCatalogPart.Parameters where !IgnoreList.Contains(p.Caption.Replace(" ", "_").ToUpper()) select p;

        /// <summary>
        /// Hook that runs first in ConstructOutputs. An exception thrown here skips ports and
        /// geometry and is reported as a to-do warning.
        /// </summary>
        public virtual void CheckInputs()
        {
        }
        public string CatalogPartLiIntfName => IJUA + GetType().Name;
        public string OccurenceLiIntfName => IJOA + GetType().Name;

        /// <summary>
        /// Fixed plugin interface that BOMDescription reads LiPartDescription from, shared by all
        /// subclasses.
        /// </summary>
        public string OccurenceLiPluginIntfName => "IJOAHgrLSV3_Plugin";

        /// <summary>
        /// Maps each normalised caption to its input index and parameter type, with indices counted
        /// up from 3. For example, filtered parameters A and B give A=3, B=4, PLUGIN=5, ORI=6,
        /// ORI_BOTTOM=7, ROT90=8. Two captions that normalise to the same key make Dictionary.Add
        /// throw. Each read returns a new read-only view over the same cached dictionary.
        /// </summary>
        protected ReadOnlyDictionary<string, Tuple<int, ParameterType>> InputValueInfos
        {
            get
            {
                if (_InputValueInfos != null) return new ReadOnlyDictionary<string, Tuple<int, ParameterType>>(_InputValueInfos);
                _InputValueInfos = new Dictionary<string, Tuple<int, ParameterType>>();
                var Index = FirstAdditionalAttributeIndex;
                DravarixPartType_FilteredParameters.ToList().ForEach(param => _InputValueInfos.Add(param.Caption.Replace(" ", "_").ToUpper(), new Tuple<int, ParameterType>(Index++, param.Type)));
                PluginAttributeNames.ToList().ForEach(PluginAttributeName => _InputValueInfos.Add(PluginAttributeName.Item1, new Tuple<int, ParameterType>(Index++, PluginAttributeName.Item2)));
                return new ReadOnlyDictionary<string, Tuple<int, ParameterType>>(_InputValueInfos);
            }
        }

        /// <summary>
        /// Reads every map entry by its index through GetDoubleInputValue and scales units as the
        /// inner comment describes. It wraps each value without bounds, so Min and Max are 0 for
        /// the Constructor.
        /// </summary>
        internal virtual IEnumerable<IParameter> CreateDravarixParameters(BusinessObject PartOccurrence)
        {
            // get parameter values from occurrence
            // create list of dravarix parameters
            var pars = new List<IParameter>();

            foreach (KeyValuePair<string, Tuple<int, ParameterType>> InputValueInfo in InputValueInfos)
            {
                double v = GetDoubleInputValue(InputValueInfo.Value.Item1);
                if (InputValueInfo.Value.Item2 == ParameterType.Length ||
                    InputValueInfo.Value.Item2 == ParameterType.LengthDouble ||
                    InputValueInfo.Value.Item2 == ParameterType.Area ||
                    InputValueInfo.Value.Item2 == ParameterType.Volume
                   )
                {
                    // Lengths, areas and volumes go from metres to the millimetre values that
                    // DravarixParameter expects: a 0.25 length becomes 250, areas take 1000 squared
                    // and volumes 1000 cubed.
                    v = v * (InputValueInfo.Value.Item2 == ParameterType.Area ? 1e6 : InputValueInfo.Value.Item2 == ParameterType.Volume ? 1e9 : 1000);
                }

                pars.Add(new DravarixParameter(v, null, null, InputValueInfo.Value.Item2, InputValueInfo.Key));
            }

            // When no input is named E, E is read from the catalogue part's per-class interface
            // and converted from metres to millimetres, with a null value becoming 0. If the
            // property is missing or not a double, E is silently left out.
            var E = pars.FirstOrDefault((p) => p.Caption == "E");
            if (E == null)
            {
                try
                {
                    var dE = ((PropertyValueDouble)S3dCatalogPart.GetPropertyValue(CatalogPartLiIntfName, "E")).PropValue.GetValueOrDefault() * 1000;
                    pars.Add(new DravarixParameter(dE, null, null, ParameterType.Length, "E"));
                }
                catch (Exception) { }
            }
            return pars;
        }

        #region Geometry Builder
        /// <summary>
        /// Default anchor at the origin with X along x and Y along y, the same for every
        /// construction part. Subclasses override it to place the geometry differently.
        /// </summary>
        public virtual Dravarix.Habitus.Geometry.Anchor LocalAnchor(ConstructionPart ConstructionPart)
        {
            return new Anchor(new Point3D(0d, 0d, 0d), Orientation.FromXAndAdjustedY(new Vector3D(1d, 0d, 0d), new Vector3D(0d, 1d, 0d)));
        }
        public void GenerateGeometries(BusinessObject PartOccurrence)
        {
            Common.mylog("MyGuid = " + this.MyGuid + " - (" + this.GetType().Name + ") - " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, 0);
            try
            {
                // DravarixCatalogPart is looked up again on each access, which means the whole
                // catalogue is scanned several times in this block.
                if (DravarixCatalogPart != null)
                {
                    var Parameters = CreateDravarixParameters(PartOccurrence);
                    ConstructionPart constructionPart = Constructor.GetConstructionFor(DravarixCatalogPart, Parameters);
                    Smart3DGeometryBuilder smart3DGeometryBuilder = new Smart3DGeometryBuilder(LocalAnchor(constructionPart));
                    // The handler must be attached before Paint, since solids are raised during
                    // painting and would otherwise never become outputs.
                    smart3DGeometryBuilder.NewSolid3d += InsertNewSolid3d;
                    Smart3DGeometryPainter painter = new Smart3DGeometryPainter(smart3DGeometryBuilder, true)
                    {
                        CurrentConstructionName = DravarixCatalogPart.Caption
                    };
                    constructionPart.Paint(painter);
                }
                else
                {
                    CreateToDoListMessageWhenPossible(ToDoMessageTypes.ToDoMessageWarning, "Part " + Size + " not found in catalog");
                }
            }
            catch (Exception ex)
            {
                // The message carries the whole exception text, stack trace included, because ex
                // is formatted with ToString.
                CreateToDoListMessageWhenPossible(ToDoMessageTypes.ToDoMessageWarning, $"Part {Size}: {ex}");
            }
        }
        #endregion

        #region Ports
        /// <summary>
        /// Default port n sits at z = n - 1, so port 1 is at 0 and port 2 at 1. The default
        /// directions are the global X and Z axes.
        /// </summary>
        protected virtual Position GetPortOrigin(int PortIdx)
        {
            return new Position(0d, 0d, PortIdx - 1);
        }

        protected virtual Vector GetPortxDir(int PortIdx)
        {
            return new Vector(1d, 0d, 0d);
        }

        protected virtual Vector GetPortzDir(int PortIdx)
        {
            return new Vector(0d, 0d, 1d);
        }

        /// <summary>
        /// Private forwarders to the virtual getters, so AddPorts always reaches a subclass
        /// override.
        /// </summary>
        private Position PortOrigin(int PortIdx)
        {
            return GetPortOrigin(PortIdx);
        }

        private Vector PortxDir(int PortIdx)
        {
            return GetPortxDir(PortIdx);
        }

        private Vector PortzDir(int PortIdx)
        {
            return GetPortzDir(PortIdx);
        }

        /// <summary>
        /// Creates one port per HgrSymbolPort related to the catalogue part, in relationship order,
        /// named by the port object's Name property. Ports are stored as Port1, Port2 and so on by
        /// index. A port is still built when the aspect has no outputs; it is just not stored.
        /// </summary>
        private void AddPorts()
        {
            var portBOs = S3dCatalogPart.GetRelationship("PartHasHgrSymbolPorts", "HgrSymbolPort").TargetObjects;
            var portIndex = 1;
            var outputs = m_Symbolic?.Outputs;
            foreach (BusinessObject PortBO in portBOs)
            {
                var Name = ((PropertyValueString)PortBO.GetPropertyValue("IJHgrSymbolPort", "Name")).PropValue;

                var port = new Port(base.OccurrenceConnection, S3dCatalogPart, Name, PortOrigin(portIndex), PortxDir(portIndex), PortzDir(portIndex));
                var portOutputName = $"Port{portIndex}";
                if (outputs != null)
                {
                    outputs[portOutputName] = port;
                }
                portIndex++;
            }
        }

        /// <summary>
        /// Ports are added before geometry, and an exception in any step stops the steps after it.
        /// GenerateGeometries catches its own exceptions, so only failures from CheckInputs or
        /// AddPorts reach this catch.
        /// </summary>
        protected override void ConstructOutputs()
        {
            Common.mylog("MyGuid = " + this.MyGuid + " - (" + this.GetType().Name + ") - " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, 0);
            BusinessObject PartOccurrence = this.Occurrence as BusinessObject;

            try
            {
                CheckInputs();
                AddPorts();
                GenerateGeometries(PartOccurrence);
            }
            catch (Exception ex)
            {
                string CurrentMethodname = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                string ExceptionMethod = ex.TargetSite.DeclaringType.Name + "." + ex.TargetSite.Name;
                string ExceptionMessage;
                // Reading the part number can itself fail, for example when the part input cannot
                // be cast, so the fallback message leaves the part out.
                try
                {
                    ExceptionMessage = "Error in '" + CurrentMethodname + "'\n" + "Part: " + S3dCatalogPart.PartNumber + "\n" + "Call to " + ExceptionMethod + "\n" + ex.Message;
                }
                catch
                {
                    ExceptionMessage = "Error in " + CurrentMethodname + "\n" + "Call to " + ExceptionMethod + "\n" + ex.Message;
                }
                CreateToDoListMessageWhenPossible(ToDoMessageTypes.ToDoMessageWarning, Localizer.GetString(1, ExceptionMessage));
            }
        }

        /// <summary>
        /// Null solids and solids without an element are skipped without using a number. The
        /// counter is raised before the outputs check, so a number is still used up when the aspect
        /// has no outputs.
        /// </summary>
        void InsertNewSolid3d(Solid solid)
        {
            // get the 3d solid(s) from Builder
            if (solid == null) return;
            var geom3d = solid.Element;
            if (geom3d != null) // if calculated correctly..
            {
                mOutputCounter++;
                var outName = string.Format("Geometry{0:D3}", mOutputCounter);
                var outputs = m_Symbolic?.Outputs;
                if (outputs == null) return;
                outputs[outName] = geom3d;
            }
        }
        #endregion
        #region BOMDescription
        /// <summary>
        /// Handles double, codelist, integer and string properties, and null doubles or integers
        /// become 0. Any other property type returns "0" because v starts as 0. Any failure is
        /// rethrown as a CmnException that wraps the original.
        /// </summary>
        public string GetPropertyValueAsString(BusinessObject part, string interfaceName, string propertyName)
        {
            try
            {
                var opv = part.GetPropertyValue(interfaceName, propertyName);
                SP3DPropType ptype = opv.PropertyInfo.PropertyType;
                object v = 0;
                switch (ptype)
                {
                    case SP3DPropType.PTDouble:
                        v = ((PropertyValueDouble)opv).PropValue ?? default;
                        break;
                    case SP3DPropType.PTCodelist:
                        v = ((PropertyValueCodelist)opv).PropValue;
                        break;
                    case SP3DPropType.PTInteger:
                        v = ((PropertyValueInt)opv).PropValue ?? default;
                        break;
                    case SP3DPropType.PTString:
                        v = ((PropertyValueString)opv).PropValue;
                        break;
                }

                return v.ToString();
            }
            catch (Exception ex)
            {
                throw new CmnException("Error in GetPropertyValueAsString Dralavik_V3_Common class. Error:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Takes the description from LiPartDescription on the plugin interface, then from the part
        /// the occurrence is madeFrom, then falls back to &lt;undefined&gt;. Each filtered
        /// parameter is appended in millimetres, so 0.25 gives "Desc (A = 250)". An unreadable
        /// value shows &lt;can not get value&gt;, and a null value leaves nothing after the equals
        /// sign.
        /// </summary>
        public virtual string BOMDescription(BusinessObject oSupportComponentOccurence)
        {
            Common.mylog("MyGuid = " + this.MyGuid + " - (" + this.GetType().Name + ") - " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, 0);
            try
            {
                string PartDescription = "";
                try
                {
                    PartDescription = ((PropertyValueString)oSupportComponentOccurence.GetPropertyValue(OccurenceLiPluginIntfName, "LiPartDescription")).PropValue;
                }
                catch
                {
                }
                if (string.IsNullOrEmpty(PartDescription))
                {
                    try
                    {
                        PartDescription = ((Part)oSupportComponentOccurence.GetRelationship("madeFrom", "part").TargetObjects[0]).PartDescription;
                    }
                    catch { }
                }
                if (string.IsNullOrEmpty(PartDescription))
                {
                    PartDescription = "<undefined>";
                }

                var IntfName = OccurenceLiIntfName;
                var Attribs = "";
                foreach (IParameter param in DravarixPartType_FilteredParameters)
                {
                    var n = param.Caption.ToUpper().Replace(" ", "_");
                    try
                    {
                        string v = ((PropertyValueDouble)oSupportComponentOccurence.GetPropertyValue(IntfName, n)).PropValue * 1000 + "";
                        if (Attribs != "")
                            Attribs = Attribs + ", ";
                        Attribs = Attribs + n + " = " + v;
                    }
                    catch (Exception)
                    {
                        if (Attribs != "")
                            Attribs = Attribs + ", ";
                        Attribs = Attribs + n + " = <can not get value>";
                    }
                }
                if (!string.IsNullOrEmpty(Attribs))
                    PartDescription = PartDescription + " (" + Attribs + ")";
                return PartDescription;
            }
            catch (Exception ex)
            {
                throw new Exception($"Error in BOMDescription: {ex}");
            }
        }
        #endregion

        #region Information
        /// <summary>
        /// Looks up the class name for the part number, then creates that class from this namespace
        /// and assembly through its parameterless constructor. Without a class name "xxx" is used;
        /// an unknown name makes Type.GetType return null, and Activator.CreateInstance then
        /// throws.
        /// </summary>
        public static DralavikHangerComponentSymbolDefinition CreatePartFromPartNo(string PartNo)
        {
            Information.CatalogPartData CatalogPartData = Information.CatalogPartDataFor(PartNo);
            var ns = typeof(DralavikHangerComponentSymbolDefinition).Namespace;
            var cn = CatalogPartData.DravarixTypesInfo?.ClassName ?? "xxx";
            var asn = typeof(DralavikHangerComponentSymbolDefinition).Assembly.FullName;

            DralavikHangerComponentSymbolDefinition CatalogPart = (DralavikHangerComponentSymbolDefinition)Activator.CreateInstance(Type.GetType(ns + "." + cn + ", " + asn));
            CatalogPart.CatalogPartData = CatalogPartData;
            return CatalogPart;
        }

        #endregion
        /// <summary>
        /// DB is an alias with the same value as Bottom, so the two compare equal.
        /// </summary>
        public enum OriginPositions
        {
            Top,
            Bottom,
            DB = Bottom
        }
    }
}
