/*
 * Runs an AutoCAD drag jig that lets the user pick a connection point above a pipe, keeping the
 * pipe centre's X and Y and taking only a height. StartJig attaches a point monitor and then
 * repeats Drag for as long as the X or Y keywords switch the build direction. The monitor writes
 * the cursor position into lastpt and shows the height relative to the pipe centre as a tooltip.
 * Sampler detects cursor movement and checks the height held in lastpt against the scaled limits.
 * It sets TopCenterPoint and m_SupportEdim only when that height lies within them.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace DRALAVIK.AutoCAD.Plugin.Jig
{
    /// <summary>
    /// Jig for picking a building connection point above the pipe; the chosen point keeps the
    /// pipe's X and Y and takes only the cursor's Z.
    /// </summary>
    public class ConPointTopCenter : Template
    {
        protected internal JigPromptPointOptions jigOpt;
        /// <summary>
        /// Written by the point monitor on every cursor move and read by Sampler, so the range
        /// check and the resulting point use the monitor's latest position.
        /// </summary>
        private Point3d lastpt = Point3d.Origin;
        /// <summary>
        /// Null until the first cursor sample, so the first sample is never filtered out as
        /// unchanged.
        /// </summary>
        private Point3d? m_SampledPt;
        private double m_Max_Z;
        private double m_Min_Z;
        private double m_PipeDiameter;
        /// <summary>
        /// Counts Sampler calls for the log line written on each call.
        /// </summary>
        private int SamplerCallCounter = 0;

        public ConPointTopCenter(int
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
                                     Min_Z,
                                 double
                                     Max_Z) : base(ConfigNo,
                                                   PipeKind,
                                                   ActiveDoc,
                                                   ActiveEditor,
                                                   dba)
        {
            // Limits are scaled from millimetres to drawing units before they are compared with Z
            // differences.
            m_Min_Z = Min_Z * m_scaleFactor_MM2AcadUnits;
            m_Max_Z = Max_Z * m_scaleFactor_MM2AcadUnits;

            m_JigMessage =
                Properties.Resources
                    .SelectTheBuildingConnectionPointOrientatio1;
            jigOpt = new JigPromptPointOptions(Environment.NewLine + m_JigMessage);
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

        /// <summary>
        /// Returns true only when a point is accepted. Cancel, any other status or an exception
        /// gives false; after true, TopCenterPoint holds the last in-range sample.
        /// </summary>
        public bool StartJig()
        {
            PointMonitorEventHandler pme = MyPointMonitorEventHandler;
            // The monitor is attached only while dragging; finally detaches it in every outcome.
            m_ed.PointMonitor += pme;

            try
            {
                bool _WishToExitNoUndo = false;
                PromptPointResult ppr;
                do
                {
                    // Sampler's keyword branch returns OK after setting m_BuildDir, and Drag then
                    // ends with status Keyword. The loop therefore starts a fresh drag that keeps
                    // the new direction.
                    ppr = m_ed.Drag(this) as PromptPointResult;
                    if (ppr.Status == PromptStatus.OK)
                    {
                        // The accepted point is kept for callers in addition to TopCenterPoint.
                        m_EnteredPoint = ppr.Value;
                        _WishToExitNoUndo = true;
                        break;
                    }
                } while (ppr.Status == PromptStatus.Keyword);

                return _WishToExitNoUndo;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
            finally
            {
                m_ed.PointMonitor -= pme;
            }
        }

        /// <summary>
        /// Keeps its default (0,0,0) until a sample passes the range check; later out-of-range
        /// samples leave the last valid value unchanged.
        /// </summary>
        public Point3d TopCenterPoint { get; private set; }

        protected void MyPointMonitorEventHandler(object sender,
                                                  PointMonitorEventArgs e)
        {
            // When no point is computed the object-snapped point is used, so the tooltip also
            // follows snaps.
            if (e.Context.PointComputed)
            {
                lastpt = e.Context.ComputedPoint;
            }
            else
            {
                lastpt = e.Context.ObjectSnappedPoint;
            }

            try
            {
                // World Z crossed with the support orientation yields a horizontal axis at right
                // angles to the support. An orientation parallel to Z makes this a zero vector.
                Vector3d NewX_Vect = Vector3d.ZAxis.CrossProduct(m_SupportOri);

                // Places the origin at the pipe centre so the transformed Z reads as height above
                // it.
                Matrix3d ucsMatrix = Matrix3d.AlignCoordinateSystem(m_PipeCenterPoint,
                                                                    m_SupportOri,
                                                                    NewX_Vect,
                                                                    Vector3d.ZAxis,
                                                                    Point3d.Origin,
                                                                    Vector3d.XAxis,
                                                                    Vector3d.YAxis,
                                                                    Vector3d.ZAxis);
                Point3d pt = lastpt.TransformBy(ucsMatrix);

                // Example at scale 1: a height of 123.6 is rounded to 124 and shown as "124". With
                // any other factor the unrounded value is shown with three decimals.
                double h = pt.Z;
                string _format = "F0";
                // Whole millimetres are shown at scale 1; other units show three decimals.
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
                e.AppendToolTipText(_message);
            }
            catch (Exception ex)
            {
                // Errors here are only logged, so the drag carries on without the height text.
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            try
            {
                SamplerCallCounter++;
                GlobalFunctions.LogAndPrint(
                                            $"{nameof(ConPointTopCenter)}.{nameof(Sampler)}: call counter = {SamplerCallCounter}");
                Point3d curpt = lastpt;

                // The options carry the X and Y keywords and accept 3D coordinates, so a typed
                // point with its own Z can be acquired.
                PromptPointResult res = prompts.AcquirePoint(jigOpt);

                // Deal with keyword input
                if (res.Status == PromptStatus.Keyword)
                {
                    // Only X and Y are registered keywords. The chosen axis stays in m_BuildDir
                    // for the rest of this drag and across restarted drags on the same instance.
                    if (res.StringResult == "X")
                        m_BuildDir = Vector3d.XAxis;
                    else if (res.StringResult == "Y")
                        m_BuildDir = Vector3d.YAxis;

                    return SamplerStatus.OK;
                }

                // Deal with cursor input
                if (res.Status == PromptStatus.OK)
                {
                    // The acquired value only decides whether the cursor moved; the height checked
                    // below is taken from lastpt.
                    curpt = res.Value;
                    // Movements under 0.001 units are treated as no change.
                    if (m_SampledPt.HasValue && (curpt - m_SampledPt.Value).Length < 0.001)
                    {
                        return SamplerStatus.NoChange;
                    }
                    // Stored before the range check, so an out-of-range point still serves as the
                    // reference for the next movement test.
                    m_SampledPt = curpt;

                    //====================================================================================
                    // Do some checks and complete wishconnectionpt values:

                    try
                    {
                        //===================
                        // CHECK (for Z dir): 
                        double _dist = lastpt.Z - m_PipeCenterPoint.Z;

                        // Out-of-range points leave the previous TopCenterPoint and length in
                        // place.
                        if ((m_Min_Z > _dist) || (_dist > m_Max_Z))
                        {
                            // Example at scale 1 with limits 50 and 500 and pipe centre Z 1000:
                            // lastpt.Z 1600 gives _dist 600, which exceeds 500, so nothing is
                            // updated.
                            return SamplerStatus.NoChange;
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.LogAndPrint(ex);
                        // Cancel ends the drag, so the loop in StartJig stops and it returns
                        // false.
                        return SamplerStatus.Cancel;
                    }

                    //==========================================================
                    // COMPLETE WISHCONNECTION POINT X,Y-VALUES, SET EDIM
                    TopCenterPoint = new
                                         Point3d(m_PipeCenterPoint.X,
                                                 m_PipeCenterPoint.Y,
                                                 lastpt.Z);
                    // Support length is the rise from the pipe centre to the connection point.
                    m_SupportEdim = (TopCenterPoint.Z - m_PipeCenterPoint.Z);
                    // Example: lastpt.Z 1300 gives _dist 300, so TopCenterPoint becomes (pipe X,
                    // pipe Y, 1300) and m_SupportEdim becomes 300. OK tells the jig the point has
                    // changed.
                    return SamplerStatus.OK;
                }

                // Acquisition statuses other than Keyword and OK report no change from this
                // method.
                return SamplerStatus.NoChange;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                // A failure anywhere in sampling is logged and cancels the drag.
                return SamplerStatus.Cancel;
            }
        }
    }
}
