/*
 * Drags a single entity to a picked position by moving it step by step. The constructor shifts the
 * entity by the vector from the world origin to the start position, so geometry drawn around the
 * origin ends up around that position. Sampler records the previous and new positions whenever the
 * acquired point changes. Update then moves the entity by their difference and sets mlastPos to
 * mPosition, so after each update the entity sits at mPosition.
 */
using System;
using Bricscad.EditorInput;
using DRALAVIK.BricsCAD.Plugin.Properties;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace DRALAVIK.BricsCAD.Plugin.Jig
{
    public class DralavikPartJig : EntityJig
    {
        private Point3d mPosition;
        /// <summary>
        /// Where the entity currently sits; it differs from mPosition only between a changed sample
        /// and the next Update.
        /// </summary>
        private Point3d mlastPos;

        private readonly string mPartNo;

        public DralavikPartJig(Entity part, string PartNo, Point3d Position)
            : base(part)
        {
            mPosition = Position;
            mPartNo = PartNo;
            mlastPos = mPosition;
            Matrix3d trans = Matrix3d.Displacement(Position - Point3d.Origin);
            Entity.TransformBy(trans);
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jppo = new JigPromptPointOptions();
            jppo.UserInputControls = UserInputControls.NoZeroResponseAccepted | UserInputControls.NoNegativeResponseAccepted | UserInputControls.Accept3dCoordinates;
            jppo.Message = string.Format(Resources.X0PlaceDRALAVIKPartX1, Environment.NewLine, mPartNo);

            PromptPointResult res = prompts.AcquirePoint(jppo);

            // Only Cancel stops the drag; any other status falls through and uses res.Value.
            if (res.Status == PromptStatus.Cancel)
                return SamplerStatus.Cancel;

            Point3d pos = res.Value;
            // Exact comparison, so any change at all returns OK.
            if (pos != mPosition)
            {
                mlastPos = mPosition;
                mPosition = pos;
                return SamplerStatus.OK;
            }
            else
            {
                return SamplerStatus.NoChange;
            }
        }
             
        protected override bool Update()
        {
            if (mlastPos != mPosition)
            {
                try
                {
                    Entity ent = Entity;

                    // The displacement is the step since the last update: going from (0,0,0) to
                    // (10,5,0) moves the entity by (10,5,0). Applying the full offset from the
                    // start each time would add up the moves.
                    Vector3d desiredDisp = new Vector3d(mPosition.X - mlastPos.X,
                                                        mPosition.Y - mlastPos.Y,
                                                        mPosition.Z - mlastPos.Z);

                    Matrix3d matDisp = Matrix3d.Displacement(desiredDisp);

                    ent.TransformBy(matDisp);
                    mlastPos = mPosition;
                }
                catch
                {
                    // Any exception while moving the entity reports the update as failed.
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns the jig's entity as moved by the last update.
        /// </summary>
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
