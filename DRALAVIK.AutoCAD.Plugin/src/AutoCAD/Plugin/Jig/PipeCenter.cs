/*
 * Runs an interactive pick of a support's pipe center, during which the user can also switch the
 * configuration number, the pipe kind, the X or Y orientation, and whether the support is placed
 * on a pipe or freely. StartJig attaches MyPointMonitorEventHandler to the editor so each computed
 * cursor point is snapped onto the pipe axis and stored as the pipe center. Sampler rebuilds the
 * keyword list from the current state on every call, applies any keyword entered, and compares the
 * stored center with its value before the pick to decide whether to redraw. StartJig_internal
 * repeats the drag while keywords are entered and returns a status code, after which the
 * properties expose the chosen center, orientation, configuration and rotation.
 */
namespace DRALAVIK.AutoCAD.Plugin.Jig;

using System;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using Exception = System.Exception;

using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.AutoCAD.Runtime;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

using DRALAVIK.AutoCAD.Plugin.Jig;
using DRALAVIK.AutoCAD.Plugin.Properties;

public class PipeCenter : Template
{
    string m_PipeOri;          //"X" oder "Y": Orientierung der Bohrachse der Rohrstütze

    /// <summary>
    /// Pipe used for snapping; set from the id in the constructor and cleared by the FRee keyword.
    /// </summary>
    Pipe m_Pipe;
    /// <summary>
    /// A null id marks free placement and decides which keywords are offered.
    /// </summary>
    ObjectId m_PipeOid = ObjectId.Null;
    /// <summary>
    /// Rebuilt by CreateJigOptKeywords before every acquisition.
    /// </summary>
    JigPromptPointOptions jigOpt;

    public PipeCenter(int ConfigNo,
                      Document ActiveDoc, Editor ActiveEditor, DatabaseAccess dba,
                      ObjectId PipeOid)
     :
        base(ConfigNo, "H", ActiveDoc, ActiveEditor, dba)
    {
        m_PipeOid = PipeOid;
        Vector3d pipeDirection;
        if(!m_PipeOid.IsNull)
        {
            m_Pipe        = dba.GetObject(m_PipeOid, OpenMode.ForRead) as Pipe;
            pipeDirection = (m_Pipe.EndPoint - m_Pipe.StartPoint).GetNormal();
            // GetAngleTo yields an angle from 0 to pi, so a vertical run pointing up or down lands
            // near 0 or near pi, which is why both ends are tested below.
            Double angZ   = pipeDirection.GetAngleTo(Vector3d.ZAxis);
            angZ = Math.Abs(angZ);

            //vertical
            if(angZ <= 0.06981317007977318 || angZ >= Math.PI - 0.06981317007977318)
            {
                // Vertical supports only allow configurations 4 and 5, so any other number, such
                // as 2, becomes 4.
                m_PipeKind = "V";
                m_SupportOri = Vector3d.XAxis;
                m_PipeOri = "X";
                //support auf ein vertikal verlegtes Pipe
                if((m_ConfigNo < 4) || (m_ConfigNo > 5))
                    m_ConfigNo = 4;
            }

            //horizontal
            else if(angZ >= Math.PI / 2 - 0.06981317007977318 && angZ <= Math.PI / 2 + 0.06981317007977318)
                //bei horizontal support auf ein Pipe kann man immer m_SupportOri=m_pipe.direction auf 0
                m_PipeKind   = "H";

            //Pipe ist keinerweise horizotal oder vertikal
            else
                m_PipeKind   = "H";

            // Horizontal and inclined runs share one frame: X along the run, Y as Z crossed with
            // the run, and Z unchanged; a run along (0,1,0) maps X to (0,1,0) and Y to (-1,0,0).
            if(m_PipeKind == "H")
            {
                m_SupportOri = pipeDirection;
                Vector3d PipeNormal = Vector3d.ZAxis.CrossProduct(m_SupportOri);
                m_RotMat = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                                                          Point3d.Origin, m_SupportOri, PipeNormal,
                                                          Vector3d.ZAxis);
            }
            else
            {
                // A vertical run keeps the identity rotation.
                m_RotMat = Matrix3d.Identity;
                m_SupportOri = Vector3d.XAxis;
            }
        }

        // Free placement starts as the horizontal kind, oriented along X.
        if(m_PipeOid.IsNull)
        {
            m_PipeKind   = "H";
            m_SupportOri = Vector3d.XAxis;
            m_PipeOri    = "X";
        }

        m_JigMessage = Resources.SelectThePipeCenterPointOrientationOfClamp;

        // Keywords are built only after all the state above is set, because each keyword group
        // reads it.
        CreateJigOptKeywords();
    }

    /// <summary>
    /// Offers every configuration except the current one, with 1 to 3 only for the horizontal kind;
    /// horizontal with 2 offers 1, 3, 4 and 5, while vertical with 4 offers only 5.
    /// </summary>
    public void AddJigOptKeywords4ConfigNo()
    {
        if(m_PipeKind == "H")
        {
            if(m_ConfigNo != 1)
                jigOpt.Keywords.Add("1");
            if(m_ConfigNo != 2)
                jigOpt.Keywords.Add("2");
            if(m_ConfigNo != 3)
                jigOpt.Keywords.Add("3");
        }

        if(m_ConfigNo != 4)
            jigOpt.Keywords.Add("4");
        if(m_ConfigNo != 5)
            jigOpt.Keywords.Add("5");
    }

    /// <summary>
    /// Switching the pipe kind is offered only in free placement, as the opposite of the current
    /// kind; with a pipe, the kind follows from the pipe's direction.
    /// </summary>
    public void AddJigOptKeywords4PipeKind()
    {
        if(m_PipeOid.IsNull)
        {
            if(m_PipeKind == "H")
                jigOpt.Keywords.Add("Vertical");
            else
                jigOpt.Keywords.Add("Horizontal");
        }
    }

    /// <summary>
    /// The X or Y choice applies in free placement or on a vertical pipe and offers the other
    /// orientation; any value other than X, including an unset one, offers X.
    /// </summary>
    public void AddJigOptKeywords4PipeOri()
    {
        if(m_PipeOid.IsNull || m_PipeKind == "V")
        {
            if(m_PipeOri == "X")
                jigOpt.Keywords.Add("Y");
            else
                jigOpt.Keywords.Add("X");
        }
    }

    /// <summary>
    /// The capitals in FRee mark its typed abbreviation under AutoCAD's keyword convention; exactly
    /// one of the two mode switches is offered.
    /// </summary>
    public void AddJigOptKeywords4OnPipeOrFree()
    {
        if(m_PipeOid.IsNull)
            jigOpt.Keywords.Add("Pipe");
        else
            jigOpt.Keywords.Add("FRee");
    }

    public void CreateJigOptKeywords()
    {
        // A new options object on each call keeps keywords from an earlier state from piling up.
        jigOpt                          = new JigPromptPointOptions();
        jigOpt.Message                  = Environment.NewLine + m_JigMessage;
        jigOpt.UserInputControls        = UserInputControls.Accept3dCoordinates;
        AddJigOptKeywords4OnPipeOrFree();
        AddJigOptKeywords4PipeKind();
        AddJigOptKeywords4PipeOri();
        AddJigOptKeywords4ConfigNo();
    }

    protected void MyPointMonitorEventHandler(object sender, PointMonitorEventArgs e)
    {
        // Only points the editor has computed are used; otherwise the stored center stays as it
        // was.
        if(!e.Context.PointComputed)
            return;
        Point3d ptCur = e.Context.ComputedPoint;
        if(m_Pipe != null)
        {
            // Projects onto the pipe axis the same way GetPipeCenter in DralavikSupportJig does,
            // including moving points beyond either end to the nearer end point.
            Vector3d toPoint = ptCur - m_Pipe.StartPoint;
            Vector3d axis    = m_Pipe.EndPoint - m_Pipe.StartPoint;
            if(axis.Length == 0 || toPoint.Length == 0)
                ptCur = m_Pipe.StartPoint;
            else
            {
                Vector3d direction = axis.GetNormal();
                ptCur = m_Pipe.StartPoint + toPoint.DotProduct(direction) * direction;
            }

            //Punkt ausserhalb des Rohres: auf den naechsten Endpunkt setzen
            Vector3d fromStart = ptCur - m_Pipe.StartPoint;
            Vector3d fromEnd   = ptCur - m_Pipe.EndPoint;
            if(!fromStart.IsZeroLength() && !fromEnd.IsZeroLength() &&
               Math.Abs(fromStart.GetAngleTo(fromEnd)) < Math.PI / 180)
                ptCur = fromStart.Length < fromEnd.Length ? m_Pipe.StartPoint : m_Pipe.EndPoint;
        }
        // Without a pipe the raw cursor point is stored; Sampler compares this field to detect
        // movement.
        m_PipeCenterPoint = ptCur;
    }

    public Point3d PipeCenterPoint => m_PipeCenterPoint;
    public Vector3d SupportOrientation => m_SupportOri;
    public Int32 ConfigNo => m_ConfigNo;
    public Matrix3d RotationMatrix => m_RotMat;

    public Int32 StartJig()
    {
        // The handler is attached only for the duration of the drag and detached in finally, so it
        // does not outlive the jig even when an exception occurs.
        var handler = new PointMonitorEventHandler(MyPointMonitorEventHandler);
        m_ed.PointMonitor += handler;
        try
        {
            return StartJig_internal();
        }
        catch(System.Exception x)
        {
            GlobalFunctions.LogAndPrint(x);
            // -2 marks an exception that escaped the inner loop.
            return -2;
        }
        finally
        {
            m_ed.PointMonitor -= handler;
        }
    }

    //Return -1: passen
    //Return -99: System Error
    private Int32 StartJig_internal()
    {
        try
        {
            // 1 remains the result when the drag ends by cancel, or by any other status, without a
            // picked point.
            Int32 iRes = 1;
            PromptStatus stat;
            String keyOpts = "";
            do
            {
                // Each Drag calls Sampler repeatedly; a keyword ends the drag with Keyword status
                // after Sampler has already applied it, so the loop prompts again with the new
                // state. Entering 3, for example, sets configuration 3 and prompts again.
                PromptResult pr = m_ed.Drag(this);
                stat = pr.Status;
                //Keyword eingeben
                if(stat == PromptStatus.Keyword)
                {
                    keyOpts = pr.StringResult;
                    if(keyOpts.Length > 0)
                    {
                        // The only keyword starting with P is Pipe, which leaves the loop with -1.
                        if(keyOpts.ToUpperInvariant()[0] == 'P')
                            iRes = -1;
                    }
                }
                if(stat == PromptStatus.OK)
                {
                    // Configurations 1 to 3 are rejected on a vertical kind; the status is turned into
                    // Keyword so the loop prompts again.
                    if(m_ConfigNo < 4 && m_PipeKind == "V")
                    {
                        m_ed.WriteMessage(string.Format(Resources.VerticalPipeSupportWithConfigNoX0NotPossib,
                                                        m_ConfigNo.ToString()) + Environment.NewLine);
                        stat = PromptStatus.Keyword;
                        keyOpts = "";
                    }
                    //ok erfolgreichen Rohrstützung\Klammer Einfügung
                    else
                    {
                        // The picked point from the result is kept separately from the snapped
                        // center held in PipeCenterPoint.
                        m_EnteredPoint = ((PromptPointResult)pr).Value;
                        iRes           = 0;
                    }
                }
            } while(stat == PromptStatus.Keyword && iRes != -1);

            return iRes;
        }
        catch(Exception x)
        {
            GlobalFunctions.LogAndPrint(x);
            return -99;
        }
    }

    protected override SamplerStatus Sampler(JigPrompts prompts)
    {
        try
        {
            // Captured before AcquirePoint because the point monitor updates the center during the
            // acquisition.
            Point3d oldPipeCenter = m_PipeCenterPoint;
            CreateJigOptKeywords();
            PromptPointResult pr = prompts.AcquirePoint(jigOpt);

            //Benutzer hat Keywords eingegeben
            if(pr.Status == PromptStatus.Keyword)
            {
                // Numbers and X or Y are matched exactly; the word keywords are matched by their
                // first letter only.
                if(pr.StringResult == "1" || pr.StringResult == "2" || pr.StringResult == "3" ||
                    pr.StringResult == "4" || pr.StringResult == "5")
                    m_ConfigNo = Convert.ToInt32(pr.StringResult);
                else if(pr.StringResult == "X")
                {
                    m_PipeOri = "X";
                    m_SupportOri = Vector3d.XAxis;
                    m_RotMat = Matrix3d.Identity;
                }
                else if(pr.StringResult == "Y")
                {
                    m_PipeOri = "Y";
                    Vector3d yaxis = new Vector3d(0.0, 1.0, 0.0);
                    m_SupportOri = Vector3d.YAxis;
                    // The Y orientation maps X to (0,1,0) and Y to Z crossed with that, (-1,0,0),
                    // leaving Z unchanged.
                    m_RotMat = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                                                              Point3d.Origin, yaxis, Vector3d.ZAxis.CrossProduct(yaxis),
                                                              Vector3d.ZAxis);
                }
                else if(pr.StringResult.ToUpperInvariant()[0] == 'V')
                {
                    m_PipeKind = "V";
                }
                else if(pr.StringResult.ToUpperInvariant()[0] == 'H')
                {
                    m_PipeKind = "H";
                }
                else if(pr.StringResult.ToUpperInvariant()[0] == 'F')
                {
                    // Dropping the pipe switches to free placement: the monitor stops snapping,
                    // and the next keyword list offers Pipe, the pipe kind and X or Y.
                    m_PipeOid = ObjectId.Null;
                    m_Pipe    = null;
                    m_JigMessage =
                        Resources.SelectThePipeCenterPointOrientationInXOrYA;
                }
                else if(pr.StringResult.ToUpperInvariant()[0] == 'P')
                {
                    // Only the message changes here; StartJig_internal then ends the drag with -1
                    // for this keyword.
                    m_JigMessage = Resources.SelectThePipeCenterPointOrientationOfClamp;
                }

                // Any keyword returns OK, so the jig redraws with the changed state.
                return SamplerStatus.OK;
            }

            //Benutzer hat ein Punkt gewählt
            if(pr.Status == PromptStatus.OK)
            {
                if(oldPipeCenter == m_PipeCenterPoint)
                    return SamplerStatus.NoChange;
                return SamplerStatus.OK;
            }

            // Cancel and every other status end the drag.
            return SamplerStatus.Cancel;
        }
        catch(Exception x)
        {
            GlobalFunctions.LogAndPrint(x);
            return SamplerStatus.Cancel;
        }
    }
}
