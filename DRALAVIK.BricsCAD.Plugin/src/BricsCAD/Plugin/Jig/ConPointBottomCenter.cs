/*
 * Runs a point drag that lets the user pick the bottom of a support below a pipe centre, keeping
 * the chosen point on the pipe centre's vertical line. StartJig hooks a PointMonitor handler and
 * then repeats the drag for as long as the user picks the X or Y keyword. The handler records the
 * cursor in lastpt and shows the current height relative to the pipe centre as a tooltip. Sampler
 * reads lastpt and checks that the depth below the pipe centre lies within the scaled limits; if
 * it does, it stores the result in BottomCenterPoint and m_SupportEdim. Only the handler writes
 * lastpt, so the handler must be attached for Sampler to see any movement.
 */
using System;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using DRALAVIK.BricsCAD.Plugin.Properties;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace DRALAVIK.BricsCAD.Plugin.Jig
{
    public class ConPointBottomCenter : Template
    {
        protected internal JigPromptPointOptions jigOpt;
        private readonly double m_PipeDiameter;
        private readonly double m_min_z;
        private readonly double m_max_z;
        private int SamplerCallCounter = 0;     // for debugging

        /// <summary>
        /// Last cursor position seen by the point monitor; it starts at the origin and only
        /// MyPointMonitorEventHandler writes it.
        /// </summary>
        private Point3d lastpt = Point3d.Origin;

        public ConPointBottomCenter(
            int ConfigNo,
            string PipeKind,
            Document ActiveDoc,
            Editor ActiveEditor,
            DatabaseAccess dba,
            Point3d PipeCenterPt,
            Vector3d SupportOrientation,
            double _PipeDiameter,
            Matrix3d RotMat, 
            double min_Z,
            double max_Z) : base(ConfigNo, PipeKind, ActiveDoc, ActiveEditor, dba)
        {
            // The limits arrive in millimetres and are multiplied by the base scale factor so they
            // can be compared with drawing coordinates; with a factor of 0.001, a max_Z of 800
            // becomes 0.8.
            m_max_z = max_Z * m_scaleFactor_MM2AcadUnits;
            m_min_z = min_Z * m_scaleFactor_MM2AcadUnits;

            m_JigMessage = Resources.SelectTheBuildingConnectionPointOrientatio;

            jigOpt = new JigPromptPointOptions();
            jigOpt.Message = Environment.NewLine + m_JigMessage;
            jigOpt.UserInputControls = UserInputControls.Accept3dCoordinates;
            // The X and Y keywords let the user switch the build direction during the drag;
            // Sampler applies them.
            jigOpt.Keywords.Add("X");
            jigOpt.Keywords.Add("Y");
            m_PipeDiameter = _PipeDiameter;
            m_PipeKind = PipeKind;
            m_RotMat = RotMat;
            m_BuildDir = Vector3d.XAxis;
            m_SupportOri = SupportOrientation;
            m_PipeCenterPoint = PipeCenterPt;
        }

        public bool StartJig()
        {
            PointMonitorEventHandler eventHandler = new PointMonitorEventHandler(MyPointMonitorEventHandler);
            m_ed.PointMonitor += eventHandler;
            try
            {
                bool returncharacter = false;

                PromptPointResult result;
                // A keyword pick ends Drag with Keyword status after Sampler has changed
                // m_BuildDir, so the drag is restarted; OK ends the loop with true, and any other
                // status ends it with false.
                do
                {
                    result = m_ed.Drag(this) as PromptPointResult;
                    if (result.Status == PromptStatus.OK)
                        returncharacter = true;
                    else
                        returncharacter = false;

                } while (result.Status == PromptStatus.Keyword);
                return returncharacter;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
            finally
            {
                // Unhooking in finally keeps the handler attached only while this jig runs, even
                // when Drag throws.
                m_ed.PointMonitor -= eventHandler;
            }
        }

        /// <summary>
        /// This is the changed points position (by user)
        /// </summary>
        public Point3d BottomCenterPoint { get; private set; }

        protected void MyPointMonitorEventHandler(object sender, PointMonitorEventArgs e)
        {
            // Without a computed point, lastpt keeps its previous value and no tooltip is added.
            if (!e.Context.PointComputed)
                return;

            lastpt = e.Context.ComputedPoint;

            try
            {
                // Builds a frame at the pipe centre with X along the support orientation, Y
                // perpendicular to it in the horizontal plane and Z up. Mapping this frame onto
                // the world frame puts the pipe centre at the origin, so the transformed Z is the
                // cursor height relative to the pipe centre.
                Vector3d crossProduct2 = Vector3d.ZAxis.CrossProduct(m_SupportOri);
                Matrix3d ucsMatrix = Matrix3d.AlignCoordinateSystem(m_PipeCenterPoint, m_SupportOri, crossProduct2,
                    Vector3d.ZAxis, Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
                Point3d value = lastpt.TransformBy(ucsMatrix);
                double height = value.Z;
                string f = "F0";
                // At a scale factor of exactly 1 the height is rounded to whole units, so 452.6
                // shows as 453; at other factors three decimals are kept, so 0.4526 shows as
                // 0.453.
                if(m_scaleFactor_MM2AcadUnits == 1)
                {
                    height = Math.Round(height);
                }
                else
                {
                    f = "F3";
                }

                e.AppendToolTipText(string.Format(Resources.X0Support_information_Height_X1, Environment.NewLine, height.ToString(f)));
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
                GlobalFunctions.LogAndPrint($"ConPointBottomCenter.Sampler: call counter = {SamplerCallCounter}");

                // Snapshot taken before AcquirePoint; only the point monitor writes lastpt, so
                // comparing it afterwards shows whether the cursor moved while the point was
                // acquired.
                Point3d point3d2 = lastpt;
                PromptPointResult dxfCode4 = prompts.AcquirePoint(jigOpt);
                if (dxfCode4.Status == PromptStatus.Keyword)
                {
                    // A keyword pick only switches the build direction; any keyword other than X
                    // or Y leaves it unchanged.
                    if (dxfCode4.StringResult == "X")
                        m_BuildDir = Vector3d.XAxis;
                    else if (dxfCode4.StringResult == "Y")
                        m_BuildDir = Vector3d.YAxis;
                    return SamplerStatus.OK;
                }

                if (dxfCode4.Status == PromptStatus.OK)
                {
                    double dist2 = (point3d2 - lastpt).Length;
                    // Movements shorter than 1e-3 drawing units are ignored.
                    if (dist2 < 1e-3)
                    {
                        return SamplerStatus.NoChange;
                    }

                    try
                    {
                        // This is the depth below the pipe centre. With the centre at Z 1000 and
                        // the cursor at Z 400 the depth is 600, which is accepted only when min ≤
                        // 600 ≤ max; a cursor above the centre gives a negative value.
                        double num = m_PipeCenterPoint.Z - lastpt.Z;
                        if (!(m_min_z <= num && num <= m_max_z))
                            return SamplerStatus.NoChange;
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.LogAndPrint(ex);
                        return SamplerStatus.Cancel;
                    }

                    // The X and Y of the pipe centre are kept, so the bottom point always lies on
                    // the centre's vertical line, and m_SupportEdim equals the depth tested above.
                    BottomCenterPoint = new Point3d(m_PipeCenterPoint.X, m_PipeCenterPoint.Y, lastpt.Z);
                    m_SupportEdim = m_PipeCenterPoint.Z - BottomCenterPoint.Z;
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
