/*
 * Runs an AutoCAD point jig that lets the user pick a connection point beside a pipe, measured in
 * a pipe-local frame whose origin is the pipe center, whose X axis is the support orientation and
 * whose Z axis is world Z. The constructor converts the allowed depth and height ranges from
 * millimetres to drawing units. StartJig then hooks the editor's point monitor, which shows live
 * height and width in a tooltip, and drags until a point is accepted. Sampler clamps the cursor
 * position into those ranges and publishes the result through ConPoint1, Width and the support
 * height. With configuration 4 it also takes X or Y keywords that set ConPtDir.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using DRALAVIK.AutoCAD3D.Plugin.Resources;

namespace DRALAVIK.AutoCAD3D.Plugin.Jig
{
    public class ConPoint1_Conf4: Template
    {

        #region Variables

        /// <summary>
        /// Prompt options built once in the constructor and reused on every Sampler call.
        /// </summary>
        protected internal JigPromptPointOptions jigOpt;
        private Double m_PipeDiameter;
        /// <summary>
        /// Depth limits (half the support width) and, below, height limits, all held in drawing
        /// units after scaling.
        /// </summary>
        private Double m_Min_YOffset;
        private Double m_Max_YOffset;

        private Double m_Min_ZOffset;
        private Double m_Max_ZOffset;

        /// <summary>
        /// Counts Sampler calls for the log output only.
        /// </summary>
        private Int32 SamplerCallCounter = 0;
        /// <summary>
        /// Most recent cursor point in world coordinates, written by the point monitor handler and
        /// read by Sampler.
        /// </summary>
        private Point3d lastpt = Point3d.Origin;

        #endregion

        #region Public Members

        public ConPoint1_Conf4(Int32 ConfigNo, string PipeKind, Document ActiveDoc, Editor ActiveEditor,
                               Database ActiveDb, Transaction ActiveTrans, Point3d PipeCenterPt, Vector3d SupportOrientation,
                               Double _PipeDiameter, Matrix3d RotMat, Double Min_YOffset, Double Max_YOffset,
                               Double Min_ZOffset, Double Max_ZOffset)
            : base(ConfigNo, PipeKind, ActiveDoc, ActiveEditor, ActiveDb, ActiveTrans)
        {
                        
            // Scaled once here so every later comparison against local coordinates is made in
            // drawing units; with a factor of 1.0, 150 mm stays 150.
            m_Min_YOffset = Min_YOffset * m_scaleFactor_MM2AcadUnits;
            m_Max_YOffset = Max_YOffset * m_scaleFactor_MM2AcadUnits;

            m_Min_ZOffset = Min_ZOffset * m_scaleFactor_MM2AcadUnits;
            m_Max_ZOffset = Max_ZOffset * m_scaleFactor_MM2AcadUnits;

            if (ConfigNo == 4)
            {
                m_JigMessage = Properties.Resources.SelectFirstBuildingConnectionPointOrientat;

            }
            else {
                m_JigMessage = Properties.Resources.SelectTrapezePoint;
            }

            jigOpt = new JigPromptPointOptions(System.Environment.NewLine + m_JigMessage);

            jigOpt.Message = System.Environment.NewLine + m_JigMessage;
            jigOpt.UserInputControls = UserInputControls.Accept3dCoordinates;

            // Only configuration 4 lets the user switch the build direction with X or Y keywords;
            // other configurations accept a point alone.
            if (ConfigNo == 4)
            {
                jigOpt.Keywords.Add("X");
                jigOpt.Keywords.Add("Y");
            }

            m_PipeDiameter = _PipeDiameter;
            m_PipeKind = PipeKind;
            m_RotMat = RotMat;
            // Build direction starts as world X until an X or Y keyword changes it in Sampler.
            m_BuildDir = Vector3d.XAxis;
            m_SupportOri = SupportOrientation;
            m_PipeCenterPoint = PipeCenterPt;
        }

        public Boolean StartJig()
        {
            // The monitor handler keeps lastpt current and shows the tooltip while dragging; the
            // finally block detaches it on every exit path.
            m_ed.PointMonitor += new PointMonitorEventHandler(MyPointMonitorEventHandler);
            try
            {
                Boolean success = false;
                // Now start the jig with a temporary drawn dot.

                PromptPointResult res1;
                // A keyword ends Drag with status Keyword after Sampler has updated the build
                // direction, so the drag is restarted; any other status ends the loop, and success
                // stays false unless a point was accepted.
                do
                {
                    res1 = m_ed.Drag(this) as PromptPointResult;

                    // get selected point after user clicks mouse button.

                    if (res1.Status == PromptStatus.OK)
                    {
                        m_EnteredPoint = res1.Value;
                        success = true;
                    }

                } while (res1.Status == PromptStatus.Keyword);

                return success;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
            finally
            {
                m_ed.PointMonitor -= MyPointMonitorEventHandler;
            }
        }

        /// <summary>
        /// Build direction chosen by keyword, world X by default.
        /// </summary>
        public Vector3d ConPtDir { get { return m_BuildDir; } }
        public Double Width { get { return m_width; } }
        /// <summary>
        /// World position of the clamped connection point, set by Sampler when the cursor yields a
        /// usable point.
        /// </summary>
        public Point3d ConPoint1 { get; private set; }

        protected void MyPointMonitorEventHandler(object sender, PointMonitorEventArgs e)
        {
            if (!e.Context.PointComputed)
                return;

            lastpt = e.Context.ComputedPoint;

            try
            {

                // Local Y is world Z crossed with the support orientation, giving a right-handed
                // frame that keeps world Z as the height axis.
                Vector3d NewXAxis = Vector3d.ZAxis.CrossProduct(m_SupportOri);
                // Maps world points into the pipe frame: the pipe center becomes the origin and
                // the support orientation becomes X.
                Matrix3d rotMatmacs2wcs = Matrix3d.AlignCoordinateSystem
                    (
                        // first WCS to UCS
                        m_PipeCenterPoint, m_SupportOri, NewXAxis, Vector3d.ZAxis,
                        // second UCS to WCS
                        new Point3d(0, 0, 0), Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis
                    );

                Point3d ptLocal = lastpt.TransformBy(rotMatmacs2wcs);
                Double z = ptLocal.Z;
                // The support is treated as symmetric about the pipe, so the width is twice the
                // lateral distance; a point 250 units to either side shows 500.
                Double y = Math.Abs(ptLocal.Y) * 2.0;

                string format = "F0";
                // A factor of 1.0 means drawing units are millimetres, so whole numbers are shown;
                // otherwise three decimals.
                if (m_scaleFactor_MM2AcadUnits == 1.0)
                {
                    z = Math.Round(z);
                    y = Math.Round(y);
                }
                else format = "F3";
                
                e.AppendToolTipText(string.Format(Properties.Resources.X0Support_information_Height_X1_Width_X2, Environment.NewLine, z.ToString(format), y.ToString(format)));
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }

        }
       
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            
            Point3d basePoint = new Point3d(0, 0, 0);

            try
            {

                SamplerCallCounter++;
                GlobalFunctions.LogAndPrint(string.Format("ConPoint1_Conf4.Sampler: call counter = {0}",SamplerCallCounter));

                // With lastpt reset to the origin, the length check below returns NoChange unless
                // the point monitor stores a new cursor point during AcquirePoint.
                lastpt = basePoint;

                // The returned point value is not used; the position is taken from lastpt.
                PromptPointResult res = prompts.AcquirePoint(jigOpt);

                // A keyword only changes the build direction and returns OK so the jig redraws.
                if (res.Status == PromptStatus.Keyword)
                {
                    if (res.StringResult == "X")
                    {
                        m_BuildDir = Vector3d.XAxis;
                    }
                    else if (res.StringResult == "Y")
                    {
                        m_BuildDir = Vector3d.YAxis;
                    }

                    return SamplerStatus.OK;
                }
                else if (res.Status == PromptStatus.OK)
                {

                    Vector3d checkPt = lastpt - basePoint;
                    if (checkPt.Length < 0.001)
                    {
                        return SamplerStatus.NoChange;
                    }

                    Point3d tmpLocalPoint;
         
                    try
                    {

                        Vector3d NewXAxis = Vector3d.ZAxis.CrossProduct(m_SupportOri);
                        Matrix3d rotMatmacs2wcs = Matrix3d.AlignCoordinateSystem
                            (
                                // first WCS to UCS
                                m_PipeCenterPoint, m_SupportOri, NewXAxis, Vector3d.ZAxis,
                                // second UCS to WCS
                                new Point3d(0, 0, 0), Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis
                            );

                        tmpLocalPoint = lastpt.TransformBy(rotMatmacs2wcs);
                        GlobalFunctions.LogAndPrint("--------------------------------------------------------------------------------------------------------------------------------------------------");
                        // Both points are logged divided by the scale factor, that is in
                        // millimetres, rounded to whole numbers.
                        GlobalFunctions.LogAndPrint("lastpt  (x: " + Math.Round(lastpt.X / m_scaleFactor_MM2AcadUnits).ToString()
                            + " / Y: " + Math.Round(lastpt.Y / m_scaleFactor_MM2AcadUnits).ToString()
                            + " / Z: " + Math.Round(lastpt.Z / m_scaleFactor_MM2AcadUnits).ToString() + " ) = ");

                        GlobalFunctions.LogAndPrint("ptLocal (x: " + Math.Round(tmpLocalPoint.X / m_scaleFactor_MM2AcadUnits).ToString()
                            + " / Y: " + Math.Round(tmpLocalPoint.Y / m_scaleFactor_MM2AcadUnits).ToString()
                            + " / Z: " + Math.Round(tmpLocalPoint.Z / m_scaleFactor_MM2AcadUnits).ToString() + " ) = ");
                    }
                    catch(Exception ex)
                    {
                        GlobalFunctions.LogAndPrint(ex);
                        return SamplerStatus.Cancel;
                    }


                    // Depth is the lateral distance from the pipe axis, regardless of which side
                    // the cursor is on.
                    Double depth = Math.Abs(tmpLocalPoint.Y);
                    
                    // The point is refused only when both the depth and the height are out of
                    // range; if one is out of range, it is clamped to its nearest limit.
                    if (!(m_Min_YOffset <= depth && depth <= m_Max_YOffset))
                    {
                        if (!(m_Min_ZOffset <= tmpLocalPoint.Z && tmpLocalPoint.Z <= m_Max_ZOffset))
                        {
                            return SamplerStatus.NoChange;
                        }
                    }

                    // Clamps both values into their ranges and keeps the side through the sign of
                    // Y. With depth limits 100 to 300 and height limits 50 to 250, local (40, 350,
                    // 200) is accepted because its height is in range, becomes (40, 300, 200), and
                    // Width becomes 600.
                    depth = Math.Min(Math.Max(depth, m_Min_YOffset), m_Max_YOffset);
                    tmpLocalPoint = new Point3d(tmpLocalPoint.X, tmpLocalPoint.Y < 0 ? -depth : depth,
                        Math.Min(Math.Max(tmpLocalPoint.Z, m_Min_ZOffset), m_Max_ZOffset));

                    // Once clamped, these checks hold whenever each minimum does not exceed its
                    // maximum; Width keeps the sign of local Y.
                    if (m_Min_YOffset <= depth && depth <= m_Max_YOffset)
                    {
                        m_width = tmpLocalPoint.Y * 2;
                    }

                    if (m_Min_ZOffset <= tmpLocalPoint.Z && tmpLocalPoint.Z <= m_Max_ZOffset)
                    {
                        // Height of the support above the pipe center in the local frame.
                        m_SupportEdim = tmpLocalPoint.Z;
                    }

                    // Zeroing X projects the point onto the plane through the pipe center
                    // perpendicular to the support orientation.
                    tmpLocalPoint = new Point3d(0, tmpLocalPoint.Y, tmpLocalPoint.Z);

                    Vector3d NewXAxisNew = Vector3d.ZAxis.CrossProduct(m_SupportOri);
                    // Reverse of the earlier alignment: maps pipe-frame coordinates back to world
                    // coordinates.
                    Matrix3d rotMatWCS2MCS = Matrix3d.AlignCoordinateSystem
                        (
                            // first WCS to UCS
                            new Point3d(0, 0, 0), Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                            // second UCS to WCS
                            m_PipeCenterPoint, m_SupportOri, NewXAxisNew, Vector3d.ZAxis
                        );

                    ConPoint1 = tmpLocalPoint.TransformBy(rotMatWCS2MCS);

                    return SamplerStatus.OK;
                    
                }
                else
                {
                    // Other statuses leave the jig unchanged instead of cancelling it.
                    return SamplerStatus.NoChange;
                }
            }
            catch (Exception ex)
            {
                // Any exception during sampling is logged and cancels the drag.
                GlobalFunctions.LogAndPrint(ex);
                return SamplerStatus.Cancel;
            }
        }
        #endregion

    }
}
