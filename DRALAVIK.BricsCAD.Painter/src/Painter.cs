/*
 * Collects 3D primitives into a list of solids and turns them into CAD parts. Each Add method asks
 * the Builder for a solid, stamps it with the construction name and an optional catalog color, and
 * appends it to Solids. BeginDifference and BeginGroup open one nested sub-painter at a time.
 * While a sub is open the master refuses to draw, and disposing the sub hands its merged result to
 * the master's AddUnion. On a painter that is not a Sub, AddUnion unites everything collected and
 * inserts it through Builder.InsertPart; inside a Sub it only accumulates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Media3D;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Geometry.Curves;
using Dravarix.Habitus.Model.Primitives;
using DRALAVIK.Utilities.Logging;

namespace DRALAVIK.BricsCAD.Painter
{
    public class Painter : IPainter3D
    {
        /// <summary>
        /// The event is re-raised from the Builder's own NewSolid event, but only the public
        /// constructor subscribes to it, so painters built with the internal constructor (every
        /// Sub) never raise it.
        /// </summary>
        public delegate void EventNewSolid(Teigha.DatabaseServices.Solid3d entity);
        public event EventNewSolid? NewSolid;

        /// <summary>
        /// This counter is shared by all painters and advanced once per construction, so each
        /// instance gets its own number for ToString.
        /// </summary>
        private static int nextId = 0;

        int Id { get; set; }

        public string? SurfaceMapName { get; set; }

        internal Builder Builder { get; }
        /// <summary>
        /// Gives, for example, "3-Difference". It appears in every trace line and in the names of
        /// placeholder solids.
        /// </summary>
        public override string? ToString() => $"{Id}-{GetType().Name}";
        /// <summary>
        /// This uses post-increment, so the first painter created gets Id 0 and the counter then
        /// moves to 1.
        /// </summary>
        private static int NextId { get { return nextId++; } }

        [System.Diagnostics.Conditional("DEBUG")]
        private void Log(object o) { }
        [System.Diagnostics.Conditional("DEBUG")]
        private void Log(string s) { }

        /// <summary>
        /// Builds labels by prepending ", " to each entry. For NewType "AddUnion" and solids of
        /// type T1 and T2, Type becomes "AddUnion (, T1, T2)", and Name becomes the same pattern
        /// starting with this painter's ToString. An empty list gives "AddUnion ()".
        /// </summary>
        private void GetNameAndTypeCombined(IList<Solid> SolidList, string NewType, out string Type, out string Name)
        {
            var sType = NewType + " (";
            var sName = $"{this} (";

            SolidList.ToList().ForEach(solid =>
            {
                sName += ", " + solid.Name;
                sType += ", " + solid.Type;
            });

            sType += ")";
            sName += ")";
            Type = sType;
            Name = sName;
        }

        /// <summary>
        /// The cache is static, so every painter shares it. Each color name is resolved through
        /// Settings3D only on first use and never refreshed afterwards.
        /// </summary>
        private static readonly Dictionary<string, Teigha.Colors.Color> ColorCache = new();

        private Teigha.Colors.Color Color
        {
            get
            {
                if (!ColorCache.TryGetValue(ColorName, out var pc))
                {
                    var rgb = Settings3D.Instance.GetColor(ColorName);
                    pc = Teigha.Colors.Color.FromRgb(rgb.Item1, rgb.Item2, rgb.Item3);
                    ColorCache.Add(ColorName, pc);
                }
                return pc;
            }
        }

        /// <summary>
        /// Solids collected so far. The list is emptied by Reset and after a top-level AddUnion has
        /// inserted them.
        /// </summary>
        internal IList<Solid> Solids { get; private set; }
        public int DrawingLevel { get; set; } = 6;
        public string ColorName { get; set; } = string.Empty;
        public string? CurrentConstructionName { get; set; } = null;
        /// <summary>
        /// Resolution order: this painter's own construction name; otherwise walk up through Master
        /// while each Sub's name is empty; then take the first painter with a name. If the walk
        /// reaches the top painter and its name is null, the result is "UNSPECIFIED", but an empty
        /// string is returned as is.
        /// </summary>
        private string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(CurrentConstructionName)) return CurrentConstructionName!;
                object painter = this;
                while (painter is Sub p && string.IsNullOrEmpty(p.CurrentConstructionName))
                    painter = p.Master;
                return painter is IPainter3D ip3 ? (ip3.CurrentConstructionName ?? "UNSPECIFIED") : "UNKNOWN";
            }
        }

        /// <summary>
        /// The single open sub-painter. While it is set, BeforeModification throws. Deeper nesting
        /// is done by opening a sub on the sub itself, since a Sub is a Painter too.
        /// </summary>
        private ISubPainter3D? CurrentSub = null;

        /// <summary>
        /// This constructor owns a fresh Builder and forwards that Builder's NewSolid
        /// notifications.
        /// </summary>
        public Painter()
        {
            Builder = new Builder();
            Solids = new List<Solid>();
            Id = NextId;
            Builder.NewSolid += Builder_NewSolid;
            Console.WriteLine($"{this}()");
        }

        /// <summary>
        /// Used by Sub to share the master's Builder, or one derived from it. No event subscription
        /// is made here.
        /// </summary>
        internal Painter(Builder builder)
        {
            Builder = builder ?? throw new ArgumentNullException(nameof(builder));
            Solids = new List<Solid>();
            Id = NextId;
            Console.WriteLine($"{this}()");
        }

        private void Builder_NewSolid(Teigha.DatabaseServices.Solid3d entity)
        {
            NewSolid?.Invoke(entity);
        }

        /// <summary>
        /// Clears the list without disposing the solids and without the open-sub check.
        /// </summary>
        public void Reset() => Solids.Clear();

        /// <summary>
        /// Logs the failure, then delegates to SkipPrimitive so that a Difference can fill its base
        /// slot.
        /// </summary>
        public virtual void LogEvaluationFailure(AnyPrimitive source)
        {
            Logger.LogAndPrint($"Failed to evaluate {source}");
            SkipPrimitive(source);
        }

        public virtual void SkipPrimitive(AnyPrimitive source)
        {
            Console.WriteLine($"{this}.{System.Reflection.MethodBase.GetCurrentMethod()?.Name}()");
        }

        /// <summary>
        /// Every mutation (AddSolid, AddUnion, BeginDifference, BeginGroup) passes through this
        /// guard first.
        /// </summary>
        protected virtual void BeforeModification()
        {
            if (CurrentSub != null) throw new InvalidOperationException("Cannot draw to IPainter3D while a sub-group is open");
        }

        /// <summary>
        /// A sub-painter opened by BeginDifference or BeginGroup. It copies the master's level,
        /// color name and surface map, but not its construction name; the Name property reaches
        /// that through Master instead.
        /// </summary>
        internal abstract class Sub : Painter, ISubPainter3D
        {
            internal readonly Painter Master;

            public Sub(Painter master) : this(master, master.Builder) { }

            public Sub(Painter master, Builder builder) : base(builder)
            {
                Master = master ?? throw new ArgumentNullException(nameof(master));
                DrawingLevel = master.DrawingLevel;
                ColorName = master.ColorName;
                SurfaceMapName = master.SurfaceMapName;
            }

            private bool Disposed = false;

            private void ThrowIfDisposed()
            {
                if (Disposed) throw new ObjectDisposedException(ToString());
            }

            /// <summary>
            /// Checks for disposal before the base check for an open sub, so use after Dispose
            /// reports ObjectDisposedException.
            /// </summary>
            protected override void BeforeModification()
            {
                ThrowIfDisposed();
                base.BeforeModification();
            }

            /// <summary>
            /// Produces the solids this sub passes to Master.AddUnion when it is disposed.
            /// </summary>
            public abstract IEnumerable<Solid> MergeUnion();

            /// <summary>
            /// The order of steps matters. BeforeModification rejects a double Dispose and a sub
            /// that still has its own sub open. CurrentSub must be cleared before Master.AddUnion,
            /// because that call runs the master's BeforeModification, which throws while a sub is
            /// set. Disposed is set only once the hand-over has returned.
            /// </summary>
            public void Dispose()
            {
                Console.WriteLine($"{this}.{System.Reflection.MethodBase.GetCurrentMethod()?.Name}()");
                BeforeModification();
                if (Master.CurrentSub != this) throw new InvalidOperationException("Internal error: master prefers a different sub");
                Master.CurrentSub = null;
                Master.AddUnion(MergeUnion());
                Disposed = true;
            }
        }

        /// <summary>
        /// A null solid is ignored before the guard runs. ApplyAttributes returns null on failure,
        /// so that primitive is simply dropped.
        /// </summary>
        internal void AddSolid(Solid solid)
        {
            if (null == solid) return;
            BeforeModification();
            Solids.Add(solid);
        }

        /// <summary>
        /// Appends the given solids to this painter's list. Only a painter that is not a Sub then
        /// empties the list into the Builder: nothing for zero solids, the solid as is for one, and
        /// a single united solid for more.
        /// </summary>
        internal virtual void AddUnion(IEnumerable<Solid> solids)
        {
            Console.WriteLine($"{this}.{System.Reflection.MethodBase.GetCurrentMethod()?.Name}({solids.Count()} solids)");
            if (solids == null) throw new ArgumentNullException(nameof(solids));
            BeforeModification();
            foreach (var solid in solids) Solids.Add(solid);
            // If sub-group, do not merge: just add to parent's solids we just did that above
            // Null solids are excluded from the union and disposed
            if (this is not Sub)
                switch (Solids.Count)
                {
                    case 0:
                        // Don't add anything, keep the group empty
                        break;
                    case 1:
                        // Group with one child may be added as is
                        Builder.InsertPart(Solids[0]);
                        Solids.Clear();
                        break;
                    default:
                        {
                            // Non-empty solids are united. Empty ones are disposed and their
                            // labels appended after " Skipped: ". Null entries land in neither
                            // list and are dropped by the Clear. For example, with valid A and B
                            // and empty C, Type becomes "AddUnion (, A, B) Skipped: AddUnion (,
                            // C)" using their types.
                            IList<Solid> SolidsUnion = Solids.Where(solid => solid != null && !solid.IsNull).ToList();
                            GetNameAndTypeCombined(SolidsUnion, MethodBase.GetCurrentMethod()?.Name ?? "", out var Type, out var Name);
                            List<Solid> SolidsDispose = Solids.Where(solid => solid != null && solid.IsNull).ToList();
                            SolidsDispose.ForEach(solid => solid.Dispose());
                            GetNameAndTypeCombined(SolidsDispose, MethodBase.GetCurrentMethod()?.Name ?? "", out var disposeType, out var disposeName);
                            Type += " Skipped: " + disposeType;
                            Name += " Skipped: " + disposeName;
                            // Unite disposes each right-hand operand, so after this only the first
                            // solid in the list survives and carries the result. If every solid is
                            // empty, nothing is inserted.
                            if (SolidsUnion.Count == 0) { Solids.Clear(); break; }
                            // This folds left as ((s1 ∪ s2) ∪ s3), so SolidsUnion[0] is modified
                            // in place and returned.
                            var parts = SolidsUnion.Aggregate((s1, s2) => s1.Unite(s2));
                            // Wrapping the value in a one-element sequence and taking First yields
                            // parts itself.
                            var solid = Enumerable.Repeat(parts, 1).First();
                            solid.Name = Name;
                            solid.Type = Type;
                            Builder.InsertPart(solid);
                            Solids.Clear();
                            // This group contains multiple children that should be merged in one single solid
                            break;
                        }
                }
        }

        /// <summary>
        /// When catalog colors are off, the solid keeps whatever color its database defaults gave
        /// it.
        /// </summary>
        internal void ApplyColor(Solid solid)
        {
            if (Settings3D.Instance.UseColorsFromCatalog)
                solid.Color = Color;
        }

        /// <summary>
        /// Any exception here is shown to the user and turns into a null return, which AddSolid
        /// then ignores. Such failures therefore never reach NotifyUser.
        /// </summary>
        internal Solid ApplyAttributes(Solid solid)
        {
            try
            {
                Console.WriteLine($"{this}.{System.Reflection.MethodBase.GetCurrentMethod()?.Name}()");
                solid.ConstructionName = CurrentConstructionName;
                ApplyColor(solid);
                return solid;
            }
            catch (Exception ex)
            {
                Logger.ShowExceptionMessage(ex);
                return null!;
            }
        }
#pragma warning disable CS8618 // Non-nullable field is uninitialized.

        /// <summary>
        /// Each Add method follows the same pattern. Exceptions from the Builder, and the
        /// InvalidOperationException AddSolid raises while a sub is open, are reported through
        /// NotifyUser instead of propagating.
        /// </summary>
        public void AddCuboid(CuboidData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Cuboid(data)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod()?.Name ?? "", ex);
            }
        }

        public void AddCylinder(CylinderData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Cylinder(data)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod()?.Name ?? "", ex);
            }
        }

        public void AddDish(DishData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Dish(data)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod()?.Name ?? "", ex);
            }
        }

        public void AddPyramid(PyramidData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Pyramid(data)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod()?.Name ?? "", ex);
            }
        }

        public void AddSnout(SnoutData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Snout(data)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod()?.Name ?? "", ex);
            }
        }

        public void AddRectangularTorus(RectangularTorusData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.RectangularTorus(data)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod()?.Name ?? "", ex);
            }
        }

        public void AddCircularTorus(CircularTorusData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.CircularTorus(data)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod()?.Name ?? "", ex);
            }
        }

        public void AddExtrusion(ExtrusionData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Extrusion(data)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod()?.Name ?? "", ex);

            }
        }

        public void AddRevolution(RevolutionData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Revolution(data)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod()?.Name ?? "", ex);
            }
        }

        private void NotifyUser(string method, Exception ex)
        {
            // AmbiguousOutput errors are only logged, and only when SuppressEInvalidExceptions is
            // set. Every other error, or that one with the setting off, is shown to the user.
            if (ex is Teigha.Runtime.Exception ex3 && ex3.ErrorStatus == Teigha.Runtime.ErrorStatus.AmbiguousOutput)
                if (Settings3D.Instance.SuppressEInvalidExceptions)
                {
                    Logger.LogAndPrint($"{Name} - {method}()");
                    Logger.LogAndPrint(ex);
                    return;
                }
            Logger.ShowExceptionMessage($"{Name} - {method}()", ex);
        }

        /// <summary>
        /// Creates a subdrawing where the 1st member is the base solid and all following members
        /// are substracted from it.
        /// </summary>
        public ISubPainter3D BeginDifference()
        {
            Console.WriteLine($"{this}.{System.Reflection.MethodBase.GetCurrentMethod()?.Name}()");
            // The guard runs before CurrentSub is replaced, so calling Begin twice without Dispose
            // throws rather than losing the first sub.
            BeforeModification();
            CurrentSub = new Difference(this);
            return CurrentSub;
        }

        public ISubPainter3D BeginGroup(Anchor anchor)
        {
            Console.WriteLine($"{this}.{System.Reflection.MethodBase.GetCurrentMethod()?.Name}()");
            BeforeModification();
            // Unlike Difference, a Group builds through a new Builder made from the master's
            // Builder and the anchor.
            CurrentSub = new Group(this, anchor);
            return CurrentSub;
        }

        /// <summary>
        /// Boxing data goes through AddRectangleAlongSpine into AddProfileAlongSpine, and each step
        /// writes its own trace line.
        /// </summary>
        public void AddBoxing(Spine spine, BoxingData data)
        {
            Console.WriteLine($"{this}.{System.Reflection.MethodBase.GetCurrentMethod()?.Name}()");
            AddRectangleAlongSpine(spine, data.ToRectangleForSpineData());
        }

        public void AddTubing(Spine spine, TubingData data)
        {
            Console.WriteLine($"{this}.{System.Reflection.MethodBase.GetCurrentMethod()?.Name}()");
            AddProfileAlongSpine(spine, data.ToProfileForSpineData());
        }

        public void AddRectangleAlongSpine(Spine spine, RectangleForSpineData data)
        {
            Console.WriteLine($"{this}.{System.Reflection.MethodBase.GetCurrentMethod()?.Name}()");
            AddProfileAlongSpine(spine, new ProfileForSpineData(data));
        }

        public void AddAnnulusAlongSpine(Spine spine, AnnulusForSpineData data)
        {
            Console.WriteLine($"{this}.{System.Reflection.MethodBase.GetCurrentMethod()?.Name}()");
            AddProfileAlongSpine(spine, new ProfileForSpineData(data));
        }

        /// <summary>
        /// Extrudes the profile along the straight segment from spine.Start to spine.End, using the
        /// spine length as the extrusion height.
        /// </summary>
        public void AddProfileAlongSpine(Spine spine, ProfileForSpineData data)
        {
            Console.WriteLine($"{this}.{System.Reflection.MethodBase.GetCurrentMethod()?.Name}()");
            if (spine == null) throw new ArgumentNullException(nameof(spine));

            // Per-vertex fillet and position changes are reported but not applied; the vertices
            // are used with their base values.
            if (data.Vertices.Any(v => v.FilletRadiusChange != 0 || v.PositionChange != new Vector2D(0, 0)))
                Console.WriteLine($"WARNING: {new NotImplementedException("profiles with nonzero DX/DY/DRAD not implemented")}");

            var spineVector = spine.End - spine.Start;

            var spineLength = spineVector.Length;

            var axisY = spine.YDirection;

            // This is an exact zero comparison. A zero-length spine adds an empty named solid
            // instead of an extrusion, which a later multi-solid AddUnion disposes and lists as
            // skipped.
            if (0 == spineLength)
            {
                AddSolid(ApplyAttributes(new Solid(MethodBase.GetCurrentMethod()?.Name ?? "", "Painter")));
                return;
            }
            // The frame has Z along the spine and Y derived from spine.YDirection.
            var spineOrientation = Orientation.FromZAndAdjustedY(spineVector, axisY);

            // Rotates the profile axis into the spine frame. For Axis (1,0) this gives localAxisX
            // = X and localAxisY = -Y; these are then passed as the extrusion's Z and X directions
            // respectively.
            var localAxisX = data.Axis.X * spineOrientation.X + data.Axis.Y * spineOrientation.Y;
            var localAxisY = data.Axis.Y * spineOrientation.X - data.Axis.X * spineOrientation.Y;

            //Transform our Input to predifined values
            var extrusionData = new ExtrusionData(start: spine.Start,
                                directionOfX: localAxisY,
                                directionOfZ: localAxisX,
                                offset: new Point3D(0, 0, 0),
                                height: spineLength,
                                vertices: data.Vertices.Cast<PositionWithFillet>().ToList());
            // A null spine throws earlier, outside this try, so it propagates to the caller
            // instead of reaching NotifyUser.
            try
            {
                //transfer our Input to the Builder
                AddSolid(ApplyAttributes(Builder.Extrusion(extrusionData)));
            }
            catch (Exception ex)
            {
                NotifyUser(MethodBase.GetCurrentMethod()?.Name ?? "", ex);
            }
        }
#pragma warning restore CS8618 // Non-nullable field is uninitialized.

        /// <summary>
        /// Hands its collected solids to the master unchanged. The master then unites them, if it
        /// is not a Sub, or keeps accumulating them.
        /// </summary>
        private class Group : Sub
        {
            public Group(Painter master, Anchor anchor) : base(master, new Builder(master.Builder, anchor)) { }

            public override IEnumerable<Solid> MergeUnion()
            {
                Console.WriteLine($"{this}.{System.Reflection.MethodBase.GetCurrentMethod()?.Name}()");
                return Solids;
            }
        }

        /// <summary>
        /// The first collected solid is the base and every later one is subtracted from it.
        /// </summary>
        private class Difference : Sub
        {
            public Difference(Painter master) : base(master) { }

            /// <summary>
            /// If no base exists yet, an empty placeholder takes the base slot. The next primitive
            /// is then still treated as a subtrahend rather than becoming the base.
            /// </summary>
            public override void SkipPrimitive(AnyPrimitive source)
            {
                Console.WriteLine($"{this}.{System.Reflection.MethodBase.GetCurrentMethod()?.Name}()");
                base.SkipPrimitive(source);
                if (Solids.Count == 0)
                    AddSolid(new Solid("Skip", ToString()));
            }

            /// <summary>
            /// When the base slot is empty, a nested union becomes the base as a single united
            /// solid. Once a base exists, the solids are only appended, since this is a Sub, so
            /// each one is later subtracted separately.
            /// </summary>
            internal override void AddUnion(IEnumerable<Solid> solids)
            {
                Console.WriteLine($"{this}.{System.Reflection.MethodBase.GetCurrentMethod()?.Name}({solids.Count()} solids)");
                if (solids == null) throw new ArgumentNullException(nameof(solids));
                BeforeModification();
                if (Solids.Count == 0)
                {
                    // Solids is empty on this branch, so the labels only carry the method name and
                    // this painter's ToString.
                    GetNameAndTypeCombined(Solids, MethodBase.GetCurrentMethod()?.Name ?? "", out var Type, out var Name);
                    // The fold starts from a fresh empty solid. Unite disposes each input, so only
                    // the seed carries the result; with no inputs the seed comes back empty.
                    var subtractions = solids.Aggregate(new Solid("Union", ToString()), (pre, next) => pre.Unite(next));

                    // An empty union is replaced with a placeholder so that the base slot is still
                    // filled.
                    if (subtractions.IsNull)
                    {
                        subtractions.Dispose();
                        subtractions = new Solid("Skip difference", $"{ToString()}." +
                            $"{MethodBase.GetCurrentMethod()?.Name} - Unite returns null solid (Name: {Name} / Type: {Type})");
                    }
                    else
                    {
                        subtractions.Name = Name;
                        subtractions.Type = Type;
                    }
                    AddSolid(subtractions);
                }
                else base.AddUnion(solids);
            }

            /// <summary>
            /// Zero solids yield nothing and one yields the base untouched. With more, the fold
            /// computes ((base − s1) − s2). Substract disposes each subtrahend and returns
            /// Solids[0], which is then relabelled, or replaced by a diagnostic placeholder if the
            /// result is empty.
            /// </summary>
            public override IEnumerable<Solid> MergeUnion()
            {
                Console.WriteLine($"{this}.{System.Reflection.MethodBase.GetCurrentMethod()?.Name}()");
                switch (Solids.Count)
                {
                    case 0:
                        return Enumerable.Empty<Solid>();
                    case 1:
                        return Enumerable.Repeat(Solids[0], 1);
                    default:
                        {
                            GetNameAndTypeCombined(Solids, MethodBase.GetCurrentMethod()?.Name ?? "", out var Type, out var Name);
                            // Wraps the single fold result in a one-element list, so the loop
                            // below runs exactly once.
                            List<Solid> SubtractionSolid = Enumerable.Repeat(Solids.Aggregate((s1, s2) => s1.Substract(s2)), 1).ToList();

                            for (int i = 0; i < SubtractionSolid.Count; i++)
                            {
                                Solid SolidCheck = SubtractionSolid[i];
                                if (SolidCheck.IsNull)
                                {
                                    SolidCheck.Dispose();
                                    SubtractionSolid[i] = new($"Skip difference MergeUnion", $"{MethodBase.GetCurrentMethod()?.Name} " +
                                        $"- Subtract returns null solid (Name : {Name} / Type: {Type})");
                                }
                                else
                                {
                                    SolidCheck.Name = Name;
                                    SolidCheck.Type = Type;
                                }
                            }

                            return SubtractionSolid;
                        }
                }
            }
        }
    }
}
