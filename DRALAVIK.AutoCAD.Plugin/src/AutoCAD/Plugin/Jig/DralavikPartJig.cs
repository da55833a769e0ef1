/*
 * Drags a part entity to a picked point. The constructor moves the entity from the origin to the
 * start position, Sampler records each new cursor point while keeping the previous one, and Update
 * moves the entity by the difference between the two. Sampler and Update share mlastPos and
 * mPosition, so Update only moves the entity after Sampler has stored a new point. GetEntity and
 * GetPosition return the moved entity and the last point once dragging ends.
 */
namespace DRALAVIK.AutoCAD.Plugin.Jig;

using System;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using Autodesk.ProcessPower.PnP3dObjects;

using DRALAVIK.AutoCAD.Plugin.Properties;

using Exception = System.Exception;

public class DralavikPartJig : EntityJig
{
    /// <summary>
    /// Part number inserted as the second argument of the prompt's format string; fixed for the
    /// jig's lifetime.
    /// </summary>
    readonly string mPartNo;

    /// <summary>
    /// Point the entity currently sits at; it equals mPosition after every successful Update.
    /// </summary>
    Point3d mlastPos;

    Point3d mPosition;

    public DralavikPartJig(Entity part, string PartNo, Point3d Position)
     :
        base(part)
    {
        mPosition = Position;
        mPartNo   = PartNo;
        mlastPos  = mPosition;
        // Translating by Position minus the origin moves whatever sits at the origin to Position;
        // for example, Position (5,2,0) gives a displacement of (5,2,0).
        Matrix3d matrix = Matrix3d.Displacement(Position - Point3d.Origin);
        Entity.TransformBy(matrix);
    }

    //sampler
    protected override SamplerStatus Sampler(JigPrompts prompts)
    {
        var opt = new JigPromptPointOptions
                  {
                      UserInputControls = UserInputControls.Accept3dCoordinates |
                                          UserInputControls.NoZeroResponseAccepted |
                                          UserInputControls.NoNegativeResponseAccepted,
                      Message = string.Format(Resources.X0PlaceDRALAVIKPartX1, Environment.NewLine, mPartNo)
                  };

        PromptPointResult result = prompts.AcquirePoint(opt);

        if(result.Status == PromptStatus.Cancel)
            return SamplerStatus.Cancel;

        Point3d newPos = result.Value;
        // An unchanged point returns NoChange, so no redraw is requested.
        if(newPos != mPosition)
        {
            mlastPos  = mPosition;
            mPosition = newPos;
            //aggiorno
            return SamplerStatus.OK;
        }

        return SamplerStatus.NoChange;
    }

    protected override bool Update()
    {
        if(mlastPos != mPosition)
        {
            try
            {
                Entity           entity    = Entity;
                // Only the step since the last drawn point is applied, since the entity already
                // carries all earlier moves; from (5,2,0) to (7,2,1) it moves by (2,0,1).
                Vector3d         newVector = new (mPosition.X - mlastPos.X, mPosition.Y - mlastPos.Y, mPosition.Z - mlastPos.Z);

                Matrix3d matrix = Matrix3d.Displacement(newVector);
                entity.TransformBy(matrix);
                mlastPos = mPosition;
            }
            catch
            {
                // A failed transform reports false and leaves mlastPos as it was.
                return false;
            }
        }

        return true;
    }

    public Entity GetEntity() => Entity;
    public Point3d GetPosition() => mPosition;
}
