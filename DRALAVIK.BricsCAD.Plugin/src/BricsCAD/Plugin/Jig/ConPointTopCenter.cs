/*
 * Runs a point drag for picking the top of a support above a pipe centre, keeping the chosen point
 * on the pipe centre's vertical line. StartJig hooks a PointMonitor handler that records the
 * cursor in lastpt, falling back to the object snap point, and shows the height relative to the
 * pipe centre as a tooltip. Sampler compares lastpt before and after acquiring a point and checks
 * the height above the pipe centre against the scaled limits. On success it sets TopCenterPoint
 * and m_SupportEdim. When a drag is accepted, StartJig also keeps the acquired point in
 * m_EnteredPoint.
 */
using System;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using DRALAVIK.BricsCAD.Plugin.Properties;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace DRALAVIK.BricsCAD.Plugin.Jig
{
    public class ConPointTopCenter : Template
    {
        protected internal JigPromptPointOptions jigOpt;
        private readonly double m_Min_Z;
        private readonly double m_Max_Z;
        private int SamplerCallCounter = 0;     // for debugging
        /// <summary>
        /// Only the point monitor handler writes this field; Sampler reads it but never sets it.
        /// </summary>
        private Point3d lastpt = Point3d.Origin;

        public ConPointTopCenter(
            int ConfigNo,
            string PipeKind,
            Document ActiveDoc,
            Editor ActiveEditor,
            DatabaseAccess dba,
            Point3d PipeCenterPt,
            Vector3d SupportOrientation,
            double _PipeDiameter,
            Matrix3d RotMat, 
            double Min_Z, 
            double Max_Z) : base(ConfigNo, PipeKind, ActiveDoc, ActiveEditor, dba)
        {
            // Min_Z and Max_Z are given in millimetres and scaled into drawing units; with a
            // factor of 0.001, a Max_Z of 1500 becomes 1.5.
            m_Min_Z = Min_Z * m_scaleFactor_MM2AcadUnits;
            m_Max_Z = Max_Z * m_scaleFactor_MM2AcadUnits;
            m_JigMessage = Resources.SelectTheBuildingConnectionPointOrientatio1;
            jigOpt = new JigPromptPointOptions(Environment.NewLine + m_JigMessage)
            {
                UserInputControls = UserInputControls.Accept3dCoordinates
            };
            // The X and Y keywords let the user switch the build direction without leaving the
            // drag.
            jigOpt.Keywords.Add("X");
            jigOpt.Keywords.Add("Y");

            m_PipeKind = PipeKind;
            m_RotMat = RotMat;
            m_BuildDir = Vector3d.XAxis;
            m_SupportOri = SupportOrientation;
            m_PipeCenterPoint = PipeCenterPt;
        }

        public bool StartJig()
        {
            // Hook to the PointMonitor event:
            PointMonitorEventHandler eventHandler = new PointMonitorEventHandler(MyPointMonitorEventHandler);
            m_ed.PointMonitor += eventHandler;
            try
            {
                bool returncharacter = false;

                PromptPointResult result;
                // A keyword pick ends Drag after Sampler has switched m_BuildDir, and the loop
                // restarts it. returncharacter turns true only once Drag returns OK, and that
                // result's point is stored in m_EnteredPoint.
                do
                {
                    result = m_ed.Drag(this) as PromptPointResult;
                    if(result.Status == PromptStatus.OK)
                    {
                        m_EnteredPoint = result.Value;
                        returncharacter = true;
                    }
                } while (result.Status == PromptStatus.Keyword);
                return returncharacter;
            }
            catch (Exception e)
            {
                GlobalFunctions.LogAndPrint(e);
                return false;
            }
            finally
            {
                // Unhook from the PointMonitor event:
                m_ed.PointMonitor -= eventHandler;
            }
        }

        /// <summary>
        /// This is the changed points position (by user)
        /// </summary>
        public Point3d TopCenterPoint { get; private set; }

        protected void MyPointMonitorEventHandler(object sender, PointMonitorEventArgs e)
        {
            // Prefers the computed point and otherwise takes the object snap point, so lastpt is
            // overwritten on every monitor event.
            if (e.Context.PointComputed)
                lastpt = e.Context.ComputedPoint;
            else
                lastpt = e.Context.ObjectSnappedPoint;
            
            try
            {
                // Maps a frame at the pipe centre (X along the support orientation, Y horizontal
                // and perpendicular to it, Z up) onto the world frame. The pipe centre therefore
                // becomes the origin, and the Z of the transformed cursor is its height relative
                // to the centre.
                Vector3d crossProduct2 = Vector3d.ZAxis.CrossProduct(m_SupportOri);
                Matrix3d ucsMatrix = Matrix3d.AlignCoordinateSystem(m_PipeCenterPoint, m_SupportOri, crossProduct2,
                    Vector3d.ZAxis, Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
                Point3d value3 = lastpt.TransformBy(ucsMatrix);
                double height = value3.Z;
                string f = "F0";
                // At a scale factor of 1 the height is shown as a whole number, so 1600.4 shows as
                // 1600; at other factors it is shown with three decimals, so 1.6004 shows as
                // 1.600.
                if (m_scaleFactor_MM2AcadUnits == 1)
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
                GlobalFunctions.LogAndPrint($"ConPointTopCenter.Sampler: call counter = {SamplerCallCounter}");

                // The value of lastpt before AcquirePoint; any difference afterwards can only come
                // from the point monitor updating it during acquisition.
                Point3d point3d2 = lastpt;
                PromptPointResult dxfCode4 = prompts.AcquirePoint(jigOpt);
                if (dxfCode4.Status == PromptStatus.Keyword)
                {
                    if (dxfCode4.StringResult == "X")
                        m_BuildDir = Vector3d.XAxis;
                    else if (dxfCode4.StringResult == "Y")
                        m_BuildDir = Vector3d.YAxis;
                    // Returns OK after setting the direction; a keyword not handled above changes
                    // nothing.
                    return SamplerStatus.OK;
                }

                if (dxfCode4.Status == PromptStatus.OK)
                {
                    double dist2 = (point3d2 - lastpt).Length;
                    // Cursor movements under 1e-3 drawing units count as no change.
                    if (dist2 < 1e-3)
                    {
                        return SamplerStatus.NoChange;
                    }

                    try
                    {
                        // This is the height above the pipe centre. A centre at Z 1000 and a
                        // cursor at Z 1600 give 600, which passes only inside the scaled limits; a
                        // cursor below the centre gives a negative value.
                        double num = lastpt.Z - m_PipeCenterPoint.Z;
                        if (!(m_Min_Z <= num && num <= m_Max_Z))
                            return SamplerStatus.NoChange;
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.LogAndPrint(ex);
                        return SamplerStatus.Cancel;
                    }

                    // Only Z comes from the cursor, so the top point stays on the pipe centre's
                    // vertical line, and m_SupportEdim repeats the height that was just tested.
                    TopCenterPoint = new Point3d(m_PipeCenterPoint.X, m_PipeCenterPoint.Y, lastpt.Z);
                    m_SupportEdim = TopCenterPoint.Z - m_PipeCenterPoint.Z;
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
