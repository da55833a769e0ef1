/*
 * Runs the drag that picks the edge point of a trapeze support beside a pipe, with a tooltip
 * showing the live offset and width. StartJig attaches MyPointMonitorEventHandler and calls Drag
 * on this object, and Sampler expresses each cursor point in a local frame whose origin is the
 * pipe centre, with X along the support orientation, Y as world Z crossed with it, and Z as world
 * Z. Sampler rejects points with both offsets out of range and clamps the rest. It then stores an
 * unsigned width, the height as m_Trapeze2zOffset and a value 500 scaled units higher as
 * m_SupportEdim, and maps the point back to world coordinates as TrapezeEdgePoint. The X and Y
 * keywords are offered in every configuration and change the build direction.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using DRALAVIK.AutoCAD.Plugin.Properties;
using System;

namespace DRALAVIK.AutoCAD.Plugin.Jig
{
    /// <summary>
    /// Sampler overrides the Template hook that Drag calls, and the m_ fields not declared here,
    /// such as m_width and m_Trapeze2zOffset, are inherited.
    /// </summary>
    public class TrapezeEdgePoint_Conf5 : Template
    {
        #region Fields

        protected internal JigPromptPointOptions jigOpt;

        private double m_PipeDiameter;

        /// <summary>
        /// Limits in drawing units: the Y limits bound the absolute sideways offset, the Z limits
        /// the height relative to the pipe centre.
        /// </summary>
        private double m_Min_YOffset;
        private double m_Max_YOffset;
        private double m_Min_ZOffset;
        private double m_Max_ZOffset;

        /// <summary>
        /// Counts Sampler calls only for the log line written on each call.
        /// </summary>
        private int SamplerCallCounter = 0;
        private Point3d lastpt = Point3d.Origin;
        /// <summary>
        /// Last point received with status OK, used to skip moves under 0.001 units; it starts at
        /// the origin.
        /// </summary>
        private Point3d m_SampledPt = Point3d.Origin;

        #endregion Fields

        #region Constructor

        public TrapezeEdgePoint_Conf5(int ConfigNo, string PipeKind, Document ActiveDoc, Editor ActiveEditor,
            DatabaseAccess dba, Point3d PipeCenterPt, Vector3d SupportOrientation, double _PipeDiameter,
            Matrix3d RotMat, double Min_YOffset, double Max_YOffset, double Min_ZOffset, double Max_ZOffset)
            : base(ConfigNo, PipeKind, ActiveDoc, ActiveEditor, dba)
        {
            // Limits are scaled by m_scaleFactor_MM2AcadUnits; with a factor of 1.0 they keep
            // their given values.
            m_Min_YOffset = Min_YOffset * m_scaleFactor_MM2AcadUnits;
            m_Max_YOffset = Max_YOffset * m_scaleFactor_MM2AcadUnits;

            m_Min_ZOffset = Min_ZOffset * m_scaleFactor_MM2AcadUnits;
            m_Max_ZOffset = Max_ZOffset * m_scaleFactor_MM2AcadUnits;

            // Only configuration 4 gets the building-connection prompt text.
            if (ConfigNo == 4)
                m_JigMessage = Resources.SelectFirstBuildingConnectionPointOrientat2;
            else
                m_JigMessage = Resources.SelectTrapezePoint2;

            jigOpt = new JigPromptPointOptions
            {
                Message = Environment.NewLine + m_JigMessage,
                UserInputControls = UserInputControls.Accept3dCoordinates
            };
            // Unlike the connection-point jigs, both keywords are added whatever ConfigNo is.
            jigOpt.Keywords.Add("X");
            jigOpt.Keywords.Add("Y");

            m_PipeDiameter = _PipeDiameter;

            m_PipeKind = PipeKind;

            m_RotMat = RotMat;

            m_BuildDir = Vector3d.XAxis;

            m_SupportOri = SupportOrientation;

            m_PipeCenterPoint = PipeCenterPt;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Returns true once a drag ends with a picked point stored in m_EnteredPoint, and false on
        /// cancel or a logged exception; a keyword result starts another drag that keeps the
        /// changed m_BuildDir.
        /// </summary>
        public bool StartJig()
        {
            PointMonitorEventHandler handler = MyPointMonitorEventHandler;
            m_ed.PointMonitor += handler;
            try
            {
                var retVal = false;
                PromptPointResult dr;

                do
                {
                    dr = m_ed.Drag(this) as PromptPointResult;
                    if (dr!.Status == PromptStatus.OK)
                    {
                        // For the StartPoint we don't need to handle the
                        // dimensions, just the dragged point.
                        m_EnteredPoint = dr.Value;
                        retVal = true;
                    }
                }
                while (dr.Status == PromptStatus.Keyword);

                return retVal;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
            finally
            {
                // Detaching in finally stops the tooltip on every exit path, including exceptions.
                m_ed.PointMonitor -= handler;
            }
        }

        #endregion Methods

        #region Properties

        public Vector3d ConPtDir
        {
            get { return m_BuildDir; }
        }

        /// <summary>
        /// Unsigned width, twice the clamped sideways offset of the last accepted sample.
        /// </summary>
        public double Width
        {
            get { return m_width; }
        }

        /// <summary>
        /// World point from the last accepted sample; it keeps its default until one is accepted.
        /// </summary>
        public Point3d TrapezeEdgePoint
        {
            get;
            private set;
        }

        #endregion Properties

        #region Private methods

        //called at each screen update/mouse move to show PointMonitorTooltip
        protected void MyPointMonitorEventHandler(object sender, PointMonitorEventArgs e)
        {
            if (!e.Context.PointComputed) return;

            lastpt = e.Context.ComputedPoint;
            try
            {
                var vector3D = Vector3d.ZAxis.CrossProduct(m_SupportOri);

                //es wird ein Matrix3d definiert, welches von der vom Benutzer gewaehlten Einbaurichtung ausgehend die lokalen Achsen definiert
                var dcs_Matrix = Matrix3d.AlignCoordinateSystem(m_PipeCenterPoint, m_SupportOri, vector3D, Vector3d.ZAxis,
                                                            Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);

                // Gives local coordinates: Z is the height relative to the pipe centre and |Y| the
                // sideways distance.
                var tmppt = lastpt.TransformBy(dcs_Matrix);

                var lHeight = tmppt.Z;
                // Tooltip values are raw, not clamped: local Y -150 and Z 420 show width 300 and
                // offset 420.
                var lWidth = Math.Abs(tmppt.Y) * 2.0;

                var format = "F0";

                // A factor of exactly 1.0 gives whole numbers, any other factor three decimals.
                if (m_scaleFactor_MM2AcadUnits == 1.0)
                {
                    lHeight = Math.Round(lHeight);
                    lWidth = Math.Round(lWidth);
                }
                else
                    format = "F3";

                e.AppendToolTipText(string.Format(Resources.X0_Support_information_Trapeze_Offset_X1_Width_X2, Environment.NewLine,
                    lHeight.ToString(format), lWidth.ToString(format)));
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            try
            {
                SamplerCallCounter++;
                GlobalFunctions.LogAndPrint(string.Format("TrapezeEdgePoint_Conf5.Sampler: call counter = {0}", SamplerCallCounter));

                var nextCenterPoint = m_SampledPt;

                var result = prompts.AcquirePoint(jigOpt);

                // A keyword sets only m_BuildDir and returns OK; the point, width and heights keep
                // their values.
                if (result.Status == PromptStatus.Keyword)
                {
                    if (result.StringResult == "X")
                        m_BuildDir = Vector3d.XAxis;
                    else
                    if (result.StringResult == "Y")
                        m_BuildDir = Vector3d.YAxis;

                    return SamplerStatus.OK;
                }

                if (result.Status == PromptStatus.OK)
                {
                    // Moves shorter than 0.001 units are skipped without updating anything.
                    if ((nextCenterPoint - result.Value).Length < 0.001)
                        return SamplerStatus.NoChange;

                    // The point becomes the reference for the next movement test even if the range
                    // test rejects it.
                    m_SampledPt = result.Value;
                    lastpt = result.Value;

                    Point3d tmpPt1;
                    try
                    {
                        var dcs_Matrix = Matrix3d.AlignCoordinateSystem(m_PipeCenterPoint, m_SupportOri, Vector3d.ZAxis.CrossProduct(m_SupportOri), Vector3d.ZAxis,
                                Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);

                        tmpPt1 = lastpt.TransformBy(dcs_Matrix);

                        GlobalFunctions.LogAndPrint("tmpPt1.Y = " + Math.Round(tmpPt1.Y / m_scaleFactor_MM2AcadUnits));
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.LogAndPrint(ex);
                        return SamplerStatus.Cancel;
                    }

                    var lYoffset = Math.Abs(tmpPt1.Y);
                    // A point is discarded only when both Y and Z are out of range; if one axis is
                    // out of range, it is clamped to its nearest limit.
                    if ((m_Min_YOffset > lYoffset || lYoffset > m_Max_YOffset)
                        && (m_Min_ZOffset > tmpPt1.Z || tmpPt1.Z > m_Max_ZOffset))
                        return SamplerStatus.NoChange;

                    // With Y limits 100..400 and Z limits 0..1000, local (x, 50, -200) has both
                    // offsets out and is rejected, while (x, 50, 600) keeps Z 600 and clamps Y to
                    // 100, giving width 200.
                    lYoffset = Math.Min(Math.Max(lYoffset, m_Min_YOffset), m_Max_YOffset);
                    tmpPt1 = new Point3d(tmpPt1.X, tmpPt1.Y < 0 ? -lYoffset : lYoffset,
                        Math.Min(Math.Max(tmpPt1.Z, m_Min_ZOffset), m_Max_ZOffset));

                    // After clamping, this test and the height test below hold whenever each
                    // minimum does not exceed its maximum, so both are set on every accepted
                    // point.
                    if (m_Min_YOffset <= lYoffset && lYoffset <= m_Max_YOffset)
                        m_width = lYoffset * 2.0; //Die Konsolen Breite ist doppelt so gross wie Offset von Rohrmitte

                    if (m_Min_ZOffset <= tmpPt1.Z && tmpPt1.Z <= m_Max_ZOffset)
                    {
                        // The stored offset is the clamped local Z, and m_SupportEdim is 500
                        // scaled units above it: Z 300 with factor 1.0 gives 800.
                        m_Trapeze2zOffset = tmpPt1.Z;
                        m_SupportEdim = m_Trapeze2zOffset + 500 * m_scaleFactor_MM2AcadUnits;
                    }

                    // Setting local X to 0 puts the point in the plane through the pipe centre
                    // perpendicular to the support orientation.
                    tmpPt1 = new Point3d(0, tmpPt1.Y, tmpPt1.Z);

                    // Inverse of the frame matrix, mapping local coordinates back to world
                    // coordinates.
                    var matrix3d_DG = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                                    m_PipeCenterPoint, m_SupportOri, Vector3d.ZAxis.CrossProduct(m_SupportOri), Vector3d.ZAxis);

                    TrapezeEdgePoint = tmpPt1.TransformBy(matrix3d_DG);

                    return SamplerStatus.OK;
                }
                else
                    return SamplerStatus.NoChange;
            }

            catch (Exception ex)
            {
                // Any exception is logged, and Cancel ends the drag.
                GlobalFunctions.LogAndPrint(ex);
                return SamplerStatus.Cancel;
            }
        }

        #endregion Private methods
    }
}
