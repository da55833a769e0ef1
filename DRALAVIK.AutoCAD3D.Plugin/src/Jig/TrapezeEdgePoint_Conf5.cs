/*
 * Runs an AutoCAD point jig that picks the edge point of a trapeze whose width is twice the
 * cursor's sideways distance from the pipe centre. StartJig attaches a point monitor that shows
 * the height and resulting width in the tooltip, and repeats Editor.Drag while the user enters the
 * X or Y keyword. Sampler maps each cursor position into a local frame at the pipe centre. It
 * rejects the point only when both the sideways offset and the height are out of range, and
 * otherwise clamps each to its limits. It then updates m_width, m_Trapeze2zOffset and
 * m_SupportEdim and stores the world point in TrapezeEdgePoint. After the drag, ConPtDir and Width
 * expose the keyword direction and the width.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using DRALAVIK.AutoCAD3D.Plugin.Jig;
using Autodesk.AutoCAD.GraphicsInterface;
using DRALAVIK.AutoCAD3D.Plugin.Properties;

namespace DRALAVIK.AutoCAD3D.Plugin.Jig
{
    /// <summary>
    /// Creates Trapezeedgepoint for configuration 5
    /// </summary>
    public class TrapezeEdgePoint_Conf5 : Template
    {
        /// <summary>
        /// Options passed to AcquirePoint on every Sampler call; unlike the connection point jig
        /// for configuration 4, the X and Y keywords are offered for every configuration.
        /// </summary>
        protected internal JigPromptPointOptions jigOpt;
        private double m_PipeDiameter;
        private double m_Min_YOffset;
        private double m_Max_YOffset;
        private double m_Min_ZOffset;
        private double m_Max_ZOffset;
        /// <summary>
        /// Written by both the point monitor and Sampler; Sampler's movement test compares against
        /// whichever of them wrote last.
        /// </summary>
        private new Point3d lastpt = Point3d.Origin;
        private int SamplerCallCounter = 0;

        /// <summary>
        /// Constructor
        /// </summary>
        public TrapezeEdgePoint_Conf5(int ConfigNo, string PipeKind, Document ActiveDoc, Editor ActiveEditor, Database ActiveDb, Transaction ActiveTrans, Point3d PipeCenterPt, Vector3d SupportOrientation, double _PipeDiameter, Matrix3d RotMat, double Min_YOffset, double Max_YOffset, double Min_ZOffset, double Max_ZOffset)
            : base(ConfigNo, PipeKind, ActiveDoc, ActiveEditor, ActiveDb, ActiveTrans)
        {
            // Offset limits arrive in millimetres and are scaled to drawing units; m_width is not
            // set here and gets its value only from Sampler.
            m_Min_YOffset = Min_YOffset * m_scaleFactor_MM2AcadUnits;
            m_Max_YOffset = Max_YOffset * m_scaleFactor_MM2AcadUnits;
            m_Min_ZOffset = Min_ZOffset * m_scaleFactor_MM2AcadUnits;
            m_Max_ZOffset = Max_ZOffset * m_scaleFactor_MM2AcadUnits;
            // Configuration 4 shows the first building connection point prompt and any other
            // number shows the second trapeze point prompt; the computation is the same for both.
            if (ConfigNo == 4)
            {
                m_JigMessage = Properties.Resources.SelectFirstBuildingConnectionPointOrientat2;
            }
            else
            {
                m_JigMessage = Properties.Resources.SelectTrapezePoint2;
            }
            this.jigOpt = new JigPromptPointOptions();
            this.jigOpt.Message = Environment.NewLine + m_JigMessage;
            this.jigOpt.UserInputControls = UserInputControls.Accept3dCoordinates;
            this.jigOpt.Keywords.Add("X");
            this.jigOpt.Keywords.Add("Y");
            m_PipeDiameter = _PipeDiameter;
            m_PipeKind = PipeKind;
            m_RotMat = RotMat;
            m_BuildDir = Vector3d.XAxis;
            m_SupportOri = SupportOrientation;
            m_PipeCenterPoint = PipeCenterPt;
        }

        /// <summary>
        /// Starts Jig for selection of the Trapezeedgepoint
        /// </summary>
        public bool StartJig()
        {
            // Register our custom point monitor
            //-------------------------------------------------
            PointMonitorEventHandler monitorHander = new PointMonitorEventHandler(MyPointMonitorEventHandler);
            m_ed.PointMonitor += monitorHander;
            try
            {
                // Loop as long as the user pushes Ctrl+keyword
                //-------------------------
                bool pointSelected = false;
                PromptPointResult ppr;
                do
                {
                    // A keyword ends Drag with status Keyword after Sampler has switched
                    // m_BuildDir, and the loop starts a new drag.
                    ppr = m_ed.Drag(this) as PromptPointResult;
                    if (ppr.Status == PromptStatus.OK)
                    {
                        m_EnteredPoint = ppr.Value;
                        pointSelected = true;
                    }
                }
                while (ppr.Status == PromptStatus.Keyword);
                // True only if a point was accepted; m_EnteredPoint then holds the raw pick and
                // TrapezeEdgePoint holds the clamped result.
                return pointSelected;
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
            finally
            {
                // Remove our custom point monitor, allowing all-cad point monitors to run
                //-------------------------------------------------     
                m_ed.PointMonitor -= monitorHander;
            }
        }

        public Vector3d ConPtDir
        {
            get { return this.m_BuildDir; }
        }

        /// <summary>
        /// Twice the last accepted sideways offset, e.g. a local Y of -250 gives 500; until Sampler
        /// sets it, it returns the inherited field's earlier value.
        /// </summary>
        public double Width                    //defines the support length
        {
            get { return m_width; }
        }

        /// <summary>
        /// World coordinates of the last point Sampler accepted, after clamping.
        /// </summary>
        public Point3d TrapezeEdgePoint { get; private set; }

        /// <summary>
        /// Shows Information about the trapezeedgepoint
        /// </summary>
        protected void MyPointMonitorEventHandler(object sender, PointMonitorEventArgs e)
        {
            // Without a computed cursor position there is nothing to measure, so the tooltip is
            // left alone.
            if (!e.Context.PointComputed)
                return;

            lastpt = e.Context.ComputedPoint;

            try
            {
                Vector3d v1 = Vector3d.ZAxis.CrossProduct(m_SupportOri);
                // Same frame as in Sampler: origin at the pipe centre, X along m_SupportOri, Y
                // horizontal across it, Z up; a vertical m_SupportOri would make v1 zero.
                Matrix3d OCS = Matrix3d.AlignCoordinateSystem(m_PipeCenterPoint, m_SupportOri, v1, Vector3d.ZAxis, Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
                // Compute the PCS point with the mouse position
                Point3d tmppt = lastpt.TransformBy(OCS);

                double edimlabel1 = tmppt.Z;
                // The width is twice the unsigned sideways offset because the trapeze is symmetric
                // about the pipe, so a local Y of 250 or -250 both show 500.
                double edimlabel2 = (Math.Abs(tmppt.Y)) * 2;
                string format = "F0";
                // A scale factor of 1 means millimetre units, shown rounded with no decimals;
                // other units show three decimals.
                if (m_scaleFactor_MM2AcadUnits == 1)
                {
                    edimlabel1 = Math.Round(edimlabel1);
                    edimlabel2 = Math.Round(edimlabel2);
                }
                else
                {
                    format = "F3";
                }
                // Placeholder 0 is the line break, 1 the height and 2 the width.
                e.AppendToolTipText(string.Format(Properties.Resources.X0_Support_information_Trapeze_Offset_X1_Width_X2, Environment.NewLine, edimlabel1.ToString(format), edimlabel2.ToString(format)));
                return;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return;
            }
        }

        /// <summary>
        /// calculates Trapezeedgepoint
        /// </summary>
        /// <param name="prompts"></param>
        /// <returns></returns>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            try
            {
                SamplerCallCounter++;
                GlobalFunctions.LogAndPrint(string.Format("TrapezeEdgePoint_Conf5.Sampler: call counter = {0}", SamplerCallCounter));
                // This copy and the acquired point, stored in lastpt below, give the movement
                // test below.
                Point3d lastpt2 = lastpt; // Keep a copy before we try to get the mouse position again

                // Keyword input and points both come back through this call.
                PromptPointResult pr = prompts.AcquirePoint(jigOpt); //get the new mouse position

                // Check for keywords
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
                    // Returning OK on a keyword lets Drag finish with status Keyword, so StartJig
                    // restarts the drag with the new direction.
                    return SamplerStatus.OK;
                }
                if (pr.Status == PromptStatus.OK)
                {
                    lastpt = pr.Value;
                    //check if the mouse has moved
                    Vector3d delta = lastpt - lastpt2;
                    // Under 0.001 drawing units of movement the preview is kept and nothing is
                    // recomputed.
                    if ((delta).Length < 0.001)
                    {
                        return SamplerStatus.NoChange;
                    }//End if

                    Point3d tmppt;
                    double offset;
                    try
                    {
                        Vector3d v1 = Vector3d.ZAxis.CrossProduct(m_SupportOri);
                        Matrix3d OCS = Matrix3d.AlignCoordinateSystem(m_PipeCenterPoint, m_SupportOri, v1, Vector3d.ZAxis, Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
                        tmppt = lastpt.TransformBy(OCS);   // Computed the PCS point with the mouse position
                        // Logs the sideways offset converted back to millimetres and rounded.
                        GlobalFunctions.LogAndPrint(string.Format("tmpPt1.Y = {0}", Math.Round(tmppt.Y / m_scaleFactor_MM2AcadUnits)));
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.LogAndPrint(ex);
                        return SamplerStatus.Cancel;
                    }
                    // Only the distance from the pipe centre matters for the width; the sign is
                    // read again below to keep the point on the cursor's side.
                    offset = Math.Abs(tmppt.Y);

                    // test if Point3d is in pre-defined boundary
                    if (m_Min_YOffset > offset || offset > m_Max_YOffset)
                        if (m_Min_ZOffset > tmppt.Z || tmppt.Z > m_Max_ZOffset)
                            return SamplerStatus.NoChange;

                    // One value out of range is clamped to its nearest limit, so the edge point
                    // agrees with the width and offset.
                    offset = Math.Min(Math.Max(offset, m_Min_YOffset), m_Max_YOffset);
                    // A sample is dropped only when both the offset and the height are out of
                    // range; otherwise each is clamped into its range, keeping the cursor's side.
                    // E.g. limits 100..400 and a local Y of -500 give an offset of 400 and a local
                    // Y of -400, so m_width becomes 800.
                    tmppt = new Point3d(tmppt.X, tmppt.Y < 0 ? -offset : offset,
                        Math.Min(Math.Max(tmppt.Z, m_Min_ZOffset), m_Max_ZOffset));

                    //Point3d is in def. boundary
                    if (m_Min_YOffset <= offset && offset <= m_Max_YOffset)
                        m_width = offset * 2;
                    // The clamped height becomes the trapeze Z offset from which the edim is
                    // derived.
                    if (m_Min_ZOffset <= tmppt.Z && tmppt.Z <= m_Max_ZOffset)
                    { 
                        m_Trapeze2zOffset = tmppt.Z;
                        // m_SupportEdim is the trapeze height plus 500 scaled by
                        // m_scaleFactor_MM2AcadUnits; e.g. with a factor of 1 and a height of 300
                        // it becomes 800.
                        m_SupportEdim = m_Trapeze2zOffset + 500 * m_scaleFactor_MM2AcadUnits;
                    }

                    // X is set to 0 so the edge point lies in the plane through the pipe centre
                    // perpendicular to m_SupportOri, wherever the cursor sits along the support.
                    tmppt = new Point3d(0, tmppt.Y, tmppt.Z);

                    // This is the inverse of the alignment above and carries the local point back
                    // to world coordinates.
                    Matrix3d WCS = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, m_PipeCenterPoint, m_SupportOri, Vector3d.ZAxis.CrossProduct(m_SupportOri), Vector3d.ZAxis);
                    this.TrapezeEdgePoint = tmppt.TransformBy(WCS);
                    return SamplerStatus.OK;
                }
                else
                {
                    // Cancel and other statuses go back to Drag unchanged and leave
                    // TrapezeEdgePoint as it was.
                    return SamplerStatus.NoChange;
                }
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                // An unexpected error is logged and cancels the drag, so StartJig returns false.
                return SamplerStatus.Cancel;
            }
        }
    }
}
