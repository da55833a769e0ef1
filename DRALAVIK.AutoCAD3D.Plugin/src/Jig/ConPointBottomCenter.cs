/*
 * Drags a point to fix the bottom centre of a building connection below a pipe: the user picks a
 * height, and the stored point keeps the pipe centre's X and Y. StartJig attaches a point monitor
 * and calls Drag repeatedly while keyword input arrives. The monitor shows the cursor's height
 * relative to the pipe centre in a tooltip. Sampler accepts a pick only when its drop below the
 * pipe centre lies within the scaled limits, then sets BottomCenterPoint and the support
 * dimension. Both write the shared lastpt field.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace DRALAVIK.AutoCAD.Plugin.Jig
{
    public class ConPointBottomCenter : Template
    {
        /// <summary>
        /// Built once in the constructor and reused by each Sampler call; its X and Y keywords
        /// switch the build direction.
        /// </summary>
        protected internal JigPromptPointOptions jigOpt;
        private Point3d lastpt = Point3d.Origin;
        /// <summary>
        /// Point stored by the previous Sampler call, used to detect whether the cursor has moved.
        /// </summary>
        private Point3d m_samplerPt = Point3d.Origin;
        private double m_max_z;
        private double m_min_z;
        private double m_PipeDiameter;
        private int SamplerCallCounter = 0;

        public ConPointBottomCenter(int
                                        ConfigNo,
                                    string
                                        PipeKind,
                                    Autodesk.AutoCAD.ApplicationServices.Document
                                        ActiveDoc,
                                    Editor
                                        ActiveEditor,
                                    DatabaseAccess
                                        dba,
                                    Point3d
                                        PipeCenterPt,
                                    Vector3d
                                        SupportOrientation,
                                    double
                                        _PipeDiameter,
                                    Matrix3d
                                        RotMat,
                                    double
                                        min_Z,
                                    double
                                        max_Z) : base(ConfigNo,
                                                      PipeKind,
                                                      ActiveDoc,
                                                      ActiveEditor,
                                                      dba)
        {
            // Limits come in millimetres and are converted to drawing units so Sampler can compare
            // them directly with coordinate differences; 150 with a factor of 0.001 becomes 0.15.
            m_max_z = max_Z * m_scaleFactor_MM2AcadUnits;
            m_min_z = min_Z * m_scaleFactor_MM2AcadUnits;

            m_JigMessage =
                Properties.Resources
                    .SelectTheBuildingConnectionPointOrientatio;

            jigOpt = new JigPromptPointOptions();
            jigOpt.Message = Environment.NewLine + m_JigMessage;
            jigOpt.UserInputControls = UserInputControls.Accept3dCoordinates;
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
            // Kept in a local so that the finally block removes the same delegate instance it
            // added.
            PointMonitorEventHandler pme = MyPointMonitorEventHandler;
            m_ed.PointMonitor += pme;

            try
            {
                bool _WishToExitNoUndo = false;
                PromptPointResult ppr;
                // While Drag returns Keyword status, as after an X or Y entry, the drag restarts
                // so picking continues after a direction switch.
                do
                {
                    ppr = m_ed.Drag(this) as PromptPointResult;
                    if (ppr.Status == PromptStatus.OK)
                    {
                        _WishToExitNoUndo = true;
                        break;
                    }
                } while (ppr.Status == PromptStatus.Keyword);

                // True only for an accepted point; cancel or any other status gives false.
                return _WishToExitNoUndo;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
            finally
            {
                // Runs even after an exception, so the monitor is always detached when the jig
                // ends.
                m_ed.PointMonitor -= pme;
            }
        }

        /// <summary>
        /// Assigned only for picks inside the height range, so it keeps the last valid value when
        /// later picks are rejected.
        /// </summary>
        public Point3d BottomCenterPoint { get; private set; }

        protected void MyPointMonitorEventHandler(object sender,
                                                  PointMonitorEventArgs e)
        {
            if (!e.Context.PointComputed)
                return;

            lastpt = e.Context.ComputedPoint;

            try
            {
                // For a horizontal support orientation this is the horizontal axis perpendicular
                // to it.
                Vector3d NewX_Vect = Vector3d.ZAxis.CrossProduct(m_SupportOri);

                // Maps the frame centred on the pipe, with the support orientation as X, onto the
                // world frame, so a transformed world point gives coordinates relative to the pipe
                // centre; for a horizontal unit orientation pt.Z is cursor Z minus centre Z, e.g.
                // centre 1000 and cursor 700 give -300.
                Matrix3d ucsMatrix = Matrix3d.AlignCoordinateSystem(m_PipeCenterPoint,
                                                                    m_SupportOri,
                                                                    NewX_Vect,
                                                                    Vector3d.ZAxis,
                                                                    Point3d.Origin,
                                                                    Vector3d.XAxis,
                                                                    Vector3d.YAxis,
                                                                    Vector3d.ZAxis);
                Point3d pt = lastpt.TransformBy(ucsMatrix);

                double h = pt.Z;
                string _format = "F0";
                // A factor of 1 means drawing units are millimetres, so a whole number is shown;
                // otherwise three decimals are kept.
                if (m_scaleFactor_MM2AcadUnits == 1)
                {
                    h = Math.Round(h);
                }
                else
                {
                    _format = "F3";
                }

                string _message =
                    string.Format(
                        Properties.Resources
                            .X0Support_information_Height_X1,
                        Environment.NewLine,
                        h.ToString(_format));
                // Adds the height to the cursor tooltip; any failure in building it is only
                // logged, so the drag continues.
                e.AppendToolTipText(_message);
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
                GlobalFunctions.LogAndPrint(
                                            $"{nameof(ConPointBottomCenter)}.{nameof(Sampler)}: call counter = {SamplerCallCounter}");
                // curpt holds the point acquired on the previous call, so that a change in the
                // acquired point can be detected.
                Point3d curpt = m_samplerPt;

                PromptPointResult res = prompts.AcquirePoint(jigOpt);

                // Deal with keyword input
                if (res.Status == PromptStatus.Keyword)
                {
                    if (res.StringResult == "X")
                        m_BuildDir = Vector3d.XAxis;
                    else if (res.StringResult == "Y")
                        m_BuildDir = Vector3d.YAxis;

                    return SamplerStatus.OK;
                }

                // Deal with cursor input
                if (res.Status == PromptStatus.OK)
                {
                    // Stored before the movement test, so the next call compares against this pick
                    // even if it is rejected below.
                    m_samplerPt = res.Value;
                    lastpt = res.Value;
                    // Moves under 0.001 drawing units count as no movement.
                    if ((curpt - lastpt).Length < 0.001)
                    {
                        return SamplerStatus.NoChange;
                    }

                    //====================================================================================
                    // Do some checks and complete wishconnectionpt values:
                    try
                    {
                        //===================
                        // CHECK (for Z dir): 
                        double _dist = m_PipeCenterPoint.Z - lastpt.Z;

                        // _dist is how far the pick lies below the pipe centre: centre Z 5.0 and
                        // pick Z 4.2 give 0.8, which is accepted only between m_min_z and m_max_z
                        // inclusive; a pick above the centre gives a negative value.
                        if ((m_min_z > _dist) || (_dist > m_max_z))
                        {
                            return SamplerStatus.NoChange;
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.LogAndPrint(ex);
                        return SamplerStatus.Cancel;
                    }

                    //==========================================================
                    // COMPLETE WISHCONNECTION POINT X,Y-VALUES, SET EDIM
                    BottomCenterPoint = new
                                            Point3d(m_PipeCenterPoint.X,
                                                    m_PipeCenterPoint.Y,
                                                    lastpt.Z);
                    // Equals the _dist just checked, the vertical distance from the pipe centre
                    // down to the bottom point.
                    m_SupportEdim = (m_PipeCenterPoint.Z - BottomCenterPoint.Z);
                }

                return SamplerStatus.NoChange;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                // Any unexpected failure is logged and cancels the drag.
                return SamplerStatus.Cancel;
            }
        }
    }
}
