/*
 * Turns primitive descriptions into solids through a Builder and collects them in a list. On a
 * top-level painter it hands finished unions to Builder.InsertPart and forwards the builder's
 * NewSolid event to its own subscribers. Each Add method builds one solid tagged with the
 * ClassFromColor code and the current construction name, and reports its own failure instead of
 * throwing. BeginGroup and BeginDifference open a nested Sub painter, and the master refuses all
 * drawing while that sub is open. Disposing the sub clears the master's CurrentSub and passes the
 * sub's merged result to the master's AddUnion.
 */
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Geometry.Curves;
using Dravarix.Habitus.Model.Primitives;
using DRALAVIK.TeklaStructures.Utilities;
using DRALAVIK.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Media3D;
using Tekla.Structures.Model;
namespace DRALAVIK.TeklaStructures.Painter
{
    public class Painter : IPainter3D
    {
        public delegate void EventNewSolid(IEnumerable<Solid> solids);

        /// <summary>
        /// Static, so every painter, each Sub included, gets a distinct Id; the first one created
        /// gets 0 because NextId returns the value before incrementing it.
        /// </summary>
        private static int nextId;

        /// <summary>
        /// The sub opened by BeginGroup or BeginDifference and not yet disposed; while it is set,
        /// BeforeModification throws, so each painter has at most one open sub.
        /// </summary>
        private ISubPainter3D? CurrentSub;

        private static int NextId => nextId++;

        private int Id { get; set; }

        public override string ToString() => $"{Id}-{GetType().Name}";

        /// <summary>
        /// Any colour name not listed, including the empty default, maps to "4"; several gray and
        /// steel names share "1".
        /// </summary>
        public string ClassFromColor => ColorName switch
        {
            "BlueCoat" => "11",
            "DarkRedCoat" => "8",
            "RedCoat" => "9",
            "GrayCoat" => "1",
            "GraySteel" => "1",
            "SilverSteel" => "1",
            "BlueSilverSteel" => "1",
            "LightBrazenSteel" => "13",
            "BlackRubber" => "0",
            _ => "4",
        };

        /// <summary>
        /// A Sub keeps all its solids here until it is disposed, while a top-level painter empties
        /// the list at the end of each AddUnion.
        /// </summary>
        public List<Solid>? Solids { get; private set; } = null;

        internal Builder Builder { get; }

        public int DrawingLevel { get; set; } = 6;

        public string ColorName { get; set; } = string.Empty;

        /// <summary>
        /// Uses the painter's own construction name if set, otherwise the first non-empty name
        /// found walking up the Master chain; once the walk reaches the top painter, that painter's
        /// name is returned even if it is empty.
        /// </summary>
        private string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(CurrentConstructionName))
                {
                    return CurrentConstructionName ?? "";
                }

                object maybeSub = this;
                while (maybeSub is Sub s && string.IsNullOrEmpty(s.CurrentConstructionName))
                {
                    maybeSub = s.Master;
                }

                if (maybeSub is IPainter3D p)
                {
                    return p.CurrentConstructionName ?? "UNSPECIFIED";
                }

                return "UNKNOWN";
            }
        }

        public string SurfaceMapName { get; set; } = string.Empty;

        public string CurrentConstructionName { get; set; } = string.Empty;

        /// <summary>
        /// Only this constructor subscribes to Builder.NewSolid and sets SurfaceMapName; subs use
        /// the internal constructor and copy SurfaceMapName from their master instead.
        /// </summary>
        public Painter(Anchor? anchor = null)
        {
            SurfaceMapName = "Dralavik";
            Builder = new Builder(anchor);
            Solids = new List<Solid>();
            Id = NextId;

            Builder.NewSolid += Builder_NewSolid;
        }

        public event EventNewSolid? NewSolid;

        private void Builder_NewSolid(IEnumerable<Solid> solids)
        {
            NewSolid?.Invoke(solids);
        }

        internal Painter(Builder builder) 
        {
            this.Builder = builder ?? throw new ArgumentNullException(nameof(builder));
            Solids = new List<Solid>();
            Id = NextId;
        }

        public void Reset()
        {
            Solids!.Clear();
        }

        public virtual void LogEvaluationFailure(AnyPrimitive source)
        {
            Logger.LogAndPrint($"Failed to evaluate {source}");
            SkipPrimitive(source);
        }

        public virtual void SkipPrimitive(AnyPrimitive source) { }

        protected virtual void BeforeModification()
        {
            if (CurrentSub is not null)
            {
                throw new InvalidOperationException("Cannot draw to IPainter3D while a sub-group is open");
            }
        }

        /// <summary>
        /// A null solid, as ApplyAttributes returns after a failure, is ignored; otherwise the
        /// open-sub guard runs before the add.
        /// </summary>
        protected void AddSolid(Solid solid)
        {
            if (solid is null)
            {
                return;
            }
            else
            {
                BeforeModification();
                Solids!.Add(solid);
            }
        }

        /// <summary>
        /// Each call passes the whole list, not just the new solids. Only a top-level painter
        /// inserts anything, and it clears the list afterwards. With exactly one solid, that solid is
        /// passed whatever its identifier. With more, only solids whose model object has a valid
        /// identifier are passed.
        /// </summary>
        protected virtual void AddUnion(IEnumerable<Solid> solids)
        {
            if (solids is null)
            {
                throw new ArgumentNullException(nameof(solids));
            }
            else
            {
                BeforeModification();
                Solids!.AddRange(solids);

                // Subs only accumulate; their content reaches Builder.InsertPart once the
                // outermost Dispose passes it to a top-level painter.
                if (!(this is Sub))
                {
                    switch (Solids!.Count)
                    {
                        case 0:
                            break;
                        case 1:
                            Builder.InsertPart(Solids!.Take(1));
                            break;
                        default:
                            var parts = Solids.Where(s => s.ModelObject?.Identifier.IsValid() ?? false);
                            Builder.InsertPart(parts);
                            break;
                    }
                    // Runs even when nothing was inserted, so solids filtered out by the
                    // identifier check are dropped rather than carried into the next call.
                    Solids.Clear();
                }
            }
        }

        /// <summary>
        /// Stamps this painter's own CurrentConstructionName on the solid; any exception, such as
        /// one from a null solid, is shown to the user and null is returned, which AddSolid then
        /// skips.
        /// </summary>
        protected Solid ApplyAttributes(Solid solid)
        {
            try
            {
                solid.ConstructionName = CurrentConstructionName;

                return solid;
            }
            catch (Exception ex)
            {
                Logger.ShowExceptionMessage(ex);

                return null;
            }
        }

        /// <summary>
        /// Like every Add method down to AddRevolution, this builds one solid through Builder with
        /// the colour's class code, tags it and stores it; an exception goes to NotifyUser instead
        /// of propagating, so drawing continues with the next primitive.
        /// </summary>
        public void AddCuboid(CuboidData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Cuboid(data, ClassFromColor)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        public void AddCylinder(CylinderData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Cylinder(data, ClassFromColor)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        public void AddDish(DishData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Dish(data, ClassFromColor)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        public void AddPyramid(PyramidData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Pyramid(data, ClassFromColor)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        public void AddSnout(SnoutData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Snout(data, ClassFromColor)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        public void AddRectangularTorus(RectangularTorusData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.RectangularTorus(data, ClassFromColor)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        public void AddCircularTorus(CircularTorusData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.CircularTorus(data, ClassFromColor)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        public void AddExtrusion(ExtrusionData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Extrusion(data, ClassFromColor)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        public void AddRevolution(RevolutionData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Revolution(data, ClassFromColor)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// The message prefix joins Name and the method name, e.g. a construction named Clamp
        /// failing in AddCylinder gives "Clamp - AddCylinder()".
        /// </summary>
        private void NotifyUser(string method, Exception ex)
        {
            Logger.ShowExceptionMessage(Name + " - " + method + "()", ex);
        }

        /// <summary>
        /// Throws if a sub is already open; the caller must dispose the returned sub before drawing
        /// on this painter again.
        /// </summary>
        public ISubPainter3D BeginDifference()
        {
            BeforeModification();
            CurrentSub = new Difference(this);
            return CurrentSub;
        }

        public ISubPainter3D BeginGroup(Anchor anchor)
        {
            BeforeModification();

            CurrentSub = new Group(this, anchor);
            return CurrentSub;
        }

        public void AddBoxing(Spine spine, BoxingData data)
        {
            AddRectangleAlongSpine(spine, data.ToRectangleForSpineData());
        }

        public void AddTubing(Spine spine, TubingData data)
        {
            AddProfileAlongSpine(spine, data.ToProfileForSpineData());
        }

        public void AddRectangleAlongSpine(Spine spine, RectangleForSpineData data)
        {
            AddProfileAlongSpine(spine, new ProfileForSpineData(data));
        }

        public void AddAnnulusAlongSpine(Spine spine, AnnulusForSpineData data)
        {
            AddProfileAlongSpine(spine, new ProfileForSpineData(data));
        }

        /// <summary>
        /// Sweeps a profile along the straight segment from spine Start to End as one extrusion;
        /// only Start, End and YDirection of the spine are read.
        /// </summary>
        public void AddProfileAlongSpine(Spine spine, ProfileForSpineData data)
        {
            if (spine is null)
            {
                throw new ArgumentNullException(nameof(spine));
            }

            _ = data.Vertices.Any(v => v.FilletRadiusChange != 0 || v.PositionChange != new Dravarix.Habitus.Geometry.Vector2D(0, 0));

            var vector = spine.End - spine.Start;
            var length = vector.Length;

            // A zero-length spine adds a placeholder solid with no model object, named after this
            // method, so the painter still records one entry.
            if (length == 0)
            {
                AddSolid(ApplyAttributes(new Solid(MethodBase.GetCurrentMethod().Name, "Painter")));
                return;
            }

            var suggestedYDirection = spine.YDirection;
            var orientation = Orientation.FromZAndAdjustedY(vector, suggestedYDirection);

            // Rotates the profile axis into the frame's XY plane, with worldVertical perpendicular
            // to worldDirection; e.g. Axis (1,0) gives orientation.X and -orientation.Y, and Axis
            // (0,1) gives orientation.Y and orientation.X.
            var worldDirection = data.Axis.X * orientation.X + data.Axis.Y * orientation.Y;
            var worldVertical = data.Axis.Y * orientation.X - data.Axis.X * orientation.Y;

            // ToList forces the cast to PositionWithFillet here, before the try, so a vertex of
            // another type throws to the caller instead of reaching NotifyUser.
            var extrusionData = new ExtrusionData(
                    spine.Start,
                    worldVertical,
                    worldDirection,
                    new Point3D(0, 0, 0),
                    length,
                    data.Vertices.Cast<PositionWithFillet>().ToList());

            try
            {
                AddSolid(ApplyAttributes(Builder.Extrusion(extrusionData, ClassFromColor)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
            }
        }


        /// <summary>
        /// Draws into its own Solids through the inherited Add methods and never inserts by itself;
        /// on Dispose it hands the result of MergeUnion to the master's AddUnion.
        /// </summary>
        internal abstract class Sub : Painter, ISubPainter3D
        {
            internal readonly Painter Master;

            private bool Disposed;

            public Sub(Painter master) : this(master, master.Builder) { }

            /// <summary>
            /// Copies drawing level, colour and surface map from the master;
            /// CurrentConstructionName is not copied, so Name falls back to the master's name.
            /// </summary>
            public Sub(Painter master, Builder builder) : base(builder)
            {
                this.Master = master ?? throw new ArgumentNullException(nameof(master));
                DrawingLevel = master.DrawingLevel;
                ColorName = master.ColorName;
                SurfaceMapName = master.SurfaceMapName;
            }

            protected override void BeforeModification()
            {
                if (Disposed)
                {
                    throw new ObjectDisposedException(this.ToString());
                }
                else
                {
                    base.BeforeModification();
                }
            }

            /// <summary>
            /// The master's CurrentSub is cleared before AddUnion because the master's
            /// BeforeModification would otherwise throw; Disposed is set last, so a second Dispose
            /// throws ObjectDisposedException.
            /// </summary>
            public void Dispose()
            {
                BeforeModification();
                if (!Object.ReferenceEquals(Master.CurrentSub, this))
                {
                    throw new InvalidOperationException("Internal error: master prefers a different sub");
                }
                else
                {
                    Master.CurrentSub = null;
                    Master.AddUnion(MergeUnion());
                    Disposed = true;
                }
            }

            public abstract IEnumerable<Solid> MergeUnion();
        }

        private class Group : Sub
        {
            public Group(Painter master, Anchor anchor)
                : base(master, new Builder(master.Builder, anchor)) { }

            public override IEnumerable<Solid> MergeUnion() => Solids!;
        }

        private class Difference : Sub
        {
            public Difference(Painter master) : base(master) { }

            /// <summary>
            /// A skipped primitive before any positive leaves a placeholder in slot 0, so the next
            /// solid is treated as a negative rather than as the positive.
            /// </summary>
            public override void SkipPrimitive(AnyPrimitive source)
            {
                base.SkipPrimitive(source);
                if (Solids.Count == 0)
                {
                    // In a difference we must always have a positive so we
                    // insert a dummy solid when no positives were found.
                    AddSolid(new Solid("Skip", ToString()));
                }
            }

            /// <summary>
            /// When the list is empty, a nested union is united into one positive, or a placeholder
            /// if it has no solids; later unions are appended, so each of their solids becomes its
            /// own negative, because base AddUnion only accumulates inside a Sub.
            /// </summary>
            protected override void AddUnion(IEnumerable<Solid> solids)
            {
                if (solids is null)
                {
                    throw new ArgumentNullException(nameof(solids));
                }

                BeforeModification();
                if (Solids.Count == 0)
                {
                    // The first rule is that we must always have a positive.
                    var unified = solids.DefaultIfEmpty(new Solid("Union", ToString())).Aggregate(
                        (pre, next) => pre.Unite(next));
                    AddSolid(unified);
                }
                else
                {
                    base.AddUnion(solids);
                }
            }

            /// <summary>
            /// Folds left with Substract: [A, B, C] gives A.Substract(B).Substract(C), and since
            /// Substract returns its receiver the result is A with both cuts applied.
            /// </summary>
            public override IEnumerable<Solid> MergeUnion()
            {
                switch (Solids.Count)
                {
                    case 0:
                        return Enumerable.Empty<Solid>();
                    case 1:
                        return Enumerable.Repeat(Solids[0], 1);
                    default:
                        return Enumerable.Repeat(Solids.Aggregate((s1, s2) => s1.Substract(s2)), 1);
                }
            }
        }
    }
}
