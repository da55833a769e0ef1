/*
 * Runs an interactive drag in which the user picks the first connection point of a support around
 * a pipe, while a tooltip shows the live height and width. StartJig hooks
 * MyPointMonitorEventHandler into the editor's PointMonitor event and calls Drag on this object,
 * which calls Sampler as the cursor moves. Sampler and the tooltip both express the cursor in a
 * local frame whose origin is the pipe centre, with X along the support orientation, Y as world Z
 * crossed with it, and Z as world Z. Sampler clamps the local offsets to the scaled limits, stores
 * the signed width and the height in inherited fields, and maps the clamped point back to world
 * coordinates as ConPoint1. Typing X or Y, offered only in configuration 4, changes the build
 * direction and makes StartJig drag again.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using DRALAVIK.AutoCAD.Plugin.Properties;
using System;

namespace DRALAVIK.AutoCAD.Plugin.Jig
{
    /// <summary>
    /// Sampler overrides the Template hook that Drag calls in StartJig, and fields such as m_width,
    /// m_SupportEdim and m_scaleFactor_MM2AcadUnits are inherited rather than declared here.
    /// </summary>
    public class ConPoint1_Conf4 : Template
    {
        #region Fields

        /// <summary>
        /// Built once in the constructor and reused by every Sampler call.
        /// </summary>
        protected internal JigPromptPointOptions jigOpt;

        private double m_PipeDiameter;

        /// <summary>
        /// Written by both the point monitor and Sampler, each of which overwrites it before
        /// reading it, so it carries nothing from one to the other.
        /// </summary>
        private Point3d lastpt = Point3d.Origin;
        /// <summary>
        /// Last point Sampler received with status OK, used to skip samples that move less than
        /// 0.001 units; it starts at the origin.
        /// </summary>
        private Point3d m_SampledPt = Point3d.Origin;
        /// <summary>
        /// Limits in drawing units: the Y limits bound the absolute sideways offset from the pipe
        /// centre, the Z limits bound the height relative to it.
        /// </summary>
        private double m_Min_YOffset;
        private double m_Max_YOffset;
        private double m_Min_ZOffset;
        private double m_Max_ZOffset;
        /// <summary>
        /// Counts Sampler calls only for the log line written on each call.
        /// </summary>
        private int SamplerCallCounter = 0;

        #endregion

        #region Constructor

        public ConPoint1_Conf4(int ConfigNo, string PipeKind, Document ActiveDoc, Editor ActiveEditor, DatabaseAccess dba, Point3d PipeCenterPt, Vector3d SupportOrientation, double _PipeDiameter, Matrix3d RotMat, double Min_YOffset, double Max_YOffset, double Min_ZOffset, double Max_ZOffset) : base(ConfigNo, PipeKind, ActiveDoc, ActiveEditor, dba)
        {
            // The limits arrive unscaled and are multiplied by m_scaleFactor_MM2AcadUnits, so with
            // a factor of 1.0 a Min_YOffset of 100 stays 100.
            m_Min_YOffset = Min_YOffset * m_scaleFactor_MM2AcadUnits;
            m_Max_YOffset = Max_YOffset * m_scaleFactor_MM2AcadUnits;

            m_Min_ZOffset = Min_ZOffset * m_scaleFactor_MM2AcadUnits;
            m_Max_ZOffset = Max_ZOffset * m_scaleFactor_MM2AcadUnits;

            if (ConfigNo == 4)
                m_JigMessage = Resources.SelectFirstBuildingConnectionPointOrientat;
            else
                m_JigMessage = Resources.SelectTrapezePoint;

            // Accept3dCoordinates lets typed coordinates keep their Z.
            jigOpt = new JigPromptPointOptions(Environment.NewLine + m_JigMessage)
            {
                Message = Environment.NewLine + m_JigMessage,
                UserInputControls = UserInputControls.Accept3dCoordinates
            };

            if (ConfigNo == 4)
            {
                // These keywords make AcquirePoint return PromptStatus.Keyword, which Sampler
                // turns into a build direction and StartJig into another drag.
                jigOpt.Keywords.Add("X");
                jigOpt.Keywords.Add("Y");
            }

            m_PipeDiameter = _PipeDiameter;

            m_PipeKind = PipeKind;

            m_RotMat = RotMat;

            // Every new instance starts with world X; only the X and Y keywords change it.
            m_BuildDir = Vector3d.XAxis;

            m_SupportOri = SupportOrientation;

            m_PipeCenterPoint = PipeCenterPt;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true once a drag ends with a picked point, which is copied into m_EnteredPoint;
        /// a cancelled drag or a logged exception returns false. Because m_BuildDir is a field, a
        /// direction set by keyword survives into the next pass of the loop.
        /// </summary>
        public bool StartJig()
        {
            PointMonitorEventHandler handler = MyPointMonitorEventHandler;
            // The handler is attached before Drag so the tooltip is live for the whole drag, and
            // the finally block detaches it on every exit path, including exceptions.
            m_ed.PointMonitor += handler;
            try
            {
                bool retVal = false;
                PromptPointResult dr;

                do
                {
                    dr = m_ed.Drag(this) as PromptPointResult;
                    if (dr.Status == PromptStatus.OK)
                    {
                        // For the StartPoint we don't need to handle the
                        // dimensions, just the dragged point.
                        m_EnteredPoint = dr.Value;
                        retVal = true;
                    }
                }
                while (dr.Status == PromptStatus.Keyword);

                return retVal;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
            finally
            {
                m_ed.PointMonitor -= handler;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Build direction last chosen by keyword, world X by default.
        /// </summary>
        public Vector3d ConPtDir
        {
            get { return m_BuildDir; }
        }

        /// <summary>
        /// Signed width of the last accepted sample, negative when the point lies on the negative
        /// local Y side.
        /// </summary>
        public double Width
        {
            get { return m_width; }
        }

        /// <summary>
        /// World position of the last clamped sample; it keeps its default until Sampler accepts a
        /// point.
        /// </summary>
        public Point3d ConPoint1
        {
            get;
            private set;
        }

        #endregion Properties

        #region Private methods

        //called at each screen update/mouse move to show PointMonitorTooltip
        protected void MyPointMonitorEventHandler(object sender, PointMonitorEventArgs e)
        {
            // Without a computed point there is nothing to measure, so no tooltip text is added.
            if (!e.Context.PointComputed) return;

            lastpt = e.Context.ComputedPoint;
            try
            {
                // Sideways axis of the local frame, perpendicular to world Z and to the support
                // orientation.
                var vector3D = Vector3d.ZAxis.CrossProduct(m_SupportOri);

                //es wird ein Matrix3d definiert, welches von der vom Benutzer gewaehlten Einbaurichtung ausgehend die lokalen Achsen definiert
                var dcs_Matrix = Matrix3d.AlignCoordinateSystem(m_PipeCenterPoint, m_SupportOri, vector3D, Vector3d.ZAxis,
                                                            Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);

                var tmppt = lastpt.TransformBy(dcs_Matrix);

                var lHeight = tmppt.Z;
                // The tooltip shows raw cursor values, not the clamped ones Sampler stores, and
                // its width is unsigned: local Y -150 shows 300.
                var lWidth = Math.Abs(tmppt.Y) * 2.0;

                var format = "F0";

                // A factor of exactly 1.0 shows whole numbers; any other factor shows three
                // decimals.
                if (m_scaleFactor_MM2AcadUnits == 1.0)
                {
                    lHeight = Math.Round(lHeight);
                    lWidth = Math.Round(lWidth);
                }
                else
                    format = "F3";

                e.AppendToolTipText(string.Format(Resources.X0Support_information_Height_X1_Width_X2, Environment.NewLine,
                    lHeight.ToString(format), lWidth.ToString(format)));
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        /// <summary>
        /// Returns OK when the preview must be redrawn, NoChange when the cursor barely moved or
        /// the pick is rejected, and Cancel after a logged exception, which ends the drag.
        /// </summary>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            var nextCenterPoint = Point3d.Origin;
            try
            {
                SamplerCallCounter++;
                GlobalFunctions.LogAndPrint(string.Format("ConPoint1_Conf4.Sampler: call counter = {0}", SamplerCallCounter));

                nextCenterPoint = m_SampledPt;

                var result = prompts.AcquirePoint(jigOpt);

                // A keyword changes only m_BuildDir; ConPoint1, the width and the height keep
                // their last values, and any other keyword text changes nothing.
                if (result.Status == PromptStatus.Keyword)
                {
                    if (result.StringResult == "X")
                        m_BuildDir = Vector3d.XAxis;
                    else
                        if (result.StringResult == "Y")
                        m_BuildDir = Vector3d.YAxis;

                    return SamplerStatus.OK;
                }

                if (result.Status == PromptStatus.OK)
                {
                    lastpt = result.Value;
                    if ((nextCenterPoint - lastpt).Length < 0.001)
                        return SamplerStatus.NoChange;
                    // The point is stored before the range test, so a rejected point still becomes
                    // the reference for the next movement test.
                    m_SampledPt = lastpt;

                    Point3d tmpPt1 = Point3d.Origin;
                    try
                    {
                        var vector3D = Vector3d.ZAxis.CrossProduct(m_SupportOri);

                        //es wird ein Matrix3d definiert, welches von der vom Benutzer gewaehlten Einbaurichtung ausgehend die lokalen Achsen definiert
                        var dcs_Matrix = Matrix3d.AlignCoordinateSystem(m_PipeCenterPoint, m_SupportOri, vector3D, Vector3d.ZAxis,
                                                            Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);

                        tmpPt1 = lastpt.TransformBy(dcs_Matrix);

                        GlobalFunctions.LogAndPrint("--------------------------------------------------------------------------------------------------------------------------------------------------");
                        // World and local coordinates are logged divided by the scale factor and
                        // rounded.
                        GlobalFunctions.LogAndPrint(string.Format("lastpt  (x: {0} / Y: {1} / Z: {2} ) = ", Math.Round(lastpt.X / m_scaleFactor_MM2AcadUnits).ToString(), Math.Round(lastpt.Y / m_scaleFactor_MM2AcadUnits).ToString(), Math.Round(lastpt.Z / m_scaleFactor_MM2AcadUnits).ToString()));
                        GlobalFunctions.LogAndPrint(string.Format("ptLocal (x: {0} / Y: {1} / Z: {2} ) = ", Math.Round(tmpPt1.X / m_scaleFactor_MM2AcadUnits).ToString(), Math.Round(tmpPt1.Y / m_scaleFactor_MM2AcadUnits).ToString(), Math.Round(tmpPt1.Z / m_scaleFactor_MM2AcadUnits).ToString()));
                    }
                    catch (Exception lmex)
                    {
                        GlobalFunctions.LogAndPrint(lmex);
                        return SamplerStatus.Cancel;
                    }

                    // A pick is rejected only when both Y and Z are outside their limits; if one
                    // axis is out of range, it is clamped to its nearest limit.
                    var lYoffset = Math.Abs(tmpPt1.Y);
                    if ((lYoffset < m_Min_YOffset || m_Max_YOffset < lYoffset)
                        && (tmpPt1.Z < m_Min_ZOffset || m_Max_ZOffset < tmpPt1.Z))
                        return SamplerStatus.NoChange;

                    // Clamping keeps the sign of local Y. With Y limits 100..400 and Z limits
                    // 0..1000, local (x, -500, 300) has Y out and Z in, so it becomes (x, -400,
                    // 300) and the width -800.
                    lYoffset = Math.Min(Math.Max(lYoffset, m_Min_YOffset), m_Max_YOffset);
                    tmpPt1 = new Point3d(tmpPt1.X, tmpPt1.Y < 0 ? -lYoffset : lYoffset,
                        Math.Min(Math.Max(tmpPt1.Z, m_Min_ZOffset), m_Max_ZOffset));

                    // The width is twice the signed local Y, so Y = -150 gives -300.
                    if (m_Min_YOffset <= lYoffset && lYoffset <= m_Max_YOffset)
                        m_width = tmpPt1.Y * 2;

                    // After clamping, this test and the width test above hold whenever each
                    // minimum does not exceed its maximum, so both values are updated on every
                    // accepted point.
                    if (m_Min_ZOffset <= tmpPt1.Z && tmpPt1.Z <= m_Max_ZOffset)
                        m_SupportEdim = tmpPt1.Z;                        //Hoehe Unterkante Konsole firstConsole

                    // Dropping local X puts the point in the plane through the pipe centre
                    // perpendicular to the support orientation.
                    tmpPt1 = new Point3d(0, tmpPt1.Y, tmpPt1.Z);
                    // The matrix built from this axis is the inverse of the frame matrix above and
                    // maps local coordinates back into world coordinates.
                    var UtilityVec3d = Vector3d.ZAxis.CrossProduct(m_SupportOri);

                    //Hier die gefundenen Koordinaten bzgl. des vom Benutzer gewaehlten Koordinatensystems berechnen
                    var matrix3d_DG = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                                                        m_PipeCenterPoint, m_SupportOri, UtilityVec3d, Vector3d.ZAxis);

                    // Returning OK makes the jig redraw with the new ConPoint1.
                    ConPoint1 = tmpPt1.TransformBy(matrix3d_DG);
                    return SamplerStatus.OK;
                }
                else
                    return SamplerStatus.NoChange;

            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return SamplerStatus.Cancel;
            }
        }

        #endregion Private methods
    }
}
