/*
 * Runs an interactive drag in which the user picks the first connection point of a support around
 * a pipe, with the support's height and width shown as a tooltip. Picked points are carried into a
 * pipe-local frame and clamped to configured Y and Z offset bands. That frame has its origin at
 * the pipe centre, X along the support orientation, Y along world Z crossed with it, and Z up. The
 * clamped point is turned back into the world point ConPoint1. StartJig attaches the tooltip
 * handler for the length of the drag and repeats the drag while keywords are entered, and the
 * sampler does the clamping on each cursor move. All lengths inside are in drawing units, the
 * bands being scaled from millimetres at construction.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using DRALAVIK.BricsCAD.Plugin.Properties;
using System;
using System.Security.AccessControl;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace DRALAVIK.BricsCAD.Plugin.Jig
{
    public class ConPoint1_Conf4 : Template
    {
        protected internal JigPromptPointOptions jigOpt;
        private double m_PipeDiameter;

        /// <summary>
        /// Offset bands in drawing units: the Y limits apply to the absolute sideways distance from
        /// the pipe centre, the Z limits to the signed height above it.
        /// </summary>
        private double m_Min_YOffset;
        private double m_Max_YOffset;
        private double m_Min_ZOffset;
        private double m_Max_ZOffset;

        /// <summary>
        /// Starts as world X and is switched by the X/Y keywords during the drag.
        /// </summary>
        public Vector3d ConPtDir { get { return m_BuildDir; } }
        /// <summary>
        /// Twice the signed local Y of the last accepted point, so it is negative when the point
        /// lies on the negative local-Y side.
        /// </summary>
        public double Width { get { return m_width; } }
        public Point3d ConPoint1 { get; private set; }

        /// <summary>
        /// Offsets arrive in millimetres; the pipe centre and support orientation define the local
        /// frame used by both the sampler and the tooltip.
        /// </summary>
        public ConPoint1_Conf4(int ConfigNo, string PipeKind, Document ActiveDoc, Editor ActiveEditor, DatabaseAccess dba
                                , Point3d PipeCenterPt, Vector3d SupportOrientation
                                , double _PipeDiameter, Matrix3d RotMat, double Min_YOffset, double Max_YOffset, double Min_ZOffset, double Max_ZOffset)
            : base(ConfigNo, PipeKind, ActiveDoc, ActiveEditor, dba)
        {
            // Example: with a scale factor of 0.001, a minimum of 150 becomes 0.15.
            m_Min_YOffset = Min_YOffset * m_scaleFactor_MM2AcadUnits;
            m_Max_YOffset = Max_YOffset * m_scaleFactor_MM2AcadUnits;

            m_Min_ZOffset = Min_ZOffset*m_scaleFactor_MM2AcadUnits;
            m_Max_ZOffset = Max_ZOffset*m_scaleFactor_MM2AcadUnits; ;


            // Only configuration 4 gets its own prompt and the X/Y build-direction keywords; any
            // other number uses the trapeze-point prompt with no keywords.
            if (ConfigNo == 4) m_JigMessage = Resources.SelectFirstBuildingConnectionPointOrientat;
            else m_JigMessage = Resources.SelectTrapezePoint;

            jigOpt = new JigPromptPointOptions(Environment.NewLine + m_JigMessage);
            jigOpt.Message = Environment.NewLine + m_JigMessage;
            jigOpt.UserInputControls = UserInputControls.NoNegativeResponseAccepted;
            
            if(ConfigNo == 4)
            {
                jigOpt.Keywords.Add("X");
                jigOpt.Keywords.Add("Y");
            }

            m_PipeDiameter = _PipeDiameter;
            m_PipeKind = PipeKind;
            m_RotMat = RotMat;
            m_BuildDir = Vector3d.XAxis;
            m_SupportOri = SupportOrientation;
            m_PipeCenterPoint = PipeCenterPt;
        }

        /// <summary>
        /// Returns true once a point is accepted, and false when the drag ends with another
        /// non-keyword status or throws. A keyword response reruns the drag because the sampler has
        /// already applied it to m_BuildDir.
        /// </summary>
        public bool StartJig()
        {
            PointMonitorEventHandler PointMonitorEventDelegate = MyPointMonitorEventHandler;
            // The tooltip handler is attached only for the drag, and the finally block detaches it
            // on every exit path.
            m_ed.PointMonitor += PointMonitorEventDelegate;
            try
            {
                bool PlateSizeEntered = false;
                PromptPointResult pr;
                do
                {
                    pr = m_ed.Drag(this) as PromptPointResult;
                    if (pr.Status == PromptStatus.OK)
                    {
                        m_EnteredPoint = pr.Value;
                        PlateSizeEntered = true;
                    }
                } while (pr.Status == PromptStatus.Keyword);
                return PlateSizeEntered;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
            finally
            {
                m_ed.PointMonitor -= PointMonitorEventDelegate;
            }

        }

        /// <summary>
        /// Builds the tooltip from unclamped local coordinates, so it can show sizes that the
        /// sampler will clamp or refuse. Example: support orientation X, pipe centre (100,0,0) and
        /// cursor (100,30,50) give local (0,30,50), so height 50 and width 60.
        /// </summary>
        protected void MyPointMonitorEventHandler(object sender, PointMonitorEventArgs e)
        {
            if (!e.Context.PointComputed) return;
            lastpt = e.Context.ComputedPoint;
            try
            {
                Vector3d pipeOri = new Vector3d(0, 0, 1).CrossProduct(m_SupportOri);
                Matrix3d alignCS = Matrix3d.AlignCoordinateSystem(m_PipeCenterPoint, m_SupportOri, pipeOri, Vector3d.ZAxis, Point3d.Origin,
                                        Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
                Point3d ptLocal = lastpt.TransformBy(alignCS);

                double height = ptLocal.Z;
                double width = Math.Abs(ptLocal.Y) * 2.0;
                string strFormat = "F0";
                // At scale factor 1 the values are rounded to whole units and shown without
                // decimals; any other factor shows three decimals.
                if (m_scaleFactor_MM2AcadUnits == 1.0)
                {
                    height = Math.Round(height);
                    width = Math.Round(width);                    
                }
                else
                    strFormat = "F3";

                string strToolTip = string.Format(Resources.X0Support_information_Height_X1_Width_X2, Environment.NewLine,
                                                                                  height.ToString(strFormat),
                                                                                  width.ToString(strFormat));
                e.AppendToolTipText(strToolTip);
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        /// <summary>
        /// Counts sampler calls only for the log line below.
        /// </summary>
        private int SamplerCallCounter = 0;

        private Point3d lastpt = Point3d.Origin;
        private Point3d m_SampledPt = Point3d.Origin;
        /// <summary>
        /// Returns NoChange for tiny moves, for points with both coordinates out of band and for
        /// statuses other than OK or Keyword; returns Cancel when an exception is caught.
        /// </summary>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            // FirstPoint is the point of the previous sample; lastpt takes the acquired point
            // below.
            Point3d FirstPoint = m_SampledPt;
            try
            {
                ++SamplerCallCounter;
                GlobalFunctions.LogAndPrint(string.Format("ConPoint1_Conf4.Sampler: call counter = {0}", SamplerCallCounter));

                PromptPointResult pr = prompts.AcquirePoint(jigOpt);
                if (pr.Status == PromptStatus.Keyword)
                {
                    if (pr.StringResult == "X")
                    {
                        m_BuildDir = Vector3d.XAxis;
                    }
                    else if (pr.StringResult == "Y")
                    {
                        m_BuildDir = Vector3d.YAxis;
                    }
                    return SamplerStatus.OK;
                }
                if (pr.Status == PromptStatus.OK)
                {
                    lastpt = pr.Value;
                    // The 0.001 tolerance suppresses redraws for tiny cursor moves; m_SampledPt is
                    // updated before the band checks, so a rejected point still becomes the next
                    // comparison reference.
                    if ((lastpt - FirstPoint).Length < 0.001)
                        return SamplerStatus.NoChange;
                    m_SampledPt = lastpt;

                    Point3d ptLocal;
                    double temp;
                    try
                    {
                        Vector3d pipeOri = new Vector3d(0, 0, 1).CrossProduct(m_SupportOri);
                        Matrix3d rotMat = Matrix3d.AlignCoordinateSystem(m_PipeCenterPoint, m_SupportOri, pipeOri, Vector3d.ZAxis, Point3d.Origin,
                                                Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
                        ptLocal = lastpt.TransformBy(rotMat);

                        GlobalFunctions.LogAndPrint("--------------------------------------------------------------------------------------------------------------------------------------------------");
                        GlobalFunctions.LogAndPrint(string.Format("lastpt  (x: {0} / Y: {1} / Z: {2} ) = ", Math.Round(lastpt.X / m_scaleFactor_MM2AcadUnits).ToString(), Math.Round(lastpt.Y / m_scaleFactor_MM2AcadUnits).ToString(), Math.Round(lastpt.Z / m_scaleFactor_MM2AcadUnits).ToString()));
                        GlobalFunctions.LogAndPrint(string.Format("ptLocal (x: {0} / Y: {1} / Z: {2} ) = ", Math.Round(ptLocal.X / m_scaleFactor_MM2AcadUnits).ToString(), Math.Round(ptLocal.Y / m_scaleFactor_MM2AcadUnits).ToString(), Math.Round(ptLocal.Z / m_scaleFactor_MM2AcadUnits).ToString()));
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.LogAndPrint(ex);
                        return SamplerStatus.Cancel;
                    }

                    temp = Math.Abs(ptLocal.Y);
                    // The point is rejected only when both Y and Z fall outside their bands; if
                    // either is inside, the other is clamped to its nearest limit.
                    if ((temp < m_Min_YOffset) || (m_Max_YOffset < temp))
                    {
                        if ((ptLocal.Z < m_Min_ZOffset) || (m_Max_ZOffset < ptLocal.Z)) return SamplerStatus.NoChange;
                    }
                    // Example with bands Y 50..200 and Z 100..500: local (10,-300,250) passes
                    // because Z is inside, Y is clamped to -200 keeping its sign and width becomes
                    // -400, while local (10,300,600) returns NoChange.
                    temp = Math.Min(Math.Max(temp, m_Min_YOffset), m_Max_YOffset);
                    ptLocal = new Point3d(ptLocal.X, ptLocal.Y < 0 ? -temp : temp,
                        Math.Min(Math.Max(ptLocal.Z, m_Min_ZOffset), m_Max_ZOffset));
                    if ((m_Min_YOffset <= temp) && (temp <= m_Max_YOffset))
                    {
                        m_width = ptLocal.Y * 2.0;
                    }
                    if ((m_Min_ZOffset <= ptLocal.Z) && (ptLocal.Z <= m_Max_ZOffset))
                    {
                        // Holds the clamped height of the connection point above the pipe centre.
                        m_SupportEdim = ptLocal.Z;
                    }
                    // Dropping local X puts the connection point in the plane through the pipe
                    // centre perpendicular to the support orientation.
                    ptLocal = new Point3d(0, ptLocal.Y, ptLocal.Z);
                    Vector3d pipeOri_main = new Vector3d(0, 0, 1).CrossProduct(m_SupportOri);
                    // Reverse of the earlier alignment: maps local coordinates back into world
                    // space around the pipe centre.
                    Matrix3d rotMat_main = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, m_PipeCenterPoint,
                                            m_SupportOri, pipeOri_main, Vector3d.ZAxis);
                    ConPoint1 = ptLocal.TransformBy(rotMat_main);

                    return SamplerStatus.OK;
                }
                return SamplerStatus.NoChange;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return SamplerStatus.Cancel;
            }
        }
    }
}
