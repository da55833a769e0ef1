/*
 * Runs a point drag for picking the top of a support above a pipe centre, measuring the height in
 * the active viewport's UCS rather than in world Z. No point monitor is used: Sampler takes the
 * acquired point directly, stores it in lastpt, and converts both it and the pipe centre into UCS
 * coordinates. It then checks their height difference against the scaled limits; when it fits, it
 * sets TopCenterPoint, back in world coordinates, together with m_SupportEdim. StartJig repeats
 * the drag while the X or Y keyword is picked and keeps an accepted point in m_EnteredPoint.
 */
using System;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using DRALAVIK.BricsCAD.Plugin.Properties;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace DRALAVIK.BricsCAD.Plugin.Jig
{
    public class ConPointTopCenter_Conf5 : Template
    {
        protected internal JigPromptPointOptions jigOpt;
        private readonly double m_Min_Z;
        private readonly double m_Max_Z;
        private int SamplerCallCounter = 0;     // for debugging
        /// <summary>
        /// Previous acquired point, set inside Sampler. Because it starts at the origin, a first
        /// point within 1e-3 of the origin is treated as no movement.
        /// </summary>
        private Point3d lastpt = Point3d.Origin;

        public ConPointTopCenter_Conf5(
            int ConfigNo,
            string PipeKind,
            Document ActiveDoc,
            Editor ActiveEditor,
            DatabaseAccess dba,
            Point3d PipeCenterPt,
            Vector3d SupportOrientation,
            double _PipeDiameter,
            Matrix3d RotMat, 
            double TrapezeZoffset, 
            double Width, 
            double Min_Z, 
            double Max_Z) : base(ConfigNo, PipeKind, ActiveDoc, ActiveEditor, dba)
        {
            // The limits are scaled from millimetres to drawing units, while Width and
            // TrapezeZoffset are stored unchanged.
            m_Min_Z = Min_Z * m_scaleFactor_MM2AcadUnits;
            m_Max_Z = Max_Z * m_scaleFactor_MM2AcadUnits;
            m_width = Width;
            m_JigMessage = Resources.SelectTheBuildingConnectionPointOrientatio2;
            
            jigOpt = new JigPromptPointOptions(Environment.NewLine + m_JigMessage)
            {
                UserInputControls = UserInputControls.Accept3dCoordinates
            };
            jigOpt.Keywords.Add("X");
            jigOpt.Keywords.Add("Y");

            m_PipeKind = PipeKind;
            m_RotMat = RotMat;
            m_BuildDir = Vector3d.XAxis;
            m_SupportOri = SupportOrientation;
            m_PipeCenterPoint = PipeCenterPt;
            m_Trapeze2zOffset = TrapezeZoffset;
        }

        public bool StartJig()
        {
            try
            {
                bool returncharacter = false;

                PromptPointResult result;
                // A keyword pick ends Drag after Sampler has switched m_BuildDir, so the drag
                // restarts; only an OK result sets m_EnteredPoint and returns true.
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
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
        }

        /// <summary>
        /// This is the changed points position (by user)
        /// </summary>
        public Point3d TopCenterPoint { get; private set; }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            try
            {
                SamplerCallCounter++;
                GlobalFunctions.LogAndPrint($"ConPointTopCenter_Conf5.Sampler: call counter = {SamplerCallCounter}");

                PromptPointResult dxfCode4 = prompts.AcquirePoint(jigOpt);
                if (dxfCode4.Status == PromptStatus.Keyword)
                {
                    if (dxfCode4.StringResult == "X")
                        m_BuildDir = Vector3d.XAxis;
                    else if (dxfCode4.StringResult == "Y")
                        m_BuildDir = Vector3d.YAxis;
                    return SamplerStatus.OK;
                }

                if (dxfCode4.Status == PromptStatus.OK)
                {
                    // The new point is compared with the previous acquired value; moves under 1e-3
                    // units are ignored and do not update lastpt.
                    double dist2 = (lastpt - dxfCode4.Value).Length;
                    if (dist2 < 1e-3)
                    {
                        return SamplerStatus.NoChange;
                    }
                    // lastpt is stored only after the move test, so the next call measures from
                    // the last point that passed it, even if the height check below rejects this
                    // one.
                    lastpt = dxfCode4.Value;

                    Point3d point3d1;
                    Point3d pipePt;
                    Matrix3d matrix3d;
                    try
                    {
                        ObjectId activeViewportId = m_ed.ActiveViewportId;
                        // If the active viewport object is not a ViewportTableRecord, the as cast
                        // yields null, reading Ucs throws, and the catch below cancels the drag.
                        using (ViewportTableRecord viewportTableRecord = m_Dba.GetObject(activeViewportId, OpenMode.ForRead) as ViewportTableRecord)
                        {
                            // Converts the acquired point and the pipe centre into the active
                            // viewport UCS so the height is measured against that UCS Z rather
                            // than world Z.
                            matrix3d = Matrix3d.AlignCoordinateSystem(viewportTableRecord.Ucs.Origin, viewportTableRecord.Ucs.Xaxis, viewportTableRecord.Ucs.Yaxis, viewportTableRecord.Ucs.Zaxis, Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
                            point3d1 = lastpt.TransformBy(matrix3d);
                            pipePt = m_PipeCenterPoint.TransformBy(matrix3d);

                            // For example, with a UCS whose Z is world Z, a pipe centre at Z 1000
                            // and a point at Z 1600 give a height of 600, which is accepted only
                            // within the scaled limits.
                            double dist = point3d1.Z - pipePt.Z;
                            if (!(m_Min_Z <= dist && dist <= m_Max_Z))
                                return SamplerStatus.NoChange;
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.LogAndPrint(ex);
                        // A failure while reading the viewport cancels the whole drag rather than
                        // skipping one sample.
                        return SamplerStatus.Cancel;
                    }

                    // Built in the UCS above the pipe centre, then taken back to world.
                    TopCenterPoint = new Point3d(pipePt.X, pipePt.Y, point3d1.Z).TransformBy(matrix3d.Inverse());
                    // Equal to the height tested above, in drawing units.
                    m_SupportEdim = point3d1.Z - pipePt.Z;
                    return SamplerStatus.OK;
                }
                // Statuses other than Keyword and OK leave the preview unchanged.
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
