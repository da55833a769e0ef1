/*
 * Drags a support solid to a picked position, prompting with the support's hanger mark number or,
 * when that is missing, its drawing number. The constructor moves the solid from the world origin
 * to the start position. Sampler records the previous and new positions when the picked point
 * changes. Update moves the solid by their difference and then sets LastPosition to Position, so
 * repeated updates do not add up.
 */
using System;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using DRALAVIK.BricsCAD.Plugin.Properties;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using ISp = DRALAVIK.Support.Interface;

namespace DRALAVIK.BricsCAD.Plugin.Jig
{
    public class DralavikSupportJig : EntityJig
    {
        private readonly ISp.ISupport Support;

        /// <summary>
        /// Position and LastPosition are equal except between a changed sample and the next Update.
        /// </summary>
        internal Point3d Position { get; set; }
        internal Point3d LastPosition { get; set; }

        public Entity Entity {get => base.Entity;}

        public DralavikSupportJig(Solid3d solid, ISp.ISupport support, Point3d position, ObjectId PipeOid, DatabaseAccess dba)
            : base(solid)
        {
            Position = position;
            LastPosition = position;
            Support = support;

            Matrix3d trans = Matrix3d.Displacement(Position - Point3d.Origin);
            (Entity as Solid3d).TransformBy(trans);
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            string tmp = Support.HangerMarkNo?.Trim();

            // A null, empty or all-space mark falls back to the drawing number; for example, no
            // mark and drawing number 123 give "LICAD 123".
            string hng = string.IsNullOrEmpty(tmp) ? "LICAD " + Support.LicadDrwNo : tmp;

            string msg = string.Format(Resources.X0PlaceX1, Environment.NewLine, hng);

            JigPromptPointOptions jppo = new JigPromptPointOptions();
            jppo.UserInputControls = UserInputControls.NoZeroResponseAccepted | UserInputControls.NoNegativeResponseAccepted | UserInputControls.Accept3dCoordinates;
            jppo.Message = msg;

            PromptPointResult res = prompts.AcquirePoint(jppo);

            // Only Cancel stops the drag; any other status uses res.Value as the new position.
            if (res.Status == PromptStatus.Cancel)
                return SamplerStatus.Cancel;

            Point3d pos = res.Value;

            // Exact comparison, so any change at all, however small, returns OK.
            if (pos != Position)
            {
                LastPosition = Position;
                Position = pos;
                return SamplerStatus.OK;
            }
            else
            {
                return SamplerStatus.NoChange;
            }
        }

        protected override bool Update()
        {
            if (LastPosition != Position)
            {
                {
                    // If the entity is not a Solid3d, Update returns false and nothing is moved.
                    Solid3d s = Entity as Solid3d;

                    if (s != null)
                    {
                        // The step since the last update; moving from (0,0,0) to (0,0,250) shifts
                        // the solid by 250 along Z.
                        Vector3d desiredDisp = Position - LastPosition;

                        Matrix3d matDisp = Matrix3d.Displacement(desiredDisp);

                        s.TransformBy(matDisp);

                        LastPosition = Position;
                    }
                    else
                        return false;
                }

            }
            return true;
        }
    }
}
