/*
 * Runs an AutoCAD point jig that picks a second connection point by cursor height and places it on
 * the side opposite the first connection point, in the plane through the pipe centre. StartJig
 * attaches a point monitor that shows the height, width and edim in the cursor tooltip. It then
 * calls Editor.Drag again each time a keyword is entered, until a point is accepted or the prompt
 * ends. Sampler maps each cursor position into a local frame at the pipe centre and rejects
 * heights outside the Z offset range. It then builds the mirrored point and maps it back to world
 * coordinates in ConPoint2. The X and Y keywords are offered only for configuration 4 and switch
 * the build direction exposed by ConPtDir.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using DRALAVIK.AutoCAD3D.Plugin.Jig;
using DRALAVIK.AutoCAD3D.Plugin.Properties;

namespace DRALAVIK.AutoCAD3D.Plugin.Jig
{
    /// <summary>
    /// Creates Connection points for configuration 4
    /// </summary>
    public class ConPoint2_Conf4 : Template
    {
        /// <summary>
        /// Prompt options handed to AcquirePoint on every Sampler call; the constructor fills in
        /// the message and 3D coordinate input, and adds the keywords only for configuration 4.
        /// </summary>
        protected internal JigPromptPointOptions jigOpt;
        private double m_PipeDiameter;
        private double m_Min_ZOffset;
        private double m_Max_ZOffset;
        private Point3d m_ConPt1;
        /// <summary>
        /// Last cursor position, written by both the point monitor and Sampler; the new modifier
        /// makes this a separate field from the inherited lastpt, so base class code reading that
        /// member does not see these writes.
        /// </summary>
        private new Point3d lastpt = Point3d.Origin;
        /// <summary>
        /// Null until the first sample is accepted, so the first movement check never rejects a
        /// point.
        /// </summary>
        private Point3d? m_PrevSampledPt;
        private int SamplerCallCounter = 0;

        /// <summary>
        /// Constructor
        /// </summary>
        public ConPoint2_Conf4(int ConfigNo, string PipeKind, Document ActiveDoc, Editor ActiveEditor, Database ActiveDb, Transaction ActiveTrans, Point3d PipeCenterPt, Point3d ConPt1, Vector3d SupportOrientation, double _PipeDiameter, Matrix3d RotMat, double Width, double Min_ZOffset, double Max_ZOffset, double SupportEdim1)
            : base(ConfigNo, PipeKind, ActiveDoc, ActiveEditor, ActiveDb, ActiveTrans)
        {
            // Dimensions arrive in millimetres and are multiplied by m_scaleFactor_MM2AcadUnits,
            // so every later comparison with transformed points happens in drawing units.
            m_SupportEdim = SupportEdim1 * m_scaleFactor_MM2AcadUnits;
            m_Min_ZOffset = Min_ZOffset * m_scaleFactor_MM2AcadUnits;
            m_Max_ZOffset = Max_ZOffset * m_scaleFactor_MM2AcadUnits;
            m_width = Width * m_scaleFactor_MM2AcadUnits;
            // Configuration 4 asks for the second building connection point; any other number
            // reuses this jig for the first trapeze point and changes only the prompt.
            if (ConfigNo == 4)
            {
                m_JigMessage = Properties.Resources.SelectSecondBuildingConnectionPoint;
            }
            else
            {
                m_JigMessage = Properties.Resources.SelectTrapezePoint1;
            }

            this.jigOpt = new JigPromptPointOptions();
            this.jigOpt.Message = Environment.NewLine + m_JigMessage;
            this.jigOpt.UserInputControls = UserInputControls.Accept3dCoordinates;
            if (ConfigNo == 4)
            {
                // With other configuration numbers no keyword can be returned, so m_BuildDir stays
                // at the X axis set below.
                this.jigOpt.Keywords.Add("X");
                this.jigOpt.Keywords.Add("Y");
            };
            m_PipeDiameter = _PipeDiameter;
            m_PipeKind = PipeKind;
            m_RotMat = RotMat;
            m_BuildDir = Vector3d.XAxis;
            m_SupportOri = SupportOrientation;
            m_PipeCenterPoint = PipeCenterPt;
            m_ConPt1 = ConPt1;
        }

        /// <summary>
        /// Starts Jig for selection of the Connection Points
        /// </summary>
        public bool StartJig()
        {
            // Register our custom point monitor
            //-------------------------------------------------
            PointMonitorEventHandler monitorHander = new PointMonitorEventHandler(MyPointMonitorEventHandler);
            // The handler is removed in the finally block, so it is attached only while this jig
            // is dragging, even when Drag throws.
            m_ed.PointMonitor += monitorHander;
            try
            {        
                // Loop as long as the user pushes Ctrl+keyword
                //-------------------------
                bool pointSelected = false;
                PromptPointResult ppr;
                do
                {
                    // Each Drag call drives Sampler repeatedly; a keyword ends Drag with status
                    // Keyword after Sampler has switched m_BuildDir, and the loop then restarts
                    // the drag.
                    ppr = m_ed.Drag(this) as PromptPointResult;
                    if (ppr.Status == PromptStatus.OK)
                    {
                        m_EnteredPoint = ppr.Value;
                        pointSelected = true;
                    }
                }
                while (ppr.Status == PromptStatus.Keyword);
                // True only when a point was accepted; on cancel or any other status ConPoint2
                // keeps whatever the last valid sample produced.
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

        /// <summary>
        /// Build direction last chosen by keyword; it is the X axis until the user picks Y.
        /// </summary>
        public Vector3d ConPtDir
        {
            get { return this.m_BuildDir; }
        }

        /// <summary>
        /// World coordinates of the last in-range sample; the raw picked point is kept separately
        /// in m_EnteredPoint.
        /// </summary>
        public Point3d ConPoint2 { get; private set; }

        /// <summary>
        /// Shows Information about the conpoint position
        /// </summary>
        protected void MyPointMonitorEventHandler(object sender, PointMonitorEventArgs e)
        {
            // Without a computed point there is no cursor position to measure, so no tooltip is
            // added.
            if (!e.Context.PointComputed)
                return;

            lastpt = e.Context.ComputedPoint;

            try
            {
                // v1 is the horizontal axis across the support orientation; it is zero when
                // m_SupportOri is parallel to world Z, so the orientation needs a horizontal
                // component.
                Vector3d v1 = Vector3d.ZAxis.CrossProduct(m_SupportOri);
                // Maps world points into a frame at the pipe centre with X along m_SupportOri, Y
                // along v1 and Z up. E.g. pipe centre (100,0,50) and orientation along world X
                // give v1 = world Y, and a cursor at (130,20,250) becomes (30,20,200), a height of
                // 200 above the pipe centre.
                Matrix3d OCS = Matrix3d.AlignCoordinateSystem(m_PipeCenterPoint, m_SupportOri, v1, Vector3d.ZAxis, Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
                // Compute the PCS connection point with the mouse position
                Point3d tmppt = lastpt.TransformBy(OCS);

                double edimlabel1 = m_SupportEdim;
                double edimlabel2 = tmppt.Z;
                double edimlabel3 = m_width;
                string format = "F0";
                // A scale factor of 1 means millimetre drawings, shown rounded with no decimals;
                // other units show three decimals.
                if (m_scaleFactor_MM2AcadUnits == 1)
                {
                    edimlabel1 = Math.Round(edimlabel1);
                    edimlabel2 = Math.Round(edimlabel2);
                    edimlabel3 = Math.Round(edimlabel3);
                }
                else
                {
                    format = "F3";
                }
                // Placeholder 0 receives the line break, and the next three receive the cursor
                // height, the width and m_SupportEdim, in that order.
                e.AppendToolTipText(string.Format(Properties.Resources.X0Support_information_Height2_X1_Width_X2_Height1_X3, Environment.NewLine, edimlabel2.ToString(format), edimlabel3.ToString(format), edimlabel1.ToString(format)));
                return;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return;
            }
        }

        /// <summary>
        /// Calculates the selected conpoint
        /// </summary>
        /// <param name="prompts"></param>
        /// <returns></returns>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            try
            {
                SamplerCallCounter++;
                GlobalFunctions.LogAndPrint(string.Format("ConPoint2_Conf4.Sampler: call counter = {0}", SamplerCallCounter));
                // Keywords and points both arrive through this call.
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
                    // Returning OK on a keyword lets Drag finish with status Keyword, which
                    // StartJig uses to start a new drag.
                    return SamplerStatus.OK;
                }
                else if (pr.Status == PromptStatus.OK)
                {
                    //check if the mouse has moved since the last sampled point
                    // Under 0.001 drawing units of movement the preview is not redrawn.
                    if (m_PrevSampledPt.HasValue && (pr.Value - m_PrevSampledPt.Value).Length < 0.001)
                    {
                        return SamplerStatus.NoChange;
                    }
                    //End if
                    m_PrevSampledPt = pr.Value;
                    // Sampler writes lastpt itself, so the transform below uses the acquired point
                    // rather than the monitor's last computed point.
                    lastpt = pr.Value;

                    Point3d tmppt;
                    Point3d tmppt1;
                    try
                    {
                        Vector3d v1 = Vector3d.ZAxis.CrossProduct(m_SupportOri);
                        Matrix3d OCS = Matrix3d.AlignCoordinateSystem(m_PipeCenterPoint, m_SupportOri, v1, Vector3d.ZAxis, Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
                        // Compute the new PCS connection point with the mouse position
                        tmppt = lastpt.TransformBy(OCS);
                        // The first connection point is transformed with the same matrix; only its
                        // local Y is used, to place the new point on the opposite side.
                        tmppt1 = m_ConPt1.TransformBy(OCS);
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.LogAndPrint(ex);
                        return SamplerStatus.Cancel;
                    }

                    // test if Point3d is in pre-defined boundary
                    if (m_Min_ZOffset > tmppt.Z || tmppt.Z > m_Max_ZOffset)
                        return SamplerStatus.NoChange;

                    // Point3d is in def. boundary
                    m_SupportEdim2 = tmppt.Z;

                    //// two line lengths and the middle is equal
                    tmppt = new Point3d(0, -m_width / 2, tmppt.Z);
                    if (tmppt.Y == 0)
                        tmppt = new Point3d(tmppt.X, 1, tmppt.Z);

                    // use same X-coordinates for both connection points
                    tmppt = new Point3d(0, -tmppt1.Y, tmppt.Z);

                    //// Transform from OCS to WCS.
                    Matrix3d WCS = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, m_PipeCenterPoint, m_SupportOri, Vector3d.ZAxis.CrossProduct(m_SupportOri), Vector3d.ZAxis);
                    // The local point lies in the plane through the pipe centre (X = 0), at the
                    // cursor height, with the first point's local Y negated. E.g. ConPt1 at local
                    // Y 150 and a cursor height of 200 give (0,-150,200), which the inverse
                    // alignment maps back to world coordinates.
                    this.ConPoint2 = tmppt.TransformBy(WCS);
                    // Reached only when the cursor height lay within the Z offset range; outside
                    // it Sampler returns NoChange and ConPoint2 keeps its previous value.
                    return SamplerStatus.OK;
                }
                else
                {
                    // Cancel and other statuses leave ConPoint2 untouched; Drag reports them to
                    // StartJig.
                    return SamplerStatus.NoChange;
                }
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                // Any unexpected error is logged and cancels the drag, so StartJig returns false.
                return SamplerStatus.Cancel;
            }
        }
    }
}
