/*
 * Drags a support solid to a placement point, prompting with the support's hanger mark number or
 * its LICAD drawing number. The constructor puts the solid at the start position. Sampler stores
 * each differing pick while keeping the previous one, and Update moves the solid by the difference
 * between them. Position then holds the last pick for the caller.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.AutoCAD3D.Plugin.Jig
{
    public class DralavikSupportJig : EntityJig
    {
        private readonly ISupport Support;

        /// <summary>
        /// The jigged entity position
        /// </summary>
        internal Point3d Position { get; set; }

        /// <summary>
        /// The jigged entity last position
        /// </summary>
        internal Point3d LastPosition { get; set; }

        /// <summary>
        /// Entity to be jigged
        /// </summary>
        public new Entity Entity => base.Entity;

        /// <summary>
        /// Creates a new instance of SupportJig
        /// </summary>
        /// <param name="solid">Solid of the support.</param>
        /// <param name="support">Dralavik support</param>
        /// <param name="position">Insertion position.</param>
        public DralavikSupportJig(Solid3d solid, ISupport support, Point3d position) : base(solid)
        {
            Position = position;
            LastPosition = position;
            Support = support;
            // Moving by the vector from the origin places the solid at the start point; because
            // LastPosition equals Position, Update leaves it there until the cursor moves.
            var displacementMatrix = Matrix3d.Displacement(Position - Point3d.Origin);
            (Entity as Solid3d)?.TransformBy(displacementMatrix);
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            // Trimming first means a mark number made only of spaces counts as empty, so the LICAD
            // drawing number is shown instead.
            var hangerMarkNo = Support.HangerMarkNo?.Trim();
            string jigMsg = string.IsNullOrEmpty(hangerMarkNo)
                                ? "LICAD " + Support.LicadDrwNo
                                : hangerMarkNo;
            var promptMessage = string.Format(DRALAVIK.AutoCAD3D.Plugin.Properties.Resources.X0PlaceX1,
                                              Environment.NewLine, jigMsg);

            var promptPointOptions = new JigPromptPointOptions
                                         {
                                             UserInputControls =
                                                 UserInputControls.Accept3dCoordinates |
                                                 UserInputControls.NoNegativeResponseAccepted |
                                                 UserInputControls.NoZeroResponseAccepted,
                                             Message = promptMessage
                                         };
            var result = prompts.AcquirePoint(promptPointOptions);
            if (result.Status == PromptStatus.Cancel)
                return SamplerStatus.Cancel;
            var newPosition = result.Value;
            // Exact point comparison; an identical pick returns NoChange.
            if (newPosition != Position)
            {
                LastPosition = Position;
                Position = newPosition;
                return SamplerStatus.OK;
            }

            return SamplerStatus.NoChange;
        }

        protected override bool Update()
        {
            // Nothing to move when no new position was sampled.
            if (LastPosition == Position) return true;
            // The pattern match fails for a non-solid entity, which reports failure to the jig.
            if (!(Entity is Solid3d pSolid)) return false;

            // Relative displacement: going from (2,2,0) to (5,2,1) gives (3,0,1), so earlier moves
            // are not repeated.
            var displacementMatrix =
                Matrix3d.Displacement(Position - LastPosition);
            pSolid.TransformBy(displacementMatrix);
            LastPosition = Position;

            return true;
        }
    }
}
