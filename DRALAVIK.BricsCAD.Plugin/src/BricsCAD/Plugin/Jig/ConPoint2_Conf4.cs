/*
 * Lets the user drag the second building connection point or trapeze point of a support, with the
 * height taken from the cursor and the sideways position mirrored from the first point across the
 * pipe centre. The constructor scales the millimetre inputs to drawing units and builds the
 * prompt. StartJig hooks a point monitor that shows a size tooltip, then repeats the drag while
 * keywords are entered. Sampler maps each cursor point into a frame centred on the pipe, rejects
 * heights outside the Z band and stores the result in ConPoint2 and m_SupportEdim2. Callers
 * construct the jig, call StartJig and then read ConPoint2 and ConPtDir.
 */
using System;
using System.Resources;
using Bricscad.ApplicationServices;
using Bricscad.DatabaseServices;
using Bricscad.EditorInput;
using DRALAVIK.BricsCAD.Plugin.Properties;
using DRALAVIK.Support.L3D;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace DRALAVIK.BricsCAD.Plugin.Jig
{
    /// <summary>
    /// Jig for the second building connection point or trapeze point; the height comes from the
    /// cursor and the sideways position mirrors the first point.
    /// </summary>
    public class ConPoint2_Conf4 : Template
    {
        /// <summary>
        /// Prompt used by every Sampler call; the X and Y keywords exist only for config 4.
        /// </summary>
        protected internal JigPromptPointOptions jigOpt;
        private double m_PipeDiameter;
        /// <summary>
        /// Z limits in drawing units, measured as height above the pipe centre in the local support
        /// frame.
        /// </summary>
        private double m_Min_ZOffset;
        private double m_Max_ZOffset;

        /// <summary>
        /// First connection point in world coordinates; only its local Y is used, to mirror the
        /// second point.
        /// </summary>
        private Point3d m_ConPt1;

        /// <summary>
        /// Reflects the last X or Y keyword entered, defaulting to the X axis.
        /// </summary>
        public Vector3d ConPtDir { get { return m_BuildDir; } }
        /// <summary>
        /// World point of the last accepted sample; it keeps its default value until Sampler
        /// accepts a point.
        /// </summary>
        public Point3d ConPoint2 { get; private set; }

        public ConPoint2_Conf4(int ConfigNo, string PipeKind, Document ActiveDoc, Editor ActiveEditor, DatabaseAccess dba
                                , Point3d PipeCenterPt, Point3d ConPt1, Vector3d SupportOrientation
                                , double _PipeDiameter, Matrix3d RotMat, double Width, double Min_ZOffset, double Max_ZOffset, double SupportEdim1)
            : base(ConfigNo, PipeKind, ActiveDoc, ActiveEditor, dba)
        {
            // SupportEdim1 and Width arrive in millimetres and are scaled to drawing units like
            // the Z limits.
            m_SupportEdim = SupportEdim1*m_scaleFactor_MM2AcadUnits;

            m_Min_ZOffset = Min_ZOffset*m_scaleFactor_MM2AcadUnits;
            m_Max_ZOffset = Max_ZOffset*m_scaleFactor_MM2AcadUnits;

            m_width = Width*m_scaleFactor_MM2AcadUnits;

            if (ConfigNo == 4) m_JigMessage = Resources.SelectSecondBuildingConnectionPoint;
            else m_JigMessage = Resources.SelectTrapezePoint1;

            jigOpt = new JigPromptPointOptions();
            jigOpt.Message = Environment.NewLine + m_JigMessage;
            jigOpt.UserInputControls = UserInputControls.NoNegativeResponseAccepted;
            if (ConfigNo == 4)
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
            m_ConPt1 = ConPt1;
        }

        public bool StartJig()
        {
            // The delegate is kept in a local so the same instance can be removed in the finally
            // block.
            PointMonitorEventHandler PointMonitorEventDelegate = MyPointMonitorEventHandler;
            m_ed.PointMonitor += PointMonitorEventDelegate;
            try
            {
                bool PlateSizeEntered = false;
                PromptPointResult pr;
                // A keyword restarts the drag so the build direction can be switched; OK stores
                // the point and ends the loop, and any other status ends it with false.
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
        /// Runs on cursor movement alongside Sampler and only adds tooltip text; it never changes
        /// ConPoint2.
        /// </summary>
        protected void MyPointMonitorEventHandler(object sender, PointMonitorEventArgs e)
        {
            if (!e.Context.PointComputed) return;
            // lastpt is shared with Sampler, and whichever runs last overwrites it.
            lastpt = e.Context.ComputedPoint;
            try
            {
                Vector3d pipeOri = new Vector3d(0, 0, 1).CrossProduct(m_SupportOri);
                Matrix3d alignCS = Matrix3d.AlignCoordinateSystem(m_PipeCenterPoint, m_SupportOri, pipeOri, Vector3d.ZAxis, Point3d.Origin,
                                        Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
                Point3d ptLocal = lastpt.TransformBy(alignCS);

                // The tooltip shows the first point height from the constructor, with the current
                // cursor height as the second height.
                double height = m_SupportEdim; // 1
                double height1 = ptLocal.Z;
                double width = m_width;
                string strFormat = "F0";
                if (m_scaleFactor_MM2AcadUnits == 1.0)
                {
                    height = Math.Round(height);
                    height1 = Math.Round(height1);
                    width = Math.Round(width);
                }
                else
                    strFormat = "F3";
                // The format arguments are, in order, a newline, the cursor height, the width and
                // the first point height.
                string strToolTip = string.Format(Resources.X0Support_information_Height2_X1_Width_X2_Height1_X3, 
                                                                                  new object[] { Environment.NewLine, height1.ToString(strFormat), 
                                                                                                    width.ToString(strFormat), height.ToString(strFormat) });

                e.AppendToolTipText(strToolTip);
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        private int SamplerCallCounter = 0;

        private Point3d lastpt = Point3d.Origin;
        /// <summary>
        /// Null until the first accepted point, so the first pick is never rejected as a non-move,
        /// even at the origin.
        /// </summary>
        private Point3d? m_PrevSampledPt;
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            try
            {
                ++SamplerCallCounter;
                GlobalFunctions.LogAndPrint(string.Format("ConPoint2_Conf4.Sampler: call counter = {0}", SamplerCallCounter));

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
                    // Moves of less than 0.001 drawing units are treated as no movement.
                    if (m_PrevSampledPt.HasValue && (pr.Value - m_PrevSampledPt.Value).Length < 0.001)
                        return SamplerStatus.NoChange;
                    m_PrevSampledPt = pr.Value;
                    lastpt = pr.Value;

                    Point3d ptLocal;
                    Point3d ptConPt1;
                    try
                    {
                        Vector3d pipeOri = new Vector3d(0, 0, 1).CrossProduct(m_SupportOri);
                        Matrix3d rotMat = Matrix3d.AlignCoordinateSystem(m_PipeCenterPoint, m_SupportOri, pipeOri, Vector3d.ZAxis, Point3d.Origin,
                                                Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
                        ptLocal = lastpt.TransformBy(rotMat);
                        // The first point is mapped into the same local frame so its Y can be
                        // mirrored below.
                        ptConPt1 = m_ConPt1.TransformBy(rotMat);
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.LogAndPrint(ex);
                        return SamplerStatus.Cancel;
                    }

                    // Outside the Z band the last accepted point is kept.
                    if ((ptLocal.Z < m_Min_ZOffset) || (m_Max_ZOffset < ptLocal.Z)) return SamplerStatus.NoChange;

                    // Height above the pipe centre in drawing units, kept for later use once the
                    // point passes the Z band.
                    m_SupportEdim2 = ptLocal.Z;
                    ptLocal = new Point3d(0, -m_width / 2.0, ptLocal.Z);
                    if (ptLocal.Y == 0) ptLocal = new Point3d(ptLocal.X, 1.0, ptLocal.Z);
                    // Y is always replaced by the mirror of the first connection point across the
                    // pipe centre, so the support stays symmetric; the width based Y on the two
                    // lines above never reaches ConPoint2.
                    ptLocal = new Point3d(0, -ptConPt1.Y, ptLocal.Z);

                    // This is the inverse of the local alignment and maps the result back to world
                    // coordinates.
                    Matrix3d rotMat_end = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, m_PipeCenterPoint,
                                            m_SupportOri, new Vector3d(0, 0, 1).CrossProduct(m_SupportOri), Vector3d.ZAxis);
                    // For example, with the pipe centre at the origin and the support along X, the
                    // local frame equals world; a first point at (0, 150, 200) and a cursor at
                    // height 300 give ConPoint2 = (0, -150, 300).
                    ConPoint2 = ptLocal.TransformBy(rotMat_end);

                    return SamplerStatus.OK;
                }
                // A status that is neither Keyword nor OK leaves the jig unchanged; Drag then
                // reports that status to StartJig.
                return SamplerStatus.NoChange;
            }
            catch (Exception ex)
            {
                // Any exception cancels the drag, so StartJig gets a non-OK status and returns
                // false.
                GlobalFunctions.LogAndPrint(ex);
                return SamplerStatus.Cancel;
            }
        }
    }
}
