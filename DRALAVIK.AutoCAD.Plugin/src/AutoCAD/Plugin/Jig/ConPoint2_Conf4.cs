/*
 * Runs the drag that places the second connection point of a support, on the opposite side of the
 * pipe centre from the first. The constructor receives the first point and the width and height
 * chosen earlier, and StartJig, MyPointMonitorEventHandler and Sampler follow the same flow as the
 * first-point jig. The tooltip shows the fixed first height and width next to the live second
 * height. Sampler accepts only cursor heights inside the Z limits, stores the height in
 * m_SupportEdim2, and builds ConPoint2 from the first point's negated sideways offset and the new
 * height, so only the height follows the cursor.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using DRALAVIK.AutoCAD.Plugin.Properties;
using System;

namespace DRALAVIK.AutoCAD.Plugin.Jig
{
    public class ConPoint2_Conf4 : Template
    {
        #region Fields

        protected internal JigPromptPointOptions jigOpt;

        private double m_PipeDiameter;

        private Point3d lastpt = Point3d.Origin;
        /// <summary>
        /// Nullable so that the first sample is always processed; later samples within 0.001 of the
        /// last OK point are skipped.
        /// </summary>
        private Point3d? m_PrevSampledPt;
        /// <summary>
        /// First connection point in world coordinates; only its local Y is used, to place the
        /// second point.
        /// </summary>
        private Point3d m_ConPt1;

        private double m_Min_ZOffset;
        private double m_Max_ZOffset;

        private int SamplerCallCounter = 0;

        #endregion

        #region Constructor

        public ConPoint2_Conf4(int ConfigNo, string PipeKind, Autodesk.AutoCAD.ApplicationServices.Document ActiveDoc, Editor ActiveEditor, DatabaseAccess dba, Point3d PipeCenterPt, Point3d ConPt1, Vector3d SupportOrientation, double _PipeDiameter, Matrix3d RotMat, double Width, double Min_ZOffset, double Max_ZOffset, double SupportEdim1) : base(ConfigNo, PipeKind, ActiveDoc, ActiveEditor, dba)
        {
            // SupportEdim1 and Width are multiplied by the scale factor like the Z limits, so they
            // are expected in the same unit as those limits.
            m_SupportEdim = SupportEdim1 * m_scaleFactor_MM2AcadUnits;

            m_Min_ZOffset = Min_ZOffset * m_scaleFactor_MM2AcadUnits;
            m_Max_ZOffset = Max_ZOffset * m_scaleFactor_MM2AcadUnits;

            m_width = Width * m_scaleFactor_MM2AcadUnits;

            if (ConfigNo == 4)
                m_JigMessage = Resources.SelectSecondBuildingConnectionPoint;
            else
                m_JigMessage = Resources.SelectTrapezePoint1;

            jigOpt = new JigPromptPointOptions
            {
                Message = Environment.NewLine + m_JigMessage,
                UserInputControls = UserInputControls.Accept3dCoordinates
            };

            // Only configuration 4 offers the X and Y keywords.
            if (ConfigNo == 4)
            {
                jigOpt.Keywords.Add("X");
                jigOpt.Keywords.Add("Y");
            }

            m_PipeDiameter = _PipeDiameter;

            m_PipeKind = PipeKind;

            m_RotMat = RotMat;

            m_BuildDir = Vector3d.XAxis;

            m_SupportOri = SupportOrientation;

            m_PipeCenterPoint = PipeCenterPt;

            m_ConPt1 = ConPt1;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true once a point is picked and false on cancel or a logged exception; each
        /// keyword result starts another drag that keeps the changed m_BuildDir.
        /// </summary>
        public bool StartJig()
        {
            PointMonitorEventHandler handler = MyPointMonitorEventHandler;
            m_ed.PointMonitor += handler;
            try
            {
                var retVal = false;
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
                while (dr!.Status == PromptStatus.Keyword);

                return retVal;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
            finally
            {
                // Detaching in finally stops the tooltip on every exit path.
                m_ed.PointMonitor -= handler;
            }
        }

        #endregion

        #region Properties

        public Vector3d ConPtDir
        {
            get { return m_BuildDir; }
        }

        /// <summary>
        /// World point built by the last accepted sample; it keeps its default until one is
        /// accepted.
        /// </summary>
        public Point3d ConPoint2
        {
            get;
            private set;
        }

        #endregion Properties

        #region Private methods

        //called at each screen update/mouse move to show PointMonitorTooltip
        protected void MyPointMonitorEventHandler(object sender, PointMonitorEventArgs e)
        {
            if (!e.Context.PointComputed) return;

            lastpt = e.Context.ComputedPoint;

            try
            {
                var vector3D = Vector3d.ZAxis.CrossProduct(m_SupportOri);

                //es wird ein Matrix3d definiert, welches von der vom Benutzer gewaehlten Einbaurichtung ausgehend die lokalen Achsen definiert
                var dcs_Matrix = Matrix3d.AlignCoordinateSystem(m_PipeCenterPoint, m_SupportOri, vector3D, Vector3d.ZAxis,
                                                            Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);

                var tmppt = lastpt.TransformBy(dcs_Matrix);

                // The first height and the width stay fixed during this drag; only the second
                // height follows the cursor, as local Z.
                var lHeight1 = m_SupportEdim; //Hoehe Unterkante 1. Konsole
                var lHeight2 = tmppt.Z;       //Hoehe Unterkante 2. Konsole
                var lWidth = m_width;         //Breite der Stuetze

                var format = "F0";

                // Whole numbers for a factor of exactly 1.0, otherwise three decimals.
                if (m_scaleFactor_MM2AcadUnits == 1.0)
                {
                    lHeight1 = Math.Round(lHeight1);
                    lHeight2 = Math.Round(lHeight2);
                    lWidth = Math.Round(lWidth);
                }
                else
                    format = "F3";

                e.AppendToolTipText(string.Format(Resources.X0Support_information_Height2_X1_Width_X2_Height1_X3, Environment.NewLine,
                    lHeight2.ToString(format), lWidth.ToString(format), lHeight1.ToString(format)));
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        /// <summary>
        /// Returns OK to redraw, NoChange for small moves, rejected heights or other statuses, and
        /// Cancel after a logged exception.
        /// </summary>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            try
            {
                SamplerCallCounter++;
                GlobalFunctions.LogAndPrint(string.Format("ConPoint2_Conf4.Sampler: call counter = {0}", SamplerCallCounter));

                var result = prompts.AcquirePoint(jigOpt);

                // A keyword updates only m_BuildDir; ConPoint2 and the heights keep their last
                // values.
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
                    if (m_PrevSampledPt.HasValue && (result.Value - m_PrevSampledPt.Value).Length < 0.001) return SamplerStatus.NoChange;
                    // The point is remembered even if the height test below rejects it.
                    m_PrevSampledPt = result.Value;
                    lastpt = result.Value;

                    Point3d tmpPt1;
                    Point3d LaufPt;
                    try
                    {
                        //Das Matrix3d welches von der vom Benutzer gewaehlten Einbaurichtung ausgehend die lokalen Achsen definiert
                        var DCS_Matrix = Matrix3d.AlignCoordinateSystem(m_PipeCenterPoint, m_SupportOri,
                                                            Vector3d.ZAxis.CrossProduct(m_SupportOri), Vector3d.ZAxis,
                                                            Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);

                        tmpPt1 = lastpt.TransformBy(DCS_Matrix);

                        // The first connection point goes into the same local frame so its
                        // sideways offset can be read as LaufPt.Y.
                        LaufPt = m_ConPt1.TransformBy(DCS_Matrix);
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.LogAndPrint(ex);
                        return SamplerStatus.Cancel;
                    }

                    // Unlike the first-point jig, an out-of-range height is rejected instead of
                    // clamped, so ConPoint2 and m_SupportEdim2 keep their previous values.
                    if (m_Min_ZOffset > tmpPt1.Z || tmpPt1.Z > m_Max_ZOffset)
                        return SamplerStatus.NoChange;

                    m_SupportEdim2 = tmpPt1.Z;                        //Hoehe Unterkante Konsole secondConsole

                    tmpPt1 = new Point3d(0, -m_width / 2, tmpPt1.Z);

                    if (tmpPt1.Y == 0)
                        tmpPt1 = new Point3d(tmpPt1.X, 1, tmpPt1.Z);

                    // The second point takes the negated local Y of the first and X = 0: a first
                    // point at local Y 250 gives Y -250 at the picked height, in the same
                    // cross-section plane through the pipe centre.
                    tmpPt1 = new Point3d(0, -LaufPt.Y, tmpPt1.Z);

                    //Hier die gefundenen Koordinaten bzgl. des vom Benutzer gewaehlten Koordinatensystems berechnen
                    var matrix3d_DG = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                                                        m_PipeCenterPoint, m_SupportOri, Vector3d.ZAxis.CrossProduct(m_SupportOri), Vector3d.ZAxis);

                    // The inverse frame matrix maps the local point back to world coordinates, and
                    // OK makes the jig redraw.
                    ConPoint2 = tmpPt1.TransformBy(matrix3d_DG);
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

        #endregion Private methods
    }
}
