/*
 * Turns primitive descriptions into Solid objects through a MicroStationBuilder, stamps each with
 * the construction name and a catalogue colour, and collects them in Solids. BeginGroup and
 * BeginDifference open one sub-painter at a time, and the master refuses to draw while it is open.
 * Disposing the sub merges its solids, keeping a group's solids as they are or subtracting later
 * solids from the first for a difference. The merged result goes to the master's AddUnion, which
 * on a top-level painter inserts one part or a cell of all collected solids and then empties the
 * list. Colour values are resolved by name through a cache shared by all painters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Geometry.Curves;
using Dravarix.Habitus.Model.Primitives;

using System.Windows.Media.Media3D;

using Bentley.GeometryNET;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.MstnPlatformNET;

using DRALAVIK.MicroStation.AddIn.Extensions;

using Bentley.DgnPlatformNET.DgnEC;


namespace DRALAVIK.MicroStation.AddIn
{
    using DRALAVIK.Utilities;

    internal class MicroStationPainter : IPainter3D
    {
        /// <summary>
        /// NextId post-increments, so the first painter gets Id 0, the next 1, and so on. ToString
        /// uses the Id to tell painters apart in log lines, for example "3-Group".
        /// </summary>
        private static int nextId = 0;
        private int Id { get; set; }
        private static int NextId { get { return nextId++; } }

        public override string ToString()
        {
            return String.Format("{0}-{1}", this.Id, this.GetType().Name);
        }       

        /// <summary>
        /// The cache is static and keyed by colour name, and nothing shown removes entries. The
        /// colour value created for a name at its first lookup is reused by every later painter.
        /// </summary>
        private static readonly Dictionary<String, UInt32> ColorCache = new Dictionary<String, UInt32>();
        public String SurfaceMapName { get; set; }
        public int DrawingLevel { get; set; } = 6;
        public String ColorName { get; set; } = String.Empty;

        /// <summary>
        /// On a cache miss the getter asks PluginSettings for the RGB triple of ColorName and
        /// creates an element colour for it in the active DGN file, then caches the value. For
        /// example, the first painter using "RedCoat" creates the colour, and later painters using
        /// "RedCoat" reuse it.
        /// </summary>
        private UInt32 Color
        {
            get
            {
                UInt32 color;

                if (!ColorCache.TryGetValue(ColorName, out color))
                {
                    var activeDgnFile = Session.Instance.GetActiveDgnFile();

                    var rgb = PluginSettings.Instance.GetColor(ColorName);

                    color = DgnColorMap.CreateElementColor(new RgbColorDef(rgb.Item1, rgb.Item2, rgb.Item3), null, ColorName, activeDgnFile);

                    ColorCache.Add(ColorName, color);
                }
                return color;
            }
        }

        public IList<Solid> Solids { get; private set; }
        private String _CurrentConstructionName = "";
        /// <summary>
        /// Every assignment is logged together with the painter's Id.
        /// </summary>
        public String CurrentConstructionName {
            get { return _CurrentConstructionName; }
            set {
                _CurrentConstructionName = value;
                Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + " (CurrentConstructionName = " + _CurrentConstructionName + ")"); 
            }
        }

        /// <summary>
        /// Use CurrentConstructionName if available otherwise try to get it from containing object 
        /// </summary>
        private String Name
        {
            // The getter walks up through Master while the current painter is a Sub with an empty
            // name. For example, an unnamed Group under a master named "Clamp" yields "Clamp". An
            // unnamed top-level master returns its empty name, and "UNSPECIFIED" is returned only
            // when the name is null.
            get
            {
                if (!string.IsNullOrEmpty(CurrentConstructionName)) return CurrentConstructionName;

                object o = this;
                while (o is Sub && string.IsNullOrEmpty(((Sub)o).CurrentConstructionName)) {
                    o = ((Sub)o).Master; 
                }

                var painter = o as Dravarix.Habitus.Model.Primitives.IPainter3D;
                return painter != null ? (painter.CurrentConstructionName ?? "UNSPECIFIED") : "UNKNOWN";
            }
        }

        public MicroStationBuilder Builder { get; }

        /// <summary>
        /// The builder is required. Each painter gets its own empty Solids list and the next Id.
        /// </summary>
        public MicroStationPainter(MicroStationBuilder builder)
        {
            this.Builder = builder ?? throw new ArgumentNullException("builder");
            this.Solids = new List<Solid>();
            this.Id = NextId;

            Console.WriteLine(this.ToString() + "()");
        }

        /// <summary>
        /// Only the collected solids are cleared. An open sub-painter stays open.
        /// </summary>
        public void Reset()
        {
            Solids.Clear();
        }

        /// <summary>
        /// The failure is logged first and then handed to SkipPrimitive, which in a Difference can
        /// add a placeholder.
        /// </summary>
        public virtual void LogEvaluationFailure(AnyPrimitive source)
        {
            GlobalFunctions.LogAndPrint(String.Format("Failed to evaluate {0}", source));
            SkipPrimitive(source);
        }

        /// <summary>
        /// A null solid is dropped silently. That is what happens when ApplyAttributes fails and
        /// returns null.
        /// </summary>
        protected void AddSolid(Solid solid)
        {
            if (solid == null) return;
            Console.WriteLine(String.Format("{0}.{1} (solid = {2}", ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, solid));
            BeforeModification();
            Solids.Add(solid);
        }

        /// <summary>
        /// The batch is appended to Solids, and a top-level painter then inserts everything it
        /// holds. Example: one solid added directly by AddCuboid, followed by a one-solid group,
        /// gives a count of 2, so both go into one cell.
        /// </summary>
        protected virtual void AddUnion(IEnumerable<Solid> solids)
        {
            Console.WriteLine($"{ToString()}.{(System.Reflection.MethodBase.GetCurrentMethod()).Name}({solids.Count()} solids)");
            if (solids == null) throw new ArgumentNullException("solids");
            BeforeModification();
            foreach (var solid in solids) Solids.Add(solid);

            // Sub-painters keep the solids so that their own MergeUnion can combine them on
            // Dispose.
            if (this is Sub) return;

            // Counts everything in Solids, not just this batch; they are cleared once inserted.
            var index = Solids.Count;

            // With 0 solids nothing is inserted. With 1 the solid is inserted as it is. With more,
            // the elements of all solids are wrapped in one orphan cell in the active model and
            // inserted as a single Solid named "Part".
            switch (index)
            {
                case 0:
                    break;
                case 1:
                    Builder.InsertPart(Solids[0]);
                    break;
                default:
                    {
                        var cell = CellHeaderElement.CreateOrphanCellElement(
                            Session.Instance.GetActiveDgnModel(),
                            null,
                            Solids.Select(p => p.element).ToList()
                        );
                        var cellElement = new Solid("Part", "MicroStationPainter", cell);
                        Builder.InsertPart(cellElement);
                    }
                    break;
            }
            Solids.Clear();
        }

        /// <summary>
        /// The Color getter runs inside the log line itself. A colour lookup, and possibly colour
        /// creation, therefore happens even when catalogue colours are off or the solid is null.
        /// </summary>
        protected void ApplyColor(Solid solid)
        {
            Console.WriteLine($"{ToString()}.{System.Reflection.MethodBase.GetCurrentMethod().Name} (Color = {ColorName} / {Color}");

            // Colour is applied only when UseColorsFromCatalog is set and the solid has an
            // element. Placeholder solids with a null element keep no colour.
            if (PluginSettings.Instance.UseColorsFromCatalog && solid != null)
            {
                var el = solid.element;
                if (el == null) return;
                
                el.SetColor(Color);
            }
        }

        /// <summary>
        /// The construction name comes from CurrentConstructionName, not from the inherited Name
        /// lookup. Any exception, including a null solid from the builder, shows a message and
        /// makes the method return null.
        /// </summary>
        protected Solid ApplyAttributes(Solid solid)
        {
            Console.WriteLine($"{ToString()}.{System.Reflection.MethodBase.GetCurrentMethod().Name}");
            try
            {
                
                Console.WriteLine($"{ToString()}.{System.Reflection.MethodBase.GetCurrentMethod().Name}()");
                solid.ConstructionName = CurrentConstructionName;
                ApplyColor(solid);
                return solid;
            }
            catch (Exception ex)
            {
                GlobalFunctions.ShowExceptionMessage(ex);
            }
            return null;
        }

        /// <summary>
        /// Every Add* primitive method follows the same pattern: the builder creates the solid,
        /// attributes are applied, and the solid is added. Any exception is passed to NotifyUser
        /// together with the method's name.
        /// </summary>
        public void AddCuboid(CuboidData data)
        {
            Console.WriteLine($"{ToString()}.{(System.Reflection.MethodBase.GetCurrentMethod()).Name}");
            try
            {
                AddSolid(ApplyAttributes(Builder.Cuboid(data)));
            }
            catch (Exception ex)
            {
                // GetCurrentMethod here gives the enclosing method's name, for example
                // "AddCuboid", which is used as context in the message.
                NotifyUser((System.Reflection.MethodBase.GetCurrentMethod()).Name, ex);
            }
        }

        public void AddCylinder(CylinderData data)
        {
            Console.WriteLine($"{ToString()}.{(System.Reflection.MethodBase.GetCurrentMethod()).Name}");
            try
            {
                AddSolid(ApplyAttributes(Builder.Cylinder(data)));
            }
            catch (Exception ex)
            {
                NotifyUser((System.Reflection.MethodBase.GetCurrentMethod()).Name, ex);
            }
        }

        public void AddDish(DishData data)
        {
            Console.WriteLine($"{ToString()}.{(System.Reflection.MethodBase.GetCurrentMethod()).Name}");
            try
            {
                AddSolid(ApplyAttributes(Builder.Dish(data)));
            }
            catch (Exception ex)
            {
                NotifyUser((System.Reflection.MethodBase.GetCurrentMethod()).Name, ex);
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
                NotifyUser((System.Reflection.MethodBase.GetCurrentMethod()).Name, ex);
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
                NotifyUser((System.Reflection.MethodBase.GetCurrentMethod()).Name, ex);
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
                NotifyUser((System.Reflection.MethodBase.GetCurrentMethod()).Name, ex);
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
                NotifyUser((System.Reflection.MethodBase.GetCurrentMethod()).Name, ex);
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
                NotifyUser((System.Reflection.MethodBase.GetCurrentMethod()).Name, ex);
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
                NotifyUser((System.Reflection.MethodBase.GetCurrentMethod()).Name, ex);
            }
        }

        /// <summary>
        /// Bentley usage-category exceptions are only logged when SuppressEInvalidExceptions is
        /// set. Every other exception is shown to the user. Both branches prefix the message with
        /// the construction name and method, for example "Clamp - AddCylinder()".
        /// </summary>
        private void NotifyUser(string method, Exception ex)
        {
            var e = ex as Bentley.Exceptions.BaseException;
            if (e != null && e.Category == Bentley.Exceptions.ExceptionCategory.Usage && PluginSettings.Instance.SuppressEInvalidExceptions)
            {
                GlobalFunctions.LogAndPrint(this.Name + " - " + method + "()" );
                GlobalFunctions.LogAndPrint(ex);
            }
            else
            {
                GlobalFunctions.ShowExceptionMessage(this.Name + " - " + method + "()", ex);
            }
        }

        /// <summary>
        /// The base version only logs. Difference overrides it to keep the first slot taken.
        /// </summary>
        public virtual void SkipPrimitive(AnyPrimitive source)
        {
            Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
        }

        /// <summary>
        /// Only one sub-painter may be open at a time. The master can neither draw nor open another
        /// sub until Dispose clears CurrentSub.
        /// </summary>
        protected virtual void BeforeModification()
        {
            if (this.CurrentSub != null)
                throw new InvalidOperationException("Cannot draw to IPainter3D while a sub-group is open");
        }

        /// <summary>
        /// The check runs before CurrentSub is set, so opening a second sub while one is open
        /// throws. A Difference shares the master's builder.
        /// </summary>
        public ISubPainter3D BeginDifference()
        {
            Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
            this.BeforeModification();
            CurrentSub = new Difference(this);
            return CurrentSub;
        }


        /// <summary>
        /// CurrentSub is set by BeginDifference and BeginGroup and cleared by Sub.Dispose.
        /// </summary>
        Dravarix.Habitus.Model.Primitives.ISubPainter3D CurrentSub;
        /// <summary>
        /// A Group gets a new builder made from the master's builder and the anchor, unlike a
        /// Difference, which reuses the master's builder.
        /// </summary>
        public ISubPainter3D BeginGroup(Dravarix.Habitus.Geometry.Anchor anchor)
        {
            Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
            this.BeforeModification();
            CurrentSub = new Group(this, anchor);
            return CurrentSub;
        }

        /// <summary>
        /// Boxing and tubing are converted to profile data and drawn through AddProfileAlongSpine.
        /// </summary>
        public void AddBoxing(Spine spine, BoxingData data)
        {
            Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
            this.AddRectangleAlongSpine(spine, data.ToRectangleForSpineData());
        }

        public void AddTubing(Spine spine, TubingData data)
        {
            Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
            this.AddProfileAlongSpine(spine, data.ToProfileForSpineData());
        }

        public void AddRectangleAlongSpine(Spine spine, RectangleForSpineData data)
        {
            Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
            this.AddProfileAlongSpine(spine, new ProfileForSpineData(data));
        }

        public void AddAnnulusAlongSpine(Spine spine, AnnulusForSpineData data)
        {
            Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
            this.AddProfileAlongSpine(spine, new ProfileForSpineData(data));
        }

        /// <summary>
        /// Add a 3-dimensional shape extruded along a spine.
        /// </summary>
        public void AddProfileAlongSpine(Spine spine, ProfileForSpineData data)
        {
            Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
            if (spine == null) throw new ArgumentNullException("spine");
            // Changes in fillet radius or position along the spine only produce a warning. The
            // vertices are used without those changes.
            if (data.Vertices.Any(v => v.FilletRadiusChange != 0.0 || v.PositionChange != new Vector2D(0.0, 0.0)))
            {
                Console.WriteLine("WARNING: {0}", new NotImplementedException("profiles with nonzero DX/DY/DRAD not implemented"));
            }
            // The vector runs from start to end despite its name, and its length becomes the
            // extrusion length.
            var inverseSpineDirection = spine.End - spine.Start;
            var spineLength = inverseSpineDirection.Length;
            // A zero-length spine, where start equals end, adds a placeholder solid with no
            // element instead of calling the builder.
            if (spineLength == 0)
            {
                this.AddSolid(ApplyAttributes(new Solid(System.Reflection.MethodBase.GetCurrentMethod().Name, "AcadPainter", null)));
                return;
            }
            var yDirection = spine.YDirection;

            // build coordinate system for the extrusion
            Orientation absoluteOrientation = Orientation.FromZAndAdjustedY(inverseSpineDirection, yDirection);

            // The profile axis rotates the spine frame's X and Y. Axis (1,0) gives xDirection = X
            // and yDirectionProjected = -Y. Axis (0,1) gives xDirection = Y and
            // yDirectionProjected = X.
            var xDirection = data.Axis.X * absoluteOrientation.X + data.Axis.Y * absoluteOrientation.Y;
            var yDirectionProjected = data.Axis.Y * absoluteOrientation.X - data.Axis.X * absoluteOrientation.Y;
            // The extrusion starts at spine.Start, with a default Point3D, which is the origin, as
            // its fourth argument.
            var extrusion = new ExtrusionData(spine.Start, yDirectionProjected, xDirection, new Point3D(), spineLength,
                data.Vertices.Cast<PositionWithFillet>().ToList());
            try
            {
                this.AddSolid(ApplyAttributes(this.Builder.Extrusion(extrusion)));
            }
            catch (Exception ex)
            {
                NotifyUser((System.Reflection.MethodBase.GetCurrentMethod()).Name, ex);
            }
        }

        /// <summary>
        /// A sub-painter is itself a MicroStationPainter, so it draws through the same Add* methods
        /// and can open nested subs of its own. Level, colour name and surface map are copied from
        /// the master once, at creation.
        /// </summary>
        internal abstract class Sub : MicroStationPainter, ISubPainter3D
        {
            internal readonly MicroStationPainter Master;

            public Sub(MicroStationPainter master) : this(master, master.Builder) { }

            public Sub(MicroStationPainter master, MicroStationBuilder builder) : base(builder)
            {
                this.Master = master ?? throw new ArgumentNullException("master");
                DrawingLevel = master.DrawingLevel;
                ColorName = master.ColorName;
                SurfaceMapName = master.SurfaceMapName;
            }

            private bool Disposed;

            /// <summary>
            /// After Dispose any drawing throws ObjectDisposedException. Otherwise the base check
            /// rejects drawing while this sub has its own sub open.
            /// </summary>
            protected override void BeforeModification()
            {
                if (Disposed)
                    throw new ObjectDisposedException(this.ToString());
                base.BeforeModification();
            }

            /// <summary>
            /// The order matters. CurrentSub is cleared before AddUnion because the master's
            /// AddUnion calls BeforeModification, which would throw while CurrentSub is still set.
            /// </summary>
            public void Dispose()
            {
                Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
                this.BeforeModification();
                // This rejects disposing a sub that the master no longer has as its current one.
                if (this.Master.CurrentSub != this)
                    throw new InvalidOperationException("Internal error: master prefers a different sub");

                Master.CurrentSub = null;
                Master.AddUnion(this.MergeUnion());
                Disposed = true;
            }

            public abstract IEnumerable<Solid> MergeUnion();
        }

        private class Group : Sub
        {
            /// <summary>
            /// The group's builder is derived from the master's builder and the anchor, so every
            /// primitive in the group is built with it.
            /// </summary>
            public Group(MicroStationPainter master, Anchor anchor) : base(master, new MicroStationBuilder(master.Builder, anchor)) { }

            /// <summary>
            /// The method returns the group's own list, not a copy. The master appends its items.
            /// </summary>
            public override IEnumerable<Solid> MergeUnion()
            {
                Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
                return Solids;
            }
        }

        /// <summary>
        /// The first solid in a Difference is the base, and every later solid is subtracted from it
        /// on merge.
        /// </summary>
        private class Difference : Sub
        {
            public Difference(MicroStationPainter master) : base(master) { }

            /// <summary>
            /// When nothing has been drawn yet, a placeholder with no element fills the base slot.
            /// Example: a skipped base primitive followed by a cylinder gives [Skip, cylinder], so
            /// the cylinder is still subtracted rather than becoming the base.
            /// </summary>
            public override void SkipPrimitive(AnyPrimitive source)
            {
                Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
                base.SkipPrimitive(source);
                if (!Solids.Any())
                    this.AddSolid(new Solid("Skip", ToString(), null));
            }

            /// <summary>
            /// This runs when a nested sub is disposed into the Difference. When the Difference is
            /// empty, all incoming solids are united, starting from an empty "Union" solid, and
            /// become the coloured base. Otherwise base.AddUnion appends each incoming solid to the
            /// list, and being a Sub it inserts nothing.
            /// </summary>
            protected override void AddUnion(IEnumerable<Solid> solids)
            {
                
                Console.WriteLine($"{ToString()}.{System.Reflection.MethodBase.GetCurrentMethod().Name}({solids.Count()} solids)");
                if (solids == null) throw new ArgumentNullException("solids");
                BeforeModification();
                if (Solids.Count == 0)
                {
                    var union = solids.Aggregate(
                        new Solid("Union", ToString(), null),
                        (pre, next) => pre.Unite(next));
                    ApplyColor(union);
                    this.AddSolid(union);
                    return;
                }
                base.AddUnion(solids);
            }

            /// <summary>
            /// With 0 solids the result is empty and with 1 it is that solid. With more, the first
            /// solid is changed in place, for example [A, B, C] becomes A-B and then (A-B)-C, and
            /// it is recoloured after each step and returned as a single item.
            /// </summary>
            public override IEnumerable<Solid> MergeUnion()
            {
                Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
                switch (Solids.Count)
                {
                    case 0:
                        return Enumerable.Empty<Solid>();
                    case 1:
                        return Enumerable.Repeat(Solids[0], 1);
                    default:
                        return Enumerable.Repeat(
                            Solids.Aggregate((s1, s2) => { s1.Substract(s2); ApplyColor(s1); return s1; }),
                            1);
                }
            }
        }
    }
}
