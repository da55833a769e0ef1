/*
 * Builds 3D solids from primitive data and delivers them through the NewSolid event. Each Add*
 * call runs the data through the IBuilder, stamps the construction name and color on the result,
 * and queues it in Solids. BeginGroup and BeginDifference open one sub-painter at a time, and the
 * master refuses further drawing until that sub is disposed. Disposing the sub merges its solids
 * and passes them to the master's AddUnion. On a top-level painter, AddUnion unites the queued
 * solids color by color, combines them, raises NewSolid and clears the queue. Callers must call
 * Begin…, draw into the returned sub, and then dispose it.
 */
using System.Reflection;
using System.Windows.Media.Media3D;
using Dravarix.Habitus.Model.Primitives;
using DRALAVIK.Utilities.Logging;

namespace DRALAVIK.Painter
{

    /// <summary>
    /// Two invalid colors count as equal whatever their RGB. An invalid color never equals a valid
    /// one, and valid colors compare by RGB alone.
    /// </summary>
    internal class ColorComparer : IEqualityComparer<ISolidColor>
    {
        public static ColorComparer Instance = new ColorComparer();
        public bool Equals(ISolidColor? x, ISolidColor? y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
                return false;
            // Example: invalid 0xFF0000 and invalid 0x00FF00 are equal, and invalid 0xFF0000 and
            // valid 0xFF0000 are not.
            if (!x.IsValid || !y.IsValid)
                return x.IsValid == y.IsValid;
            return x.RGB == y.RGB;
        }
        public int GetHashCode(ISolidColor obj)
        {
            // Every invalid color hashes to 0, which keeps the hash consistent with Equals
            // treating all invalid colors as one value.
            if (obj == null || !obj.IsValid)
                return 0;
            return obj.RGB;
        }
    }

    /// <summary>
    /// IsValid is always false, so under ColorComparer every PainterColor equals every other,
    /// whatever rgb it was given.
    /// </summary>
    internal class PainterColor : ISolidColor
    {
        public bool IsValid => false;
        public int RGB { get; private set; }
        public PainterColor(int rgb) => RGB = rgb;
    }

    /// <summary>
    /// Represents an object for building 3D geometry
    /// </summary>
    public class Painter : IPainter3D, IDisposable
    {
        public delegate void EventNewSolid(Solid solid);
        /// <summary>
        /// Shared counter for NextId. Every Painter, subs included, takes the next value at
        /// construction, so ids run 0, 1, 2 in creation order.
        /// </summary>
        private static int nextId = 0;
        internal IBuilder Builder { get; private set; }
        private static int NextId { get { int id = nextId; nextId++; return id; } }
        private int Id { get; set; }
        /// <summary>
        /// Gives text such as "3-Group". Difference uses it for the names of its placeholder solids
        /// and Sub uses it in the ObjectDisposedException message.
        /// </summary>
        public override string ToString() { return $"{Id}-{GetType().Name}"; }
        /// <summary>
        /// Pending solids. A top-level painter empties the list after every AddUnion, while a sub
        /// keeps its solids until MergeUnion runs on dispose.
        /// </summary>
        public List<Solid> Solids { get; private set; }
        /// <remarks>Optimised for debug</remarks>
        private string Name
        {
            // Uses this painter's own construction name if it has one. Otherwise it walks up
            // through Sub masters to the first painter with a name, or to the top painter. An
            // empty name at the top is returned as it is, because "UNSPECIFIED" only replaces
            // null.
            get
            {
                if (!string.IsNullOrEmpty(CurrentConstructionName))
                    return CurrentConstructionName;
                object root = this;
                while (root is Sub p && string.IsNullOrEmpty(p.CurrentConstructionName))
                    root = p.Master;
                if (root is IPainter3D painter)
                    return painter.CurrentConstructionName ?? "UNSPECIFIED";
                return "UNKNOWN";
            }
        }

        /// <summary>
        /// Public entry point, since the constructor is internal. It also sets SurfaceMapName,
        /// which subs later copy.
        /// </summary>
        public static Painter Create(IBuilder builder)
        {
            Painter painter;
            painter = new Painter(builder)
            {
                SurfaceMapName = "Dralavik"
            };
            return painter;
        }

        public int DrawingLevel { get; set; } = 6;
        public string ColorName { get; set; } = string.Empty;
        public string SurfaceMapName { get; set; } = string.Empty;
        public string CurrentConstructionName { get; set; } = string.Empty;

        /// <summary>
        /// Not null while a sub-painter is open. BeforeModification throws in that state, and the
        /// sub's Dispose resets it to null.
        /// </summary>
        private ISubPainter3D? CurrentSub = null; // Для отслеживания "вложенной модификации" и защиты от неё


        internal Painter(IBuilder builder)
        {
            // A null builder fails here rather than at the first Add* call.
            Builder = builder ?? throw new ArgumentNullException(nameof(builder));
            Solids = new List<Solid>();
            Id = NextId;
        }

        /// <summary>
        /// Raised only from Result, which runs only on a painter that is not a Sub.
        /// </summary>
        public event EventNewSolid? NewSolid;

        /// <summary>
        /// Groups the solids by ColorName and unites each group into its first solid, which Unite
        /// mutates. A solid whose union throws is kept as a separate entry. The group results and
        /// kept solids are then combined into one solid. Example: red A, red B and blue C give A∪B
        /// and C, which are combined and raised once. If Combine returns null, nothing is raised.
        /// </summary>
        private void Result(IEnumerable<Solid> solids)
        {   // Try to Unite all spheres of the same color first. It speeds up operations a lot. From 1 hour to 5 minutes.
            List<Solid> temp = new();
            var grouped = solids.GroupBy(s => s.ColorName);
            foreach (var group in grouped)
            {
                // GroupBy never yields an empty group, so First cannot fail.
                Solid baseGraphic = group.First();
                foreach(var solid in group.Skip(1))
                {
                    try
                    {
                        baseGraphic = baseGraphic.Unite(solid);
                    }
                    catch
                    {
                        temp.Add(solid);
                    }
                }
                temp.Add( baseGraphic );
            }
            // For a single entry Combine returns that same solid, and when it fails it returns
            // null.
            var combined = Solid.Combine(temp);
            if (combined != null)
                NewSolid?.Invoke(combined);
        }

        public void Reset()
        {
            // Drops the pending solids without emitting them.
            Solids.Clear();
        }

        public virtual void LogEvaluationFailure(AnyPrimitive source)
        {
            Logger.LogAndPrint($"Failed to evaluate {source}");
            // Goes through the virtual SkipPrimitive so that Difference can insert its
            // placeholder.
            SkipPrimitive(source);
        }

        public virtual void SkipPrimitive(AnyPrimitive source)
        {
            // NOP in this implementation
        }

        protected virtual void BeforeModification()
        {
            // Blocks drawing while a sub is open. Sub adds a disposed check on top of this, so
            // nested subs are guarded the same way.
            if (CurrentSub != null) throw new InvalidOperationException("Cannot draw to IPainter3D while a sub-group is open");
        }

        protected void AddSolid(Solid? solid)
        {
            // A null result is ignored before the open-sub check, so it never throws.
            if (solid == null)
                return;
            BeforeModification();
            Solids.Add(solid);
        }

        /// <summary>
        /// Sub.Dispose calls this on the master. On a top-level painter it also emits whatever was
        /// already queued by direct Add* calls, so directly drawn solids go out only together with
        /// the next sub's union.
        /// </summary>
        protected virtual void AddUnion(IEnumerable<Solid> solids)
        {
            if (solids == null)
            {
                throw new ArgumentNullException(nameof(solids));
            }
            BeforeModification();
            Solids.AddRange(solids);

            // A Sub master only accumulates, so results bubble up until a top-level painter emits
            // them.
            if(this is not Sub)
            {
                switch (Solids.Count)
                {
                    case 0:
                        break;
                    // A lone solid is emitted even when HasValue is false. With two or more, the
                    // empty ones are filtered out.
                    case 1:
                        Result(Solids.Take(1));
                        break;
                    default:
                        var notEmptySolids = Solids.Where(s => s.HasValue);
                        Result(notEmptySolids);
                        break;
                }
                // Emitted solids belong to the receiver now (it may unite and dispose them).
                Solids.Clear();
            }
        }

        /// <summary>
        /// Ensure the solid has valid color attribute for CAD-side
        /// </summary>
        protected void ApplyColor(Solid solid)
        {
            // Settings.Instance throws if Init was never called. ApplyAttributes catches that, so
            // the solid is dropped and the exception is shown.
            if (Settings.Instance.UseColorsFromCatalog)
            {   // Use ColorName as name in the color dictionary.
                solid.ColorName = this.ColorName;
            }
        }
        /// <summary>
        /// Any exception here is shown to the user and the method returns null, so the following
        /// AddSolid adds nothing.
        /// </summary>
        protected Solid? ApplyAttributes(Solid? solid)
        {
            try
            {
                solid.ConstructionName = CurrentConstructionName;
                ApplyColor(solid);
                return solid;
            }
            catch (Exception ex)
            {
                Logger.ShowExceptionMessage(ex);
            }
            return null;
        }

        /// <summary>
        /// Every Add* method follows the same path: builder, then attributes, then AddSolid.
        /// Exceptions, including the InvalidOperationException raised while a sub is open, are
        /// reported through NotifyUser instead of being thrown to the caller.
        /// </summary>
        public void AddCuboid(CuboidData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Cuboid(data)));
            }
            catch (Exception exception)
            {
                // Passes the running method's name, for example "AddCuboid", into the message
                // title.
                NotifyUser(MethodBase.GetCurrentMethod()?.Name, exception);
            }
        }

        public void AddCylinder(CylinderData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Cylinder(data)));
            }
            catch (Exception exception)
            {
                NotifyUser(MethodBase.GetCurrentMethod()?.Name, exception);
            }
        }

        public void AddDish(DishData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Dish(data)));
            }
            catch (Exception exception)
            {
                NotifyUser(MethodBase.GetCurrentMethod()?.Name, exception);
            }
        }

        public void AddPyramid(PyramidData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Pyramid(data)));
            }
            catch (Exception exception)
            {
                NotifyUser(MethodBase.GetCurrentMethod()?.Name, exception);
            }
        }

        public void AddSnout(SnoutData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Snout(data)));
            }
            catch (Exception exception)
            {
                NotifyUser(MethodBase.GetCurrentMethod()?.Name, exception);
            }
        }

        public void AddRectangularTorus(RectangularTorusData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.RectangularTorus(data)));
            }
            catch (Exception exception)
            {
                NotifyUser(MethodBase.GetCurrentMethod()?.Name, exception);
            }
        }

        public void AddCircularTorus(CircularTorusData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.CircularTorus(data)));
            }
            catch (Exception exception)
            {
                NotifyUser(MethodBase.GetCurrentMethod()?.Name, exception);
            }
        }

        public void AddExtrusion(ExtrusionData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Extrusion(data)));
            }
            catch (Exception exception)
            {
                NotifyUser(MethodBase.GetCurrentMethod()?.Name, exception);
            }
        }

        public void AddRevolution(RevolutionData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Revolution(data)));
            }
            catch (Exception exception)
            {
                NotifyUser(MethodBase.GetCurrentMethod()?.Name, exception);
            }
        }

        private void NotifyUser(string? method, Exception ex)
        {
            // The message title has the form "<Name> - AddCylinder()", where Name comes from the
            // Name lookup.
            Logger.ShowExceptionMessage(Name + " - " + method + "()", ex);
        }

        /// <summary>
        /// Throws if a sub is already open. The first solid that reaches the returned Difference is
        /// the base, and later ones are subtracted from it.
        /// </summary>
        public ISubPainter3D BeginDifference()
        {
            BeforeModification();
            CurrentSub = new Difference(this);
            return CurrentSub;
        }

        /// <summary>
        /// The group draws through the builder that NewBulder returns for the anchor, not through
        /// the master's builder.
        /// </summary>
        public ISubPainter3D BeginGroup(Dravarix.Habitus.Geometry.Anchor anchor)
        {
            BeforeModification();
            CurrentSub = new Group(this, anchor);
            return CurrentSub;
        }

        public void AddBoxing(Dravarix.Habitus.Geometry.Curves.Spine spine, BoxingData data)
        {
            AddRectangleAlongSpine(spine, data.ToRectangleForSpineData());
        }

        public void AddTubing(Dravarix.Habitus.Geometry.Curves.Spine spine, TubingData data)
        {
            AddProfileAlongSpine(spine, data.ToProfileForSpineData());
        }

        public void AddRectangleAlongSpine(Dravarix.Habitus.Geometry.Curves.Spine spine, RectangleForSpineData data)
        {
            AddProfileAlongSpine(spine, new ProfileForSpineData(data));
        }

        public void AddAnnulusAlongSpine(Dravarix.Habitus.Geometry.Curves.Spine spine, AnnulusForSpineData data)
        {
            AddProfileAlongSpine(spine, new ProfileForSpineData(data));
        }

        /// <summary>
        /// Sweeps a 2D profile along a straight spine by turning it into a single extrusion of
        /// length |End − Start|.
        /// </summary>
        public void AddProfileAlongSpine(Dravarix.Habitus.Geometry.Curves.Spine spine, ProfileForSpineData data)
        {
            if (spine == null)
                throw new ArgumentNullException(nameof(spine));

            Vector3D rawSpineVector = spine.End - spine.Start; // ~ axisZ
            var spineLength = rawSpineVector.Length;
            // A zero-length spine still queues a solid, but one without an element, so HasValue is
            // false.
            if (spineLength == 0)
            {
                AddSolid( ApplyAttributes(new Solid("AddProfileAlongSpine", "Painter")) );
                return;
            }

            // Ortho-normalise the spine Z-axis (unit) and adjusted spine Y-axis
            Vector3D yAdjust = spine.YDirection;
            // Builds an orthonormal frame whose Z runs along the spine and whose Y is the spine's
            // YDirection adjusted to it.
            Dravarix.Habitus.Geometry.Orientation spineOrientation = Dravarix.Habitus.Geometry.Orientation.FromZAndAdjustedY(rawSpineVector, yAdjust);

            // Express the section orientation in terms of the orientation of the spine
            Vector3D extrudedX = data.Axis.X * spineOrientation.X + data.Axis.Y * spineOrientation.Y;
            Vector3D extrudedY = data.Axis.Y * spineOrientation.X - data.Axis.X * spineOrientation.Y;

            // Cast throws InvalidCastException for any vertex that is not a PositionWithFillet. It
            // runs before the try, so that error reaches the caller.
            var extrusionData = new ExtrusionData(spine.Start, extrudedY, extrudedX, new Point3D(0, 0, 0), spineLength, data.Vertices.Cast<Dravarix.Habitus.Geometry.Curves.PositionWithFillet>().ToList());
            try
            {
                AddSolid(ApplyAttributes(Builder.Extrusion(extrusionData)));
            }
            catch (Exception exception)
            {
                NotifyUser(MethodBase.GetCurrentMethod()?.Name, exception);
            }
        }

        /// <remarks>Clean-up resources so that further operations are not allowed</remarks>
        public virtual void Dispose()
        {

        }

        /// <remarks>
        /// Groups Sub Classes
        /// Create and initialize a subordinate painter
        /// Any primitives drawn with this painter are collected and then used in the associated operation
        /// </remarks>
        internal abstract class Sub : Painter, ISubPainter3D
        {
            /// <summary>
            /// Painter that receives this sub's merged result on Dispose.
            /// </summary>
            internal readonly Painter Master;
            /// <summary>
            /// Produces what Dispose hands to the master's AddUnion.
            /// </summary>
            public abstract IEnumerable<Solid> MergeUnion();
            public Sub(Painter master) : this(master, master.Builder) { }
            private bool Disposed = false;
            /// <summary>
            /// The sub copies the master's level, color and surface map once, at creation. The
            /// construction name is not copied because Name walks up to the master instead.
            /// </summary>
            public Sub(Painter master, IBuilder builder) : base(builder)
            {
                Master = master ?? throw new ArgumentNullException("master");
                DrawingLevel = master.DrawingLevel;
                ColorName = master.ColorName;
                SurfaceMapName = master.SurfaceMapName;
            }
            protected override void BeforeModification()
            {
                // After Dispose every drawing call, and a second Dispose, throws
                // ObjectDisposedException.
                if (Disposed) throw new ObjectDisposedException(ToString());
                base.BeforeModification();
            }
            public override void Dispose()
            {
                BeforeModification();
                // Checks that the master's open sub is this one.
                if (Master.CurrentSub != this) throw new InvalidOperationException("Internal error: master prefers a different sub");
                // CurrentSub is cleared before AddUnion, because AddUnion calls the master's
                // BeforeModification, which would throw while this sub is still recorded as open.
                Master.CurrentSub = null;
                Master.AddUnion(MergeUnion());
                Disposed = true;
            }
        }
        private class Group : Sub
        {
            /// <summary>
            /// MergeUnion hands over the live Solids list, and the master copies its items through
            /// AddRange.
            /// </summary>
            public Group(Painter master, Dravarix.Habitus.Geometry.Anchor anchor) : base(master, master.Builder.NewBulder(anchor)) { }
            public override IEnumerable<Solid> MergeUnion() => Solids;
        }
        /// <summary>
        /// The first solid is the base, and each later solid is subtracted from it in order.
        /// </summary>
        private class Difference : Sub
        {
            public Difference(Painter master) : base(master) { }
            public override void SkipPrimitive(AnyPrimitive source)
            {
                base.SkipPrimitive(source);
                // If the first primitive fails, an empty placeholder takes the base slot so that
                // the next primitive is still subtracted and does not become the base.
                if (Solids.Count == 0) AddSolid(new Solid("Skip", ToString()));
            }
            protected override void AddUnion(IEnumerable<Solid> solids)
            {
                if (solids == null) throw new ArgumentNullException(nameof(solids));
                BeforeModification();
                // A union from a nested sub that arrives before any base is collapsed into one
                // base solid. Folding starts from an empty solid, whose Unite takes the other
                // solid's element as it is.
                if (Solids.Count == 0)
                {
                    Solid solid = solids.Aggregate(new Solid("Union", ToString()), (pre, next) => pre.Unite(next)); // neutral merge
                    AddSolid(solid);
                    return;
                }
                base.AddUnion(solids);
            }
            /// <summary>
            /// With several solids the fold gives (A − B) − C for [A, B, C], which mutates A. A
            /// single solid passes through unchanged, and an empty list gives nothing.
            /// </summary>
            public override IEnumerable<Solid> MergeUnion()
            {
                return Solids.Count switch
                {
                    0 => Enumerable.Empty<Solid>(),
                    1 => Enumerable.Repeat(Solids[0], 1),
                    _ => Enumerable.Repeat(Solids.Aggregate((s1, s2) => s1.Subtract(s2)), 1)
                };
            }
        }
    }
}
