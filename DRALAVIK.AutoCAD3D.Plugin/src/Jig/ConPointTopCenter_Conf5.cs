/*
 * Runs a drag jig that picks a connection point straight along the active UCS Z axis from the pipe
 * centre. The constructor scales the height limits, builds a prompt with X and Y keywords and
 * stores the pipe geometry. StartJig calls Drag until a point is picked or a status other than a
 * keyword ends it. Sampler switches the build direction on a keyword. For a picked point it
 * converts both the cursor and the pipe centre into the viewport UCS and rejects heights outside
 * the limits. Otherwise it sets TopCenterPoint and m_SupportEdim.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace DRALAVIK.AutoCAD.Plugin.Jig
{
    /// <summary>
    /// Variant of the top connection-point jig that also stores a width and a trapeze Z offset, and
    /// reads Z in the active viewport's UCS.
    /// </summary>
    public class ConPointTopCenter_Conf5 : Template
    {
        protected internal JigPromptPointOptions jigOpt;
        /// <summary>
        /// Starts at the origin, so a first acquired point within 0.001 of the world origin counts
        /// as no movement and returns NoChange.
        /// </summary>
        private Point3d lastpt = Point3d.Origin;
        /// <summary>
        /// Upper bound, inclusive, on the UCS Z distance from the pipe centre to the cursor, in
        /// drawing units.
        /// </summary>
        private double m_Max_Z;
        /// <summary>
        /// Lower bound, inclusive; with a scale of 1, Min_Z 100 and Max_Z 500, a distance of 50 is
        /// refused and 300 is accepted.
        /// </summary>
        private double m_Min_Z;
        private double m_PipeDiameter;
        /// <summary>
        /// Only feeds the log line written on each Sampler call.
        /// </summary>
        private int SamplerCallCounter = 0;

        /// <summary>
        /// The base constructor runs before this body, so m_scaleFactor_MM2AcadUnits is read only
        /// after the base has been set up.
        /// </summary>
        public ConPointTopCenter_Conf5(int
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
                                           TrapezeZoffset,
                                       double
                                           Width,
                                       double
                                           Min_Z,
                                       double
                                           Max_Z) : base(ConfigNo,
                                                         PipeKind,
                                                         ActiveDoc,
                                                         ActiveEditor,
                                                         dba)
        {
            // Z limits are scaled to drawing units; the width is stored unscaled.
            m_Min_Z = Min_Z * m_scaleFactor_MM2AcadUnits;
            m_Max_Z = Max_Z * m_scaleFactor_MM2AcadUnits;
            m_width = Width;

            m_JigMessage =
                Properties.Resources
                    .SelectTheBuildingConnectionPointOrientatio2;
            jigOpt = new JigPromptPointOptions(Environment.NewLine + m_JigMessage);
            jigOpt.UserInputControls = UserInputControls.Accept3dCoordinates;
            // Unlike the config 4 jigs, the X and Y keywords are always added here.
            jigOpt.Keywords.Add("X");
            jigOpt.Keywords.Add("Y");

            m_PipeDiameter = _PipeDiameter;
            m_PipeKind = PipeKind;
            m_RotMat = RotMat;
            m_BuildDir = Vector3d.XAxis;
            m_SupportOri = SupportOrientation;
            m_PipeCenterPoint = PipeCenterPt;
            // Stored as passed, without the millimetre scaling applied to the Z limits.
            m_Trapeze2zOffset = TrapezeZoffset;
        }

        public bool StartJig()
        {
            try
            {
                // Stays false on cancel or on any status that is neither OK nor a keyword.
                bool _WishToExitNoUndo = false;
                PromptPointResult ppr;
                // A keyword restarts the drag; only OK stores the point and returns true.
                do
                {
                    ppr = m_ed.Drag(this) as PromptPointResult;
                    if (ppr.Status == PromptStatus.OK)
                    {
                        m_EnteredPoint = ppr.Value;
                        _WishToExitNoUndo = true;
                        // Leaves the loop at once, so the while test is reached only after non-OK
                        // results.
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
        }

        /// <summary>
        /// World coordinates; keeps its default until Sampler accepts a point.
        /// </summary>
        public Point3d TopCenterPoint { get; private set; }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            try
            {
                SamplerCallCounter++;
                GlobalFunctions.LogAndPrint(
                                            $"{nameof(ConPointTopCenter_Conf5)}.{nameof(Sampler)}: call counter = {SamplerCallCounter}");

                #region AcquirePoint:

                PromptPointResult res = prompts.AcquirePoint(jigOpt);
                if (res.Status == PromptStatus.Keyword)
                {
                    if (res.StringResult == "X")
                        m_BuildDir = Vector3d.XAxis;
                    else if (res.StringResult == "Y")
                        m_BuildDir = Vector3d.YAxis;

                    // OK lets the drag redraw with the new build direction even though no point
                    // was taken.
                    return SamplerStatus.OK;
                }

                #endregion

                #region acquire and convert, check value:

                if (res.Status == PromptStatus.OK)
                {
                    // lastpt is updated here from the acquired point because this jig has no point
                    // monitor.
                    Vector3d diffVect = lastpt - res.Value;
                    // Movement is measured against the last accepted cursor point, so tiny jitter
                    // does not redraw the preview.
                    if (diffVect.Length < 0.001)
                    {
                        return SamplerStatus.NoChange;
                    }

                    lastpt = res.Value;

                    Point3d pt;
                    Point3d pipePt;
                    Matrix3d ucsMatrix;
                    try
                    {
                        // The viewport is read on every sample, so a UCS change made during the
                        // drag is used at the next sample.
                        ObjectId Viewport_VPId = m_ed.ActiveViewportId;
                        // The record is opened read-only and disposed at the end of the using
                        // block.
                        using (ViewportTableRecord Viewport_Record = this.m_Dba.GetObject(Viewport_VPId,
                                                                                         OpenMode
                                                                                             .ForRead) as
                                   ViewportTableRecord)
                        {
                            // Maps world coordinates into the active viewport UCS so the check
                            // uses the height the user sees in that UCS.
                            ucsMatrix = Matrix3d.AlignCoordinateSystem(Point3d.Origin,
                                                                                Vector3d.XAxis,
                                                                                Vector3d.YAxis,
                                                                                Vector3d.ZAxis, Viewport_Record.Ucs.Origin,
                                                                                Viewport_Record.Ucs.Xaxis,
                                                                                Viewport_Record.Ucs.Yaxis,
                                                                                Viewport_Record.Ucs.Zaxis).Inverse();
                            pt = lastpt.TransformBy(ucsMatrix);
                            pipePt = m_PipeCenterPoint.TransformBy(ucsMatrix);

                            //CHECK (for Z dir):
                            double _dist = pt.Z - pipePt.Z;
                            // Example: pipe centre at UCS Z 0, cursor at UCS Z 600 and m_Max_Z 500
                            // gives a distance of 600, so the sample is refused and the previous
                            // preview stays.
                            if ((m_Min_Z > _dist) || (_dist > m_Max_Z))
                                return SamplerStatus.NoChange;
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.LogAndPrint(ex);
                        return SamplerStatus.Cancel;
                    }

                    #endregion

                    // Keeps the pipe centre's UCS X and Y and takes only the cursor's UCS Z; for
                    // example, pipe at (10, 20, 0) and cursor at (55, 7, 300) give UCS (10, 20,
                    // 300), which the inverse matrix maps back to world coordinates.
                    TopCenterPoint = new Point3d(pipePt.X, pipePt.Y,
                                                 pt.Z).TransformBy(ucsMatrix.Inverse());
                    // Length is the height from pipe centre to the connection point, using the UCS
                    // Z.
                    m_SupportEdim = (pt.Z - pipePt.Z);

                    return SamplerStatus.OK;
                }

                // Every other status, including cancel, yields NoChange here rather than ending
                // the drag.
                return SamplerStatus.NoChange;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                // Any error outside the inner block is logged and cancels the drag.
                return SamplerStatus.Cancel;
            }
        }
    }
}
