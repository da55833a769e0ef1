/*
 * Runs the first drag of a support placement, in which the user picks the pipe centre while
 * keywords switch configuration number, pipe kind and pipe axis. The keyword list is rebuilt on
 * every sampler call from the current state, so each keyword offers only an alternative to what is
 * set. The point-monitor handler copies the cursor into the pipe-centre field. The sampler
 * compares that field with its value at the start of the call to decide whether to redraw.
 * StartJig wraps the drag loop and reports an integer state, and the properties expose the chosen
 * centre, support orientation, configuration and rotation.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using DRALAVIK.BricsCAD.Plugin.Properties;
using System;
using System.Security.AccessControl;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace DRALAVIK.BricsCAD.Plugin.Jig
{
    public class PipeCenter : Template
    {
        private ObjectId m_PipeOid = ObjectId.Null;

        /// <summary>
        /// Holds "X" or "Y", the axis the pipe runs along.
        /// </summary>
        private string m_PipeOri;

        private JigPromptPointOptions jigOpt;

        public PipeCenter(int ConfigNo, Document ActiveDoc, Editor ActiveEditor, DatabaseAccess dba, ObjectId PipeOid)
            : base(ConfigNo, "H", ActiveDoc, ActiveEditor, dba)
        {
            // Sets the defaults of a free horizontal pipe along world X, which decide the keywords
            // offered first.
            if (m_PipeOid.IsNull)
            {
                m_PipeKind = "H";
                m_SupportOri = Vector3d.XAxis;
                m_PipeOri = "X";
            }

            m_JigMessage = Resources.SelectThePipeCenterPointOrientationInXOrYA;

            CreateJigOptKeywords();
        }

        /// <summary>
        /// Configurations 1 to 3 are offered only for horizontal pipes and 4 and 5 for both kinds,
        /// always leaving out the current number. Example: a horizontal pipe with configuration 2
        /// offers 1, 3, 4 and 5.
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
        /// The pipe-kind toggle appears only while no pipe object is set and names the kind not
        /// currently chosen.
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
        /// Offers the other axis; vertical pipes get this toggle even when a pipe object is set.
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

        public void CreateJigOptKeywords()
        {
            // A new option object is created each time, so keywords from earlier calls never pile
            // up.
            jigOpt = new JigPromptPointOptions { Message = Environment.NewLine + m_JigMessage, UserInputControls = UserInputControls.NoNegativeResponseAccepted };
            AddJigOptKeywords4OnPipeOrFree();
            AddJigOptKeywords4PipeKind();
            AddJigOptKeywords4PipeOri();
            AddJigOptKeywords4ConfigNo();
        }

        protected void MyPointMonitorEventHandler(object sender, PointMonitorEventArgs e)
        {
            if (!e.Context.PointComputed) return;
            Point3d pt = e.Context.ComputedPoint;
            m_PipeCenterPoint = pt;
        }

        public Point3d PipeCenterPoint { get { return m_PipeCenterPoint; } }
        public Vector3d SupportOrientation { get { return m_SupportOri; } }
        public int ConfigNo { get { return m_ConfigNo; } }
        public Matrix3d RotationMatrix { get { return m_RotMat; } }

        /// <summary>
        /// Returns 0 for a picked point, -1 when a keyword starting with P ends the loop, 1 when
        /// the drag ends with any other status such as cancel, and -2 or -99 when an exception is
        /// caught.
        /// </summary>
        public int StartJig()
        {
            PointMonitorEventHandler PointMonitorEventDelegate = MyPointMonitorEventHandler;
            m_ed.PointMonitor += PointMonitorEventDelegate;
            try
            {
                return StartJig_internal();
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return -2;
            }
            finally
            {
                m_ed.PointMonitor -= PointMonitorEventDelegate;
            }
        }

        private int StartJig_internal()
        {
            try
            {
                int state = 1;  // 1 = rerun jig; 0 = jig ok; -1 = jig cancel.
                PromptStatus promptStatus;
                string r = "";
                do
                {
                    PromptResult pr = m_ed.Drag(this);
                    promptStatus = pr.Status;
                    if (promptStatus == PromptStatus.Keyword)
                    {
                        r = pr.StringResult;
                        if (r.Length > 0)
                        {
                            if (r.ToUpperInvariant()[0] == 'P') state = -1;
                        }
                    }
                    if (promptStatus == PromptStatus.OK)
                    {
                        // Configuration 1 is refused for vertical pipes: the message is shown and
                        // the status is turned into Keyword so the loop drags again.
                        if ((m_ConfigNo == 1) && (m_PipeKind == "V"))
                        {
                            m_ed.WriteMessage(string.Format(Resources.VerticalPipeSupportWithConfigNoX0NotPossib, m_ConfigNo.ToString()) + Environment.NewLine);
                            promptStatus = PromptStatus.Keyword;
                            r = "";
                        }
                        else
                        {
                            m_EnteredPoint = (pr as PromptPointResult).Value;
                            state = 0;  // 1 = rerun jig; 0 = jig ok; -1 = jig cancel.
                        }
                    }
                } while ((promptStatus == PromptStatus.Keyword) && (state == 1));
                return state;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return -99;
            }
        }

        /// <summary>
        /// A keyword response changes state and returns OK so the preview redraws with the keyword
        /// list rebuilt on the next call. Digit and exact X/Y matches are tested before the
        /// first-letter tests, so Vertical and Horizontal are recognised by their initials.
        /// </summary>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            try
            {
                Point3d FirstPoint = m_PipeCenterPoint;

                // Rebuilding here makes the keyword list reflect changes from the previous call.
                CreateJigOptKeywords();

                PromptPointResult pr = prompts.AcquirePoint(jigOpt);
                if (pr.Status == PromptStatus.Keyword)
                {
                    if ((pr.StringResult == "1") || (pr.StringResult == "2") || (pr.StringResult == "3") || (pr.StringResult == "4") || (pr.StringResult == "5"))
                    {
                        m_ConfigNo = Convert.ToInt32(pr.StringResult);
                    }
                    else if (pr.StringResult == "X")
                    {
                        m_PipeOri = "X";
                        m_SupportOri = new Vector3d(1, 0, 0);
                        m_RotMat = Matrix3d.Identity;
                    }
                    else if (pr.StringResult == "Y")
                    {
                        m_PipeOri = "Y";
                        Vector3d pipeOri = new Vector3d(0, 1, 0);
                        m_SupportOri = Vector3d.YAxis;
                        // For the Y axis the matrix maps world X onto Y and world Y onto Z×Y = -X,
                        // a quarter turn anticlockwise about Z; the X keyword resets it to
                        // identity.
                        m_RotMat = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, Point3d.Origin,
                                            pipeOri, Vector3d.ZAxis.CrossProduct(pipeOri), Vector3d.ZAxis);
                    }
                    else if (pr.StringResult.ToUpperInvariant()[0] == 'V') //vertical
                    {
                        m_PipeKind = "V";
                    }
                    else if (pr.StringResult.ToUpperInvariant()[0] == 'H') //horizontal
                    {
                        m_PipeKind = "H";
                    }
                    else if (pr.StringResult.ToUpperInvariant()[0] == 'F') //free
                    {
                        m_PipeOid = ObjectId.Null;
                        m_JigMessage = Resources.SelectThePipeCenterPointOrientationInXOrYA;
                    }
                    else if (pr.StringResult.ToUpperInvariant()[0] == 'P') //pipe
                    {
                        m_JigMessage = Resources.SelectThePipeCenterPointOrientationOfClamp;
                    }

                    return SamplerStatus.OK;
                }
                if (pr.Status == PromptStatus.OK)
                {
                    // The acquired value itself is unused; in this class the field is written only
                    // by the point-monitor handler, so OK means a change only when that handler
                    // moved the centre since the capture above.
                    if (FirstPoint == m_PipeCenterPoint) { return SamplerStatus.NoChange; }
                    return SamplerStatus.OK;
                }
                // Any other status, such as a cancelled prompt, cancels the drag.
                return SamplerStatus.Cancel;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return SamplerStatus.Cancel;
            }
        }
    }
}
