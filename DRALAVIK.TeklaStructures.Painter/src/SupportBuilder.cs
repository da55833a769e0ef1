/*
 * Builds a support in the Tekla model: Build gets the support's construction from the Constructor,
 * anchors it, and paints each linked part of a construction group with one Painter. The painter's
 * NewSolid event calls back into InsertSolids, which depends on Current and index being set by the
 * Build loop for the member being painted. After each member an optional marker beam marks its
 * insertion position, and all visible views are redrawn at the end.
 */
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Model.Catalogs;
using Dravarix.Dralavik.Constructor;
using DRALAVIK.Support.Interface;
using DRALAVIK.TeklaStructures.Settings;
using DRALAVIK.TeklaStructures.Utilities;
using System;
using System.Linq;
using System.Windows.Media.Media3D;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;

namespace DRALAVIK.TeklaStructures.Painter
{
    public delegate void EventLog(string message);

    public class SupportBuilder
    {
        public event EventLog? Log;

        public ISupport? Support { get; set; }

        public bool AdjustPipeToOrigin { get; set; }

        private Model Model { get; set; } = new Model();

        /// <summary>
        /// Loaded once per instance; its ShowInsertionPosition flag is read for every member.
        /// </summary>
        private Settings.Settings Settings { get; set; } = DRALAVIK.TeklaStructures.Settings.Settings.Load();

        private static readonly Profiles Profiles = new Profiles();

        private const int START_INDEX = 0;

        private int index;

        private ConstructionPart? Current { get; set; }

        public SupportBuilder()
        {
        }

        public SupportBuilder(ISupport support)
        {
            if (support is null)
            {
                throw new ArgumentNullException(nameof(support));
            }

            this.Support = support;
        }

        public void Build(ISupport support)
        {
            this.Support = support;
            Build();
        }

        /// <summary>
        /// With AdjustPipeToOrigin, shifts the position back by the pipe vector, e.g. (100, 50, 0)
        /// with pipe (100, 0, 0) becomes (0, 50, 0); a missing pipe gives no shift, and the
        /// orientation is kept.
        /// </summary>
        private Anchor Anchor(Construction construction)
        {
            if (AdjustPipeToOrigin)
            {
                var pipeAxis = Support?.Pipe is null ? new Vector3D() : new Vector3D(Support.Pipe.X, Support.Pipe.Y, Support.Pipe.Z);

                return new Anchor(construction.Anchor.Position - pipeAxis, construction.Anchor.Orientation);
            }
            else
            {
                return construction.Anchor;
            }
        }

        private void Constructor_LogEvent(object? sender, LogEventArgs e)
        {
            Log?.Invoke($"SupportBuilder ({e.Severity}) : {e.Message}");
        }

        public void Build()
        {
            if (Support is null)
            {
                throw new ArgumentException("property Support can't be null");
            }

            // The handler is attached only around GetConstructionFor, so only messages raised
            // during that call reach Log.
            Constructor.LogEvent += Constructor_LogEvent;
            var construction = Constructor.GetConstructionFor(Support);
            Constructor.LogEvent -= Constructor_LogEvent;

            var anchor = Anchor(construction);
            var painter = new Painter(anchor);
            painter.NewSolid += InsertSolids;
            // index counts painted members only, starting at 0; a member without a linked object,
            // or a construction that is not a group, paints nothing and leaves index unchanged.
            index = START_INDEX;

            if (construction is ConstructionGroup g)
            {
                foreach (Construction member in g.Members)
                {
                    if (member is ConstructionPart p && p.LinkedObject is not null)
                    {
                        Current = p;
                        painter.Reset();
                        p.Paint(painter);
                        // The member's anchor is converted to global terms through the overall
                        // anchor before the marker is placed.
                        AddInsertionPosition(anchor.LocalToGlobal(p.Anchor));
                        index++;
                    }
                }
            }

            var views = ViewHandler.GetVisibleViews();
            while (views.MoveNext())
            {
                ViewHandler.RedrawView(views.Current);
            }
        }

        /// <summary>
        /// Runs inside p.Paint through the painter's NewSolid event, so Current and index refer to
        /// the member being painted. Only the first solid of each call is tagged: on the first
        /// member it is also passed with Support to AddDralavikAttributes, and then on every member
        /// with the linked part and index.
        /// </summary>
        void InsertSolids(System.Collections.Generic.IEnumerable<Solid> solids)
        {
            if (Current?.LinkedObject is IPart linked)
            {
                if (index == START_INDEX)
                {
                    var support = solids.FirstOrDefault();
                    if (support?.ModelObject is ModelObject modelObject)
                    {
                        Utilities.Builder.AddDralavikAttributes(modelObject, Support);
                    }
                }

                if (solids.FirstOrDefault() is Solid solid &&
                    solid.ModelObject is ModelObject modelObject2)
                {
                    Utilities.Builder.AddDralavikAttributes(modelObject2, linked, index);
                }

                // Commits once per event, and only when the current member's linked object is an
                // IPart.
                Model.CommitChanges();
            }
        }

        private void Merge(System.Collections.Generic.IEnumerable<Solid> solids)
        {
            var parts = solids.Select(s => s.ModelObject as Part).Where(p => p != null);
            var grouped = parts.GroupBy(p => p?.Class);
            foreach (var sameClass in grouped)
            {
                ModelObject? accumulated = sameClass.FirstOrDefault();
                foreach (var part in sameClass.Skip(1))
                {
                    var boolean = new BooleanPart { Type = BooleanPart.BooleanTypeEnum.BOOLEAN_ADD };
                    boolean.Father = accumulated;
                    if (part?.Identifier.IsValid() == true)
                    {
                        part.Class = "BlOpCl"; // Otherwise Tekla prints it twice
                    }

                    accumulated = boolean;
                }
            }
        }

        /// <summary>
        /// Inserts a 2 by 2 rectangular beam of length 2 centred on the local origin along Z, then
        /// moves it onto the anchor; the &amp;&amp; skips the move if the insertion fails.
        /// </summary>
        private void AddInsertionPosition(Anchor anchor)
        {
            if (Settings.ShowInsertionPosition)
            {
                var side = 2.0;

                var pos1 = new Point(0, 0, -side / 2);
                var pos2 = new Point(0, 0, side / 2);

                var marker = new Beam(pos1, pos2)
                {
                    Profile = { ProfileString = Profiles.Rectangle(side, side) },
                    Position =
                            {
                                Depth = Position.DepthEnum.MIDDLE,
                                Plane = Position.PlaneEnum.MIDDLE
                            },
                    Material =
                            {
                                MaterialString = "acc. manu."
                            },
                    Class = "0"
                };
                _ = marker.Insert() && marker.Move(anchor);
            }
        }
    }
}
