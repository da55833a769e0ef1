using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;
using DRALAVIK.Support.OLE;
using Vector = DRALAVIK.Support.Classes.Vector;
using Pipe = DRALAVIK.Support.Classes.Pipe;

namespace DRALAVIK.LICAD.COM.Interop.Classes
{
    /// <summary>
    /// Wraps the CAD server's "SupportInputData" automation object; every property below reads or
    /// writes that object by name, so values live on the server, not in this class.
    /// </summary>
    internal class OleSupportInputData : COMwrapper, Interfaces.IOleSupportInputData
    {
        #region constructors
        /// <summary>
        /// Creating the wrapper probes which optional licensed properties the server object
        /// exposes, so the availability flags are set before any caller can use them.
        /// </summary>
        internal OleSupportInputData(string OleServer) : base(OleServer, "SupportInputData") { CheckOptionalProperties(); }

        /// <summary>
        /// Builds a fully populated input object; a null input still yields an object with empty
        /// strings, zero numbers and default orientation.
        /// </summary>
        internal OleSupportInputData(string OleServer, DRALAVIK.Support.OLE.InputParameters input) : this(OleServer)
        {
            OleConnectionPointCollection oBuildingConnectionPoints;
            Interfaces.IOlePipe oPipe;
            Interfaces.IOlePoint oSupportxDirection;
            int iConfigurationNumber;

            // Conversion runs first so the configuration number, points, pipe and x-direction are
            // all derived before any property is written to the server.
            ConvertInputToOleInterfaces(input, OleServer, out oBuildingConnectionPoints,
                                                          out oPipe, out oSupportxDirection, out iConfigurationNumber);

            HangerMarkNo = input?.HangerMarkNo ?? "";
            LicadDrwNo = input?.LicadDrwNo ?? "";
            CustomerDrwNo = input?.CustomerDrwNo ?? "";
            ConfigurationNumber = iConfigurationNumber;

            // Assigning through the setters drops the cached wrappers, so later getters re-read
            // the server's own copies.
            BuildingConnectionPoints = oBuildingConnectionPoints;
            Pipe = oPipe;
            Trapeze2ZOffset = input?.Trapeze2Zoffset ?? 0.0;
            Width = input?.Width ?? 0.0;

            SupportxDirection = oSupportxDirection;
        }
        #endregion

        internal OleSupportInputData(object COMobject) : base(COMobject) { CheckOptionalProperties(); }

        public static bool Is64BitProcess => Environment.Is64BitProcess;

        /// <summary>
        /// Always throws; it wraps the COM failure with a hint about process bitness and keeps the
        /// original exception as the inner one.
        /// </summary>
        internal static void COMExceptionErrorHandler(System.Runtime.InteropServices.COMException e)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("LICAD is installed, but object can't be created");
            if (Is64BitProcess)
            {
                sb.AppendLine("Possible reason: Application is 64 bit, but LICAD Inproccess server is only 32 Bit!");
                sb.AppendLine("Possible workaround: Search in the internet for \"Using a 32bit COM object in a 64bit environment\" and follow the instructions");
            }
            var newException = new System.Exception(sb.ToString(), e);
            throw newException;
        }

        /// <summary>
        /// Translates config. no. from Alpha to LICAD
        /// </summary>
        /// <param name="ConfigNo">Config. no.</param>
        /// <param name="PipeKind">Pipe Kind</param>
        /// <returns>Operational config. no.</returns>
        private static int TranslateConfigNo(int ConfigNo, string PipeKind)
        {
            // Vertical pipes map only configs 5 and 4; every other number, including unknown ones,
            // becomes 0.
            if (PipeKind == "V") // only H out, all other kinds of alpha config. are taken as horizontal installation, hopefully a warning will be shown in LICAD
            {
                if (ConfigNo == 5) return 35;
                else if (ConfigNo == 4) return 32;
                else return 0;
            }
            else
            {
                // Example: a horizontal config 3 is sent as 29, config 1 as 13; anything outside
                // 1..5 becomes 0.
                if (ConfigNo == 5) return 17;
                else if (ConfigNo == 4) return 2;
                else if (ConfigNo == 3) return 29;
                else if (ConfigNo == 2) return 30;
                else if (ConfigNo == 1) return 13;
                else return 0;
            }
        }

        /// <summary>
        /// Converts input data in a format for use in DRALAVIK.LICAD.COM.Interop (so the output is passed as out parameters)
        /// </summary>
        internal static void ConvertInputToOleInterfaces(InputParameters input, string LicadOleServerName,
                                                         out OleConnectionPointCollection oBuildingConnectionPoints,
                                                         out Interfaces.IOlePipe oPipe,
                                                         out Interfaces.IOlePoint oSupportxDirection,
                                                         out int iConfigurationNumber)
        {
            // Inits
            oBuildingConnectionPoints = null; oPipe = null; oSupportxDirection = null; iConfigurationNumber = 0;

            // If the server object cannot be created the handler throws, so the method never
            // continues with a null collection from this step.
            try { oBuildingConnectionPoints = new OleConnectionPointCollection(LicadOleServerName); }
            catch (System.Runtime.InteropServices.COMException e) { COMExceptionErrorHandler(e); }

            // Temp vars
            IVector v, temp2, temp3;
            double l;

            // Alpha configs assume connection1 is the upper, connection 2 is the lower connection point, but upwards pointing L-bows
            // were not drawn correct: the connection points always pointed upward, connection1 was always the connection point on the
            // vertical side and connection2 was always the horizontal connection. It does not matter in which order ConNo = 5 L-shapes
            // are entered in Alpha
            if (input?.PipeKind.Equals("3D") ?? false)
            {
                // "3D" input already carries a server configuration number, so it is passed
                // through without translation, and points keep their given order.
                iConfigurationNumber = input.ConfigNo;
                // A second point is added only when a first exists, so the collection never holds
                // connection 2 alone.
                if (input.Connection1 != null)
                {
                    oBuildingConnectionPoints?.AddPoint(input.Connection1);
                    if (input.Connection2 != null) oBuildingConnectionPoints?.AddPoint(input.Connection2);
                }
            }
            else // Alpha
            {
                // A missing input defaults to config 1 as a horizontal pipe, which translates to
                // 13.
                iConfigurationNumber = TranslateConfigNo(input?.ConfigNo ?? 1, input?.PipeKind ?? "H");;
                // In LICAD DLL, Elbow systems pointing upwards use connection point 2,1, not 1,2 as in  VCE DLL, so we need to switch them
                // We also have to adjust the pipe after switching the connection points because LICAD DLL 2432 requires that the xDir
                // of pipe and conn. point 2 point (anti-) parallel when using an elbow system
                if (input?.ConfigNo == 4) // Elbow system for sure has two connections...
                {
                    // Only when both points exist are they reordered; with one missing, an elbow
                    // config adds no points at all.
                    if (input.Connection1 != null && input.Connection2 != null)
                    {
                        // input in SST file that involve elbow systems were effected since in 2430 the behaviour of the BCP input changed in LICAD DLL. Now, when using elbow system LICAD DLL takes 2. entry as upper and 1. entry as lower connection.
                        if (input.Connection1.Z < input.Connection2.Z)
                        {
                            // The higher point goes first and the vector runs from it to the lower
                            // one; equal heights keep the given order.
                            v = new Vector(input.Connection2, input.Connection1);
                            oBuildingConnectionPoints?.AddPoint(input.Connection2);
                            oBuildingConnectionPoints?.AddPoint(input.Connection1);
                        }
                        else
                        {
                            v = new Vector(input.Connection1, input.Connection2);
                            oBuildingConnectionPoints?.AddPoint(input.Connection1);
                            oBuildingConnectionPoints?.AddPoint(input.Connection2);
                        }

                        // Cross with 0/0/1, only orientation matters for later calculations
                        temp2 = Vector.ZAxis.Cross(v);
                        // Normalize the vector
                        l = temp2.Length;
                        // If the connection vector is vertical the cross product has zero length
                        // and this division yields NaN components.
                        temp2 = new Vector(temp2.X / l, temp2.Y / l, temp2.Z / l);

                        // Replaces the pipe's orientation so its x-direction is perpendicular to
                        // the connection vector in the horizontal plane, keeping diameter and
                        // position.
                        input.Pipe = new Pipe(input.Pipe.Diameter,
                                              input.Pipe,
                                              temp2);
                        // Unlike assembly list v16, we want the support to be created rotated for horizontal elbow systems already, at least
                        // if three lugs are used, because else the alignment of the three lugs does not match the used xDir in the support launcher
                    }
                }
                else
                {
                    // Non-elbow Alpha configs send at most the first connection point; a second
                    // one is ignored here.
                    if (input?.Connection1 != null)
                        oBuildingConnectionPoints?.AddPoint(input.Connection1);
                }
            }

            // Position is copied coordinate by coordinate; a null input puts the pipe at the
            // origin.
            oPipe = new OlePipe(LicadOleServerName)
            {
                X = input?.Pipe.X ?? 0.0,
                Y = input?.Pipe.Y ?? 0.0,
                Z = input?.Pipe.Z ?? 0.0
            };

            temp2 = input?.Pipe.Orientation.xDir;
            temp3 = input?.Pipe.Orientation.yDir;
            IVector temp4 = input?.Pipe.Orientation.zDir;

            // Vertical pipes ignore the given orientation: x points up, y stays along Y, z along
            // negative X, a right-handed set.
            if (input?.PipeKind.Equals("V") ?? false)
            {
                oPipe.Orientation.xDir.X = 0;
                oPipe.Orientation.xDir.Y = 0;
                oPipe.Orientation.xDir.Z = 1;
                oPipe.Orientation.yDir.X = 0;
                oPipe.Orientation.yDir.Y = 1;
                oPipe.Orientation.yDir.Z = 0;
                oPipe.Orientation.zDir.X = -1;
                oPipe.Orientation.zDir.Y = 0;
                oPipe.Orientation.zDir.Z = 0;
            }
            else
            {
                // Missing axes fall back to the identity frame component by component.
                oPipe.Orientation.xDir.X = temp2?.X ?? 1;
                oPipe.Orientation.xDir.Y = temp2?.Y ?? 0;
                oPipe.Orientation.xDir.Z = temp2?.Z ?? 0;
                oPipe.Orientation.yDir.X = temp3?.X ?? 0;
                oPipe.Orientation.yDir.Y = temp3?.Y ?? 1;
                oPipe.Orientation.yDir.Z = temp3?.Z ?? 0;
                oPipe.Orientation.zDir.X = temp4?.X ?? 0;
                oPipe.Orientation.zDir.Y = temp4?.Y ?? 0;
                oPipe.Orientation.zDir.Z = temp4?.Z ?? 1;
            }

            oPipe.Load = input?.Pipe.Load ?? 0.0;
            // A null input treats the load as a hot load.
            oPipe.IsHotLoad = input?.Pipe.IsHotLoad ?? true;
            oPipe.Diameter = input?.Pipe.Diameter ?? 0.0;
            oPipe.Insulation = input?.Pipe.Insulation ?? 0.0;
            oPipe.Temperature = input?.Pipe.Temperature ?? 0.0;

            oPipe.Movement.X = input?.Pipe.Movement.X ?? 0.0;
            oPipe.Movement.Y = input?.Pipe.Movement.Y ?? 0.0;
            oPipe.Movement.Z = input?.Pipe.Movement.Z ?? 0.0;

            // Get point pair for calculating the vector for xDirection
            oSupportxDirection = new OlePoint(LicadOleServerName);
            // With two points, the support x-direction is horizontal and perpendicular to the line
            // between them, regardless of the order they were entered.
            if (input?.Connection1 != null && input?.Connection2 != null)
            {
                // it is possible that the L-bows are specified upside down. So take always the lower as upper.
                Vector vec;
                // The vector always runs from the lower to the higher point, so upside-down input
                // gives the same direction.
                if (input.Connection1.Z > input.Connection2.Z)
                    vec = new Vector(input.Connection2, input.Connection1);
                else
                    vec = new Vector(input.Connection1, input.Connection2);

                // Flattening first keeps the cross product horizontal; vertically stacked points
                // give a zero x-direction.
                vec = vec.SetZ(0);
                IVector v1 = vec.Cross(Vector.ZAxis); // cross connection vector with the vertical axis to point the x-direction vector to this dir.
                oSupportxDirection.X = v1.X;
                oSupportxDirection.Y = v1.Y;
                oSupportxDirection.Z = 0;
            }
            else
            {
                // The cross product with Z is near zero when the pipe axis is vertical; a null
                // input uses the X axis, length 1.
                IVector pipexDir = input?.Pipe.Orientation.xDir.Cross(Vector.ZAxis) ?? Vector.XAxis;
                // Below 0.1 the pipe is treated as vertical and the support x-direction falls back
                // to the global X axis.
                if (pipexDir.Length < 0.1) // use pipe xdir only if it is not vertical orientated
                {
                    oSupportxDirection.X = 1;
                    oSupportxDirection.Y = 0;
                    oSupportxDirection.Z = 0;
                }
                else
                {
                    // Only the horizontal part of the pipe axis is used, not normalised; Z is
                    // always forced to 0.
                    oSupportxDirection.X = input?.Pipe.Orientation.xDir.X ?? 1;
                    oSupportxDirection.Y = input?.Pipe.Orientation.xDir.Y ?? 0;
                    oSupportxDirection.Z = 0;
                }
            }
        }

        /// <summary>
        /// Add Optional properties for License features
        /// </summary>
        internal void CheckOptionalProperties()
        {
            // Test License features available
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(_COMobject);

            // Flags only ever become true here; a property the server lacks leaves its flag false,
            // so callers should check before touching ProjectID or ProjectDatabasePath.
            foreach (PropertyDescriptor item in properties)
            {
                switch (item.Name)
                {
                    case "ProjectID":
                        IsProjectIdAvailable = true;
                        break;
                    case "ProjectDatabasePath":
                        IsProjectDatabasePathAvailable = true;
                        break;
                }
            }
        }

        #region Interfaces.IOleSupportInputData Members

        // DRALAVIK.LICAD.COM.Interop.Interfaces.IOleSupportInputData
        public string HangerMarkNo
        {
            get => GetStringPropertyValue(nameof(HangerMarkNo));
            set => SetPropertyValue(value, nameof(HangerMarkNo));
        }

        public string LicadDrwNo
        {
            get => GetStringPropertyValue(nameof(LicadDrwNo));
            set => SetPropertyValue(value, nameof(LicadDrwNo));
        }

        public string CustomerDrwNo
        {
            get => GetStringPropertyValue(nameof(CustomerDrwNo));
            set => SetPropertyValue(value, nameof(CustomerDrwNo));
        }

        public int ConfigurationNumber
        {
            get => GetIntPropertyValue(nameof(ConfigurationNumber));
            set => SetPropertyValue(value, nameof(ConfigurationNumber));
        }

        public Interfaces.IOleConnectionPointCollection BuildingConnectionPoints
        {
            get
            {
                // The wrapper around the server's collection is created once and reused until the
                // setter runs.
                if (_BuildingConnectionPoints == null)
                    _BuildingConnectionPoints = new OleConnectionPointCollection(GetPropertyValue(nameof(BuildingConnectionPoints)));
                return _BuildingConnectionPoints;
            }
            set
            {
                // The cache is cleared before writing so the next read wraps the server's newly
                // stored object.
                _BuildingConnectionPoints = null;
                SetPropertyValue(value, nameof(BuildingConnectionPoints));
            }
        }
        OleConnectionPointCollection _BuildingConnectionPoints = null;

        public Interfaces.IOlePipe Pipe
        {
            get
            {
                // Cached like the connection points; cleared by the setter.
                if (_Pipe == null)
                    _Pipe = new OlePipe(GetPropertyValue(nameof(Pipe)));
                return _Pipe;
            }
            set
            {
                _Pipe = null;
                SetPropertyValue(value, nameof(Pipe));
            }
        }
        OlePipe _Pipe = null;

        /// <summary>
        /// 2 trapeze spring offset
        /// </summary>
        public double Trapeze2ZOffset
        {
            get => GetDoublePropertyValue(nameof(Trapeze2ZOffset));
            set => SetPropertyValue(value, nameof(Trapeze2ZOffset));
        }

        /// <summary>
        /// Width of Trapeze Support in Meter
        /// </summary>
        public double Width
        {
            get => GetDoublePropertyValue(nameof(Width));
            set => SetPropertyValue(value, nameof(Width));
        }

        public Interfaces.IOlePoint SupportxDirection
        {
            get
            {
                // Cached like the pipe; cleared by the setter.
                if (_SupportxDirection == null)
                    _SupportxDirection = new OlePoint(GetPropertyValue(nameof(SupportxDirection)));
                return _SupportxDirection;
            }
            set
            {
                _SupportxDirection = null;
                SetPropertyValue(value, nameof(SupportxDirection));
            }
        }
        OlePoint _SupportxDirection = null;

        /// <summary>
        /// Optional prop for use in LICAD 13 and higher
        /// </summary>
        /// <remarks>
        /// use it as ProjectID + 1000000000 * MasterID
        /// </remarks>
        public bool IsProjectIdAvailable { get; private set; }

        /// <summary>
        /// Project id value for Project Database
        /// </summary>
        public int ProjectID
        {
            get => GetIntPropertyValue(nameof(ProjectID));
            set => SetPropertyValue(value, nameof(ProjectID));
        }

        /// <summary>
        /// License for Project Database feature enabled?
        /// </summary>
        public bool IsProjectDatabasePathAvailable { get; private set; }

        /// <summary>
        /// Path to databasefile for Project Database usage
        /// </summary>
        public string ProjectDatabasePath
        {
            get => GetStringPropertyValue(nameof(ProjectDatabasePath));
            set => SetPropertyValue(value, nameof(ProjectDatabasePath));
        }

        #endregion
    }
}
