/*
 * Drags a solid around the drawing while the user picks a placement point for a part. The
 * constructor moves the solid to the start position. Sampler records each new pick and keeps the
 * previous one, and Update shifts the solid by the difference, so the solid follows the latest
 * pick. GetEntity and GetPosition return the outcome after the drag.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace DRALAVIK.AutoCAD3D.Plugin.Jig
{
    public class DralavikPartJig : EntityJig
    {
        private readonly string mPartNo;
        private Point3d mlastPos;
        private Point3d mPosition;

        public DralavikPartJig(Solid3d part,
                             string PartNo,
                             Point3d Position) : base(part)
        {
            mPosition = Position;
            mPartNo = PartNo;
            mlastPos = mPosition;
            // Moving by the vector from the origin shifts the solid by the start position's
            // coordinates; mlastPos equals mPosition, so Update does nothing until a new pick
            // arrives.
            Matrix3d displacementMatrix = Matrix3d.Displacement(Position - Point3d.Origin);
            Entity.TransformBy(displacementMatrix);
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jigOpts = new JigPromptPointOptions();
            jigOpts.UserInputControls =
                (UserInputControls.Accept3dCoordinates | UserInputControls.NoNegativeResponseAccepted |
                 UserInputControls.NoZeroResponseAccepted);
            jigOpts.Message =
                String.Format(DRALAVIK.AutoCAD3D.Plugin.Properties.Resources.X0PlaceDRALAVIKPartX1, Environment.NewLine,
                              mPartNo);
            PromptPointResult result = prompts.AcquirePoint(jigOpts);

            if (result.Status == PromptStatus.Cancel)
            {
                return SamplerStatus.Cancel;
            }

            Point3d new_mposition = result.Value;
            // Exact comparison: any different pick, however small, counts as a move.
            if (new_mposition != mPosition)
            {
                mlastPos = mPosition;
                mPosition = new_mposition;
                return SamplerStatus.OK;
            }

            return SamplerStatus.NoChange;
        }

        protected override bool Update()
        {
            if (mlastPos != mPosition)
            {
                try
                {
                    Solid3d pSolid = (Solid3d)Entity;
                    // Relative move: going from (0,0,0) to (10,5,0) gives (10,5,0), so distance
                    // already applied is not applied again.
                    Vector3d displacement_vect = new Vector3d(mPosition.X - mlastPos.X,
                                                              mPosition.Y - mlastPos.Y,
                                                              mPosition.Z - mlastPos.Z);
                    double wrong_distance = (mlastPos.GetVectorTo(mPosition) - displacement_vect).Length;
                    Matrix3d displacementMatrix = Matrix3d.Displacement(displacement_vect);
                    pSolid.TransformBy(displacementMatrix);

                    // Keeps the solid and the recorded position in step for the next update.
                    mlastPos = mPosition;
                }
                catch
                {
                    // A failed transform reports false to the jig instead of throwing.
                    return false;
                }
            }

            return true;
        }

        public Entity GetEntity()
        {
            return Entity;
        }

        public Point3d GetPosition()
        {
            return mPosition;
        }
    }
}
