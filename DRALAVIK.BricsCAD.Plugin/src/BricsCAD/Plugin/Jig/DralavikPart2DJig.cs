using System;
using System.Collections.Generic;
#if AUTOCAD
using Autodesk.AutoCAD.EditorInput;
using DRALAVIK.AutoCAD.Plugin.Properties;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace DRALAVIK.AutoCAD.Plugin.Jig
#else
using Bricscad.EditorInput;
using DRALAVIK.BricsCAD.Plugin.Properties;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.GraphicsInterface;
using Teigha.Runtime;

namespace DRALAVIK.BricsCAD.Plugin.Jig
#endif
{
    /// <summary>
    /// Previews a group of entities by moving them in place on each redraw; the entities passed in
    /// are themselves displaced.
    /// </summary>
    internal class DralavikPart2DJig : DrawJig
    {
        private Point3d LastPos;
        private readonly string PartNo;
        private readonly IEnumerable<Entity> Entities;
        public Point3d Position {get; private set;}

        public DralavikPart2DJig(IEnumerable<Entity> Entities, string PartNo, Point3d Position)
        {
            this.Entities = Entities;
            this.PartNo = PartNo;
            this.Position = Position;
            LastPos = Position;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jppo = new JigPromptPointOptions();
            jppo.UserInputControls = UserInputControls.NoZeroResponseAccepted | UserInputControls.NoNegativeResponseAccepted | UserInputControls.Accept3dCoordinates;
            jppo.Message = string.Format(Resources.X0PlaceDRALAVIKPartX1, Environment.NewLine, PartNo);

            PromptPointResult res = prompts.AcquirePoint(jppo);

            if (res.Status == PromptStatus.Cancel)
                return SamplerStatus.Cancel;

            Point3d pos = res.Value;
            // Exact comparison: any change, however small, triggers a redraw.
            if (pos != Position)
            {
                // LastPos records where the entities currently sit so WorldDraw moves them only by
                // the difference.
                LastPos = Position;
                Position = pos;
                return SamplerStatus.OK;
            }
            else
            {
                return SamplerStatus.NoChange;
            }
        }

        protected override bool WorldDraw(WorldDraw draw)
        {
            try
            {
                Matrix3d matDisp = Matrix3d.Displacement(Position - LastPos);

                foreach (Entity ent in Entities)
                {
                    // Each entity is moved by the step since the last draw; applying the full
                    // offset each time would add up the moves.
                    ent.TransformBy(matDisp);

                    // A clone is drawn and disposed at once, so the moved entity itself is not
                    // handed to the draw call.
                    using (Entity newent = ent.Clone() as Entity)
                    {
                        draw.Geometry.Draw(newent);
                    }
                }

                // Marks the new position as reached so the next redraw applies only further
                // movement.
                LastPos = Position;
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
