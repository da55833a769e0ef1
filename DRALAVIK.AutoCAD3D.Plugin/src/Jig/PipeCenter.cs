/*
 * Runs an AutoCAD point jig that asks for a pipe center point while letting the user switch, by
 * keyword, the configuration number, the horizontal or vertical pipe kind and the X or Y
 * orientation. Each Sampler call rebuilds the prompt options from the current state, so only
 * choices that differ from it are offered. The cursor position reaches m_PipeCenterPoint through
 * the editor's point monitor, which StartJig attaches for the duration of the drag.
 * StartJig_internal restarts the drag after each keyword and reports the outcome as an integer
 * code, and the chosen state is read back through the public properties.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Forms;
using DRALAVIK.AutoCAD3D.Plugin.Resources;

namespace DRALAVIK.AutoCAD3D.Plugin.Jig 
{
    public class PipeCenter: Template
    {

        #region Variables

        private string m_PipeOri;
        /// <summary>
        /// Several keyword builders only offer their choices while this is null.
        /// </summary>
        private ObjectId m_PipeOid = ObjectId.Null;
        private JigPromptPointOptions jigOpt;

        #endregion

        #region Public Interface

        public PipeCenter(Int32 ConfigNo, Document ActiveDoc, Editor ActiveEditor,
                          Database ActiveDb, Transaction ActiveTrans, ObjectId PipeOid)
            :
            base(ConfigNo, "H", ActiveDoc, ActiveEditor, ActiveDb, ActiveTrans)
        {
            // Starts as a horizontal pipe oriented along world X.
            if( m_PipeOid.IsNull)
            {
                m_PipeKind = "H";
                m_SupportOri = Vector3d.XAxis;
                m_PipeOri = "X";
            }

            m_JigMessage = Properties.Resources.SelectThePipeCenterPointOrientationInXOrYA;
            CreateJigOptKeywords();
        }

        /// <summary>
        /// Offers every configuration number except the current one, with 1 to 3 only for
        /// horizontal pipes; horizontal with configuration 2 offers 1, 3, 4 and 5, while vertical
        /// with configuration 4 offers only 5.
        /// </summary>
        public void AddJigOptKeywords4ConfigNo()
        {
            if (m_PipeKind == "H")
            {
                if (m_ConfigNo != 1) jigOpt.Keywords.Add("1");
                if (m_ConfigNo != 2) jigOpt.Keywords.Add("2");
                if (m_ConfigNo != 3) jigOpt.Keywords.Add("3");
            }

            if (m_ConfigNo != 4) jigOpt.Keywords.Add("4");
            if (m_ConfigNo != 5) jigOpt.Keywords.Add("5");
        }

        /// <summary>
        /// Offers the opposite pipe kind, and only while m_PipeOid is null.
        /// </summary>
        public void AddJigOptKeywords4PipeKind()
        {
            if (m_PipeOid.IsNull)
            {
                if (m_PipeKind == "H") jigOpt.Keywords.Add("Vertical");
                else jigOpt.Keywords.Add("Horizontal");
            }
        }

        /// <summary>
        /// Offers the opposite orientation while m_PipeOid is null or the pipe is vertical.
        /// </summary>
        public void AddJigOptKeywords4PipeOri()
        {
            if (m_PipeOid.IsNull || m_PipeKind == "V")
            {
                if (m_PipeOri == "X") jigOpt.Keywords.Add("Y");
                else jigOpt.Keywords.Add("X");
            }
        }

        public void AddJigOptKeywords4OnPipeOrFree()
        {
        }

        /// <summary>
        /// Builds a fresh options object each time so keywords from an earlier state do not pile
        /// up; the order of the calls below sets the order in which keywords are added.
        /// </summary>
        public void CreateJigOptKeywords()
        {
            jigOpt = new JigPromptPointOptions();
            jigOpt.Message = System.Environment.NewLine + m_JigMessage;
            jigOpt.UserInputControls = UserInputControls.Accept3dCoordinates;

            AddJigOptKeywords4OnPipeOrFree();
            AddJigOptKeywords4PipeKind();
            AddJigOptKeywords4PipeOri();
            AddJigOptKeywords4ConfigNo();
        }
        
        /// <summary>
        /// Writes the cursor position straight into the pipe center, which Sampler compares with
        /// its previous value to decide whether to redraw.
        /// </summary>
        protected void MyPointMonitorEventHandler(object sender, PointMonitorEventArgs e)
        {
            if (!e.Context.PointComputed)
                return;

            Point3d pt = e.Context.ComputedPoint;
            m_PipeCenterPoint = pt;
        }

        public Point3d PipeCenterPoint { get { return m_PipeCenterPoint; } }
        public Vector3d SupportOrientation { get { return m_SupportOri; } }
        public Int32 ConfigNo { get { return m_ConfigNo; } }
        public Matrix3d RotationMatrix { get { return m_RotMat; } }

        /// <summary>
        /// Return codes: 0 point accepted, 1 drag ended without a point, -1 a keyword starting with
        /// P, -99 an exception inside the drag loop, -2 an exception raised here; the monitor is
        /// detached on both paths.
        /// </summary>
        public Int32 StartJig()
        {
            m_ed.PointMonitor += new PointMonitorEventHandler(MyPointMonitorEventHandler);
            try
            {
                Int32 Status = StartJig_internal();

                m_ed.PointMonitor -= MyPointMonitorEventHandler;

                return Status;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                m_ed.PointMonitor -= MyPointMonitorEventHandler;
                return -2;
            }
           
        }
        
        private Int32 StartJig_internal()
        {
            try
            {
                Int32 success = 1;
                PromptStatus stats;
                string KeyWordInput = "";

                // Drag ends with status Keyword after Sampler has applied the keyword, so the loop
                // restarts it with the new state; a P keyword stops the loop.
                do
                {

                    // Now start the jig with a temporary drawn dot.


                    PromptResult res1 = m_ed.Drag(this);
                    stats = res1.Status;

                    if (stats == PromptStatus.Keyword)
                    {
                        KeyWordInput = res1.StringResult;
                        if (KeyWordInput.Length > 0 && KeyWordInput.ToUpper()[0] == 'P')
                        {
                            success = -1; // indicates to take EndPoint as first Connection Point
                        }
                    }

                    if (stats == PromptStatus.OK)
                    {

                        // get selected point after user clicks mouse button.
                        if (ConfigNo == 1 && m_PipeKind == "V")
                        {
                            m_ed.WriteMessage(string.Format(Properties.Resources.VerticalPipeSupportWithConfigNoX0NotPossib, m_ConfigNo.ToString()) + System.Environment.NewLine);
                            stats = PromptStatus.Keyword;
                            KeyWordInput = "";
                        }
                        else
                        {
                            m_EnteredPoint = ((PromptPointResult)res1).Value;
                            success = 0;
                        }

                    }

                } while ((stats == PromptStatus.Keyword) && (success != -1));

                return success;

            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return -99;
            }
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            try
            {

            // Saved so the OK branch can tell whether the point monitor moved the center during
            // AcquirePoint.
            Point3d PrevPipeCenterPoint = m_PipeCenterPoint;

            // Rebuilt on every call so the offered keywords follow whatever the previous keyword
            // changed.
            CreateJigOptKeywords();

            PromptPointResult res1 = prompts.AcquirePoint(jigOpt);

            // Keyword branches only change state and return OK; the next prompt comes from the
            // loop in StartJig_internal.
            if (res1.Status == PromptStatus.Keyword)
            {
                if (res1.StringResult == "1" ||
                    res1.StringResult == "2" ||
                    res1.StringResult == "3" ||
                    res1.StringResult == "4" ||
                    res1.StringResult == "5")
                {
                    m_ConfigNo = Convert.ToInt32(res1.StringResult);
                }
                else if (res1.StringResult == "X")
                {
                    m_PipeOri = "X";
                    m_SupportOri = new Vector3d(1, 0, 0);
                    m_RotMat = Matrix3d.Identity;
                }
                else if (res1.StringResult == "Y")
                {
                    m_PipeOri = "Y";
                    Vector3d NewXAxis = new Vector3d(0, 1, 0);
                    m_SupportOri = Vector3d.YAxis;
                    // Target frame has X along world Y and Y along world Z crossed with world Y,
                    // which is negative world X: a 90 degree turn about Z that maps (1,0,0) to
                    // (0,1,0).
                    m_RotMat = Matrix3d.AlignCoordinateSystem(new Point3d(0,0,0), Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                                                                new Point3d(0,0,0), NewXAxis, Vector3d.ZAxis.CrossProduct(NewXAxis),  Vector3d.ZAxis);
                }
                else if (res1.StringResult.ToUpper()[0] == 'V')
                {
                    m_PipeKind = "V";
                }
                else if (res1.StringResult.ToUpper()[0] == 'H')
                {
                    m_PipeKind = "H";
                }
                else if (res1.StringResult.ToUpper()[0] == 'F')
                {
                    // Clearing the pipe object makes the kind and orientation keywords available
                    // again on the next rebuild.
                    m_PipeOid = ObjectId.Null;
                    m_JigMessage = Properties.Resources.SelectThePipeCenterPointOrientationInXOrYA;
                   }
                else if (res1.StringResult.ToUpper()[0] == 'P')
                {
                    m_JigMessage = Properties.Resources.SelectThePipeCenterPointOrientationOfClamp;
                }

                return SamplerStatus.OK;
            }
            else if (res1.Status == PromptStatus.OK)
            {
                // AcquirePoint's value is not used; the jig redraws only when the point monitor
                // changed the center.
                if (PrevPipeCenterPoint == this.m_PipeCenterPoint)
                    return SamplerStatus.NoChange;
                else
                    return SamplerStatus.OK;
            }
            else
            {
                // Any other status cancels the drag.
                return SamplerStatus.Cancel;
            }
            }
            catch(Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return SamplerStatus.Cancel;
            }
        }

        #endregion
    }
}
