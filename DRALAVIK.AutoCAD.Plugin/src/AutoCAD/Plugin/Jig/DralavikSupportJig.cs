/*
 * Drags a support solid either along a pipe or freely. The constructor places the solid at the
 * start position and, when a pipe id is given, turns it so the support's own pipe axes line up
 * with the pipe run. Sampler reads the cursor, snaps it to the pipe axis through GetPipeCenter
 * when a pipe is loaded, and stores it as Position while keeping the previous value in
 * LastPosition. Update then moves the solid by the step between those two points. The orientation
 * set in the constructor stays fixed while dragging; only the location changes.
 */
namespace DRALAVIK.AutoCAD.Plugin.Jig;

using System;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using Autodesk.ProcessPower.PnP3dObjects;

using DRALAVIK.AutoCAD.Plugin.Properties;
using DRALAVIK.Support.Interface;

using Exception = System.Exception;
using Point2d = Autodesk.AutoCAD.Geometry.Point2d;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;
using Vector3d = Autodesk.AutoCAD.Geometry.Vector3d;

public class DralavikSupportJig : EntityJig
{
    /// <summary>
    /// Supplies the hanger mark number for the prompt and the pipe orientation axes used to align
    /// the solid.
    /// </summary>
    private readonly ISupport Support;
    internal Point3d Position
    {
        get;
        set;
    }
    internal Point3d LastPosition
    {
        get;
        set;
    }

    /// <summary>
    /// Pipe the support is dragged along; null when no pipe id was given, which leaves the cursor
    /// point unsnapped.
    /// </summary>
    private Autodesk.ProcessPower.PnP3dObjects.Pipe m_Pipe;

    /// <summary>
    /// The Objetcs, used within the jigging, because they accept changes in
    /// position and as the transformationsmatrix contains the Position, ne of both
    /// must be updated.
    /// </summary>
    public Entity Entity => base.Entity;

    /// <summary>
    /// Matrix for the transformations of Entity and any other entity to be added,
    /// like labels etc.
    /// </summary>
    public Matrix3d TransformationMatrix { get; set; } = Matrix3d.Identity;

    public DralavikSupportJig(Solid3d solid, ISupport support, Point3d position, ObjectId PipeOid, DatabaseAccess dba)
     :
        base(solid)
    {
        Position = position;
        LastPosition = position;
        Support = support;
        // The solid is translated first so it sits at Position; the later alignment uses Position
        // as both origins and therefore only rotates about that point.
        Matrix3d matrix = Matrix3d.Displacement(Position - Point3d.Origin);
        (Entity as Solid3d)!.TransformBy(matrix);
        if(!PipeOid.IsNull)
        {
            m_Pipe = dba.GetObject(PipeOid, OpenMode.ForRead) as Pipe;
            // Target frame: X runs along the pipe, Y is the horizontal normal from Z crossed with
            // the run, and Z points up; a pipe along (0,1,0) gives Y = (-1,0,0).
            Vector3d m_SupportOri = (m_Pipe.EndPoint - m_Pipe.StartPoint).GetNormal();
            Vector3d m_PipeNormal = Vector3d.ZAxis.CrossProduct(m_SupportOri);
            Vector3d m_SupportUp = Vector3d.ZAxis;
            if(m_PipeNormal.IsZeroLength())
            {
                // Vertical pipe: any axis perpendicular to the run serves as Y, Z completes the frame.
                m_PipeNormal = m_SupportOri.GetPerpendicularVector().GetNormal();
                m_SupportUp  = m_SupportOri.CrossProduct(m_PipeNormal).GetNormal();
            }
            TransformationMatrix = Matrix3d.AlignCoordinateSystem(Position,
                                                                  support.Pipe.Orientation.xDir.ToVector3d(),
                                                                  support.Pipe.Orientation.yDir.ToVector3d(),
                                                                  support.Pipe.Orientation.zDir.ToVector3d(),
                                                                  Position,
                                                                  m_SupportOri,
                                                                  m_PipeNormal,
                                                                  m_SupportUp);
            (Entity as Solid3d)!.TransformBy(TransformationMatrix);
        }
    }

    //sampler
    protected override SamplerStatus Sampler(JigPrompts prompts)
    {
        var opt = new JigPromptPointOptions
                  {
                      UserInputControls = UserInputControls.Accept3dCoordinates |
                                          UserInputControls.NoZeroResponseAccepted |
                                          UserInputControls.NoNegativeResponseAccepted,
                      Message = Support.HangerMarkNo + ": " + Resources.SelectThePipeCenterPointOrientationOfClamp
                  };

        PromptPointResult result = prompts.AcquirePoint(opt);

        if(result.Status == PromptStatus.Cancel)
            return SamplerStatus.Cancel;

        Point3d newPos = result.Value;
        if(m_Pipe != null)
        {
            // Snapping replaces the raw pick, so the comparison below works on the projected
            // point.
            newPos = GetPipeCenter(m_Pipe, result.Value);
        }

        if(newPos != Position)
        {
            LastPosition = Position;
            Position = newPos;
            //aggiorno
            return SamplerStatus.OK;
        }

        return SamplerStatus.NoChange;
    }

    protected override bool Update()
    {
        if(LastPosition == Position)
            return true;

        // Any entity other than a Solid3d makes Update report false without moving anything.
        if(Entity is Solid3d entity)
        {
            // The solid already carries the earlier moves, so only the step since the last drawn
            // point is applied.
            Vector3d         move   = Position - LastPosition;
            Matrix3d         matrix = Matrix3d.Displacement(move);
            entity.TransformBy(matrix);

            LastPosition = Position;
        }
        else
            return false;

        return true;
    }

    /// <summary>
    /// Projects the point onto the pipe axis; points beyond the pipe ends are
    /// moved to the nearer end point.
    /// </summary>
    private static Point3d GetPipeCenter(Pipe pipe, Point3d point)
    {
        // Example with a pipe from (0,0,0) to (10,0,0): the point (4,3,0) projects to (4,0,0) and
        // is kept, because its offsets from the start and the end point in opposite directions.
        if(pipe == null)
            throw new ArgumentNullException(nameof(pipe));

        Point3d  center  = point;
        Vector3d toPoint = center - pipe.StartPoint;
        Vector3d axis    = pipe.EndPoint - pipe.StartPoint;
        // A zero-length pipe has no direction to project on, so the start point is used; a point
        // lying at the start already projects to it.
        if(axis.Length == 0 || toPoint.Length == 0)
            center = pipe.StartPoint;
        else
        {
            Vector3d direction = axis.GetNormal();
            center = pipe.StartPoint + toPoint.DotProduct(direction) * direction;
        }

        Vector3d fromStart = center - pipe.StartPoint;
        Vector3d fromEnd   = center - pipe.EndPoint;
        // Offsets from both ends within one degree of each other mean the projection lies beyond
        // an end. For example, (12,1,0) projects to (12,0,0), both offsets point along +X, and the
        // nearer end (10,0,0) is returned.
        if(!fromStart.IsZeroLength() && !fromEnd.IsZeroLength() &&
           Math.Abs(fromStart.GetAngleTo(fromEnd)) < Math.PI / 180)
            center = fromStart.Length < fromEnd.Length ? pipe.StartPoint : pipe.EndPoint;

        return center;
    }
}
