/*
 * Builds 3D solids from primitive data through a Smart3DGeometryBuilder and collects each result
 * in Solids. Top-level painters also pass every solid to the builder at a depth derived from their
 * instance id. BeginGroup and BeginDifference open a nested Sub painter, and the master refuses to
 * draw while it is open. Disposing the Sub merges its selected solids back into the master through
 * AddUnion: a Group keeps all of its solids, while a Difference keeps only its first solid, or
 * none when that solid's color is "BlackRubber". Build failures are rethrown wrapped with the
 * resolved construction name and the calling method.
 */
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Geometry.Curves;
using Dravarix.Habitus.Model.Primitives;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;

namespace DRALAVIK.S3D.Content.Support.Symbols.Geometry
{
    public class Smart3DGeometryPainter : IPainter3D
    {
        /// <summary>
        /// Shared by every painter instance, subs included, so ids keep rising across painters
        /// until a constructor resets the counter.
        /// </summary>
        private static int nextId = 0; // Local ID counter
        private static readonly Dictionary<string, uint> ColorCache = new Dictionary<string, uint>();
        /// <summary>
        /// The sub painter currently open on this painter. While it is non-null, BeforeModification
        /// rejects drawing here, and Sub.Dispose sets it back to null.
        /// </summary>
        private ISubPainter3D CurrentSub;
        public Smart3DGeometryBuilder Builder { get; }

        /// <summary>
        /// Returns the current counter value and then advances it, so with nextId at 3 the caller
        /// gets 3 and the next caller gets 4.
        /// </summary>
        private static int NextId
        {
            get
            {
                int id = nextId;
                nextId++;
                return id;
            }
        }
        private int Id { get; set; }
        /// <summary>
        /// Id 0 gives depth 1, and this depth is what the builder receives for both building and
        /// inserting parts.
        /// </summary>
        private ushort Depth => (ushort)(Id + 1);

        /// <summary>
        /// CallerMemberName fills in the caller's name, so a call inside AddCuboid yields
        /// "AddCuboid" for error messages.
        /// </summary>
        private static string CurrentMethodName([CallerMemberName] string methodName = "")
        {
            return methodName;
        }

        public override string ToString()
        {
            // Pads with one space per Id level, so a Group with Id 2 prints as "  2-Group".
            return string.Format("{0}{1}-{2}", string.Empty.PadRight(Id), Id, GetType().Name);
        }

        public IList<Solid> Solids { get; private set; }

        [Conditional("DEBUG"), Conditional("PAINTER")]
        private void Log(string s)
        {
        }

        public string CurrentConstructionName
        {
            get { return _CurrentConstructionName; }
            set { _CurrentConstructionName = value; }
        }

        private string _CurrentConstructionName = "";
        /// <summary>
        /// Uses this painter's own construction name if set; otherwise it walks up Master links
        /// through unnamed subs and returns the name of the first named sub or of the top-level
        /// painter, with "UNSPECIFIED" substituted for null.
        /// </summary>
        private string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(CurrentConstructionName))
                {
                    return CurrentConstructionName;
                }

                object painter = this;
                while (painter is Sub sub && string.IsNullOrEmpty(sub.CurrentConstructionName))
                {
                    painter = sub.Master;
                }

                if (painter is IPainter3D painter3D)
                {
                    return painter3D.CurrentConstructionName ?? "UNSPECIFIED";
                }

                return "UNKNOWN";
            }
        }

        public int DrawingLevel { get; set; } = 6;
        public string ColorName { get; set; } = string.Empty;
        public string SurfaceMapName { get; set; } = string.Empty;

        /// <summary>
        /// With RestID set, the shared counter restarts before an id is taken, so this painter gets
        /// Id 0 and depth 1.
        /// </summary>
        public Smart3DGeometryPainter(Smart3DGeometryBuilder builder, bool RestID = false)
        {
            Builder = builder ?? throw new ArgumentNullException(nameof(builder), "Builder cannot be null");

            Solids = new List<Solid>();
            if (RestID) { nextId = 0; }
            Id = NextId;
        }

        /// <summary>
        /// Calls SkipPrimitive after logging so that overrides such as Difference can react to the
        /// failed primitive.
        /// </summary>
        public virtual void LogEvaluationFailure(AnyPrimitive source)
        {
            GlobalFunctions.LogAndPrint($"Failed to evaluate {source}");

            SkipPrimitive(source);
        }

        public virtual void SkipPrimitive(AnyPrimitive source)
        {
            // Even though this painter doesn't need anything to skip, but derived ones want to know it's been skipped
        }

        /// <summary>
        /// Sub overrides this to also reject use after disposal before running this open-sub check.
        /// </summary>
        protected virtual void BeforeModification()
        {
            if (CurrentSub != null)
            {
                throw new InvalidOperationException("Cannot draw to IPainter3D while a sub-group is open");
            }
        }

        /// <summary>
        /// A null solid, which is what ApplyAttributes returns on failure, is dropped quietly
        /// before the open-sub guard is checked.
        /// </summary>
        protected void AddSolid(Solid solid)
        {
            if (solid == null)
            {
                return;
            }

            BeforeModification();
            Solids.Add(solid);

            // Only the top-level painter hands its solids to the builder
            if (!(this is Sub))
            {
                Builder.InsertPart(solid, Depth);
            }
        }

        /// <summary>
        /// Called by Sub.Dispose with the merged solids. Unlike AddSolid, it does not drop nulls,
        /// and it enumerates the sequence twice. If this painter is itself a sub, the solids wait
        /// here until this painter is disposed in turn.
        /// </summary>
        protected virtual void AddUnion(IEnumerable<Solid> solids)
        {
            if (solids == null)
            {
                throw new ArgumentNullException(nameof(solids));
            }

            BeforeModification();
            foreach (Solid solid in solids)
            {
                Solids.Add(solid);
            }

            // Only the top-level painter hands its solids to the builder
            if (this is Sub)
            {
                return;
            }

            foreach (Solid solid in solids)
            {
                Builder.InsertPart(solid, Depth);
            }
        }

        /// <summary>
        /// Copies only the construction name and the color onto the solid. Any exception is shown
        /// to the user and turned into null, which AddSolid then ignores.
        /// </summary>
        protected Solid ApplyAttributes(Solid solid)
        {
            try
            {
                solid.ConstructionName = CurrentConstructionName;
                solid.Color = ColorName;

                return solid;
            }
            catch (Exception ex)
            {
                GlobalFunctions.ShowExceptionMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Each Add method follows the same path: the builder creates the solid at this painter's
        /// depth, attributes are stamped on it, and it is added. Any exception is rethrown by
        /// NotifyUser as "&lt;Name&gt; - AddCuboid()".
        /// </summary>
        public void AddCuboid(CuboidData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Cuboid(data, Depth)));
            }
            catch (Exception ex)
            {
                NotifyUser(CurrentMethodName(), ex);
            }
        }

        public void AddCylinder(CylinderData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Cylinder(data, Depth)));
            }
            catch (Exception ex)
            {
                NotifyUser(CurrentMethodName(), ex);
            }
        }

        public void AddDish(DishData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Dish(data, Depth)));
            }
            catch (Exception ex)
            {
                NotifyUser(CurrentMethodName(), ex);
            }
        }

        public void AddPyramid(PyramidData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Pyramid(data, Depth)));
            }
            catch (Exception ex)
            {
                NotifyUser(CurrentMethodName(), ex);
            }
        }

        public void AddSnout(SnoutData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Snout(data, Depth)));
            }
            catch (Exception ex)
            {
                NotifyUser(CurrentMethodName(), ex);
            }
        }

        public void AddRectangularTorus(RectangularTorusData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.RectangularTorus(data, Depth)));
            }
            catch (Exception ex)
            {
                NotifyUser(CurrentMethodName(), ex);
            }
        }

        public void AddCircularTorus(CircularTorusData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.CircularTorus(data, Depth)));
            }
            catch (Exception ex)
            {
                NotifyUser(CurrentMethodName(), ex);
            }
        }

        public void AddExtrusion(ExtrusionData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Extrusion(data, Depth)));
            }
            catch (Exception ex)
            {
                NotifyUser(CurrentMethodName(), ex);
            }
        }

        public void AddRevolution(RevolutionData data)
        {
            try
            {
                AddSolid(ApplyAttributes(Builder.Revolution(data, Depth)));
            }
            catch (Exception ex)
            {
                NotifyUser(CurrentMethodName(), ex);
            }
        }

        /// <summary>
        /// Throws on every call, so the catch blocks in the Add methods never swallow an error; the
        /// original exception is kept as InnerException.
        /// </summary>
        private void NotifyUser(string method, Exception ex)
        {
            throw new Exception($"{Name} - {method}()", ex);
        }

        /// <summary>
        /// Copies the master's level, color and surface map once at creation, so later changes on
        /// the master do not reach an open sub. Its construction name starts empty, so Name falls
        /// back to the master chain.
        /// </summary>
        internal abstract class Sub : Smart3DGeometryPainter, ISubPainter3D
        {
            internal readonly Smart3DGeometryPainter Master;
            private bool Disposed = false;
            public abstract IEnumerable<Solid> MergeUnion();

            public Sub(Smart3DGeometryPainter master) : this(master, master.Builder)
            {
            }

            /// <summary>
            /// Calls the base constructor without a reset, so each sub takes the next shared id and
            /// gets its own depth.
            /// </summary>
            public Sub(Smart3DGeometryPainter master, Smart3DGeometryBuilder builder) : base(builder)
            {
                Master = master ?? throw new ArgumentNullException(nameof(master));
                DrawingLevel = master.DrawingLevel;
                ColorName = master.ColorName;
                SurfaceMapName = master.SurfaceMapName;
            }

            protected override void BeforeModification()
            {
                if (Disposed)
                {
                    throw new ObjectDisposedException(ToString());
                }

                base.BeforeModification();
            }

            /// <summary>
            /// The order matters here. The master's CurrentSub must be cleared before AddUnion,
            /// because AddUnion runs the master's BeforeModification, which would otherwise throw.
            /// Disposed is set last, so a second Dispose, or a Dispose while a nested sub is still
            /// open, throws.
            /// </summary>
            public void Dispose()
            {
                BeforeModification();

                if (Master.CurrentSub != this)
                {
                    throw new InvalidOperationException("Internal error: master prefers a different sub");
                }

                Master.CurrentSub = null;
                Master.AddUnion(MergeUnion());
                Disposed = true;
            }
        }

        private class Group : Sub
        {
            /// <summary>
            /// Draws through a child builder made from the master's builder and the anchor, so the
            /// group's solids are built in the anchor's frame.
            /// </summary>
            public Group(Smart3DGeometryPainter master, Anchor anchor) : base(master, new Smart3DGeometryBuilder(master.Builder, anchor))
            {
            }

            public override IEnumerable<Solid> MergeUnion()
            {
                return Solids; // We've kept track of all our children
            }
        }

        private class Difference : Sub
        {
            public Difference(Smart3DGeometryPainter master) : base(master)
            {
            }

            /// <summary>
            /// If the first primitive fails, a placeholder "Skip" solid is added so that Solids is
            /// not empty. MergeUnion calls First(), which throws on an empty list.
            /// </summary>
            public override void SkipPrimitive(AnyPrimitive source)
            {
                // We need to make sure we are drawing all Solids even if some fail!

                base.SkipPrimitive(source);

                // If nothing got added to the Solids list, create blank solids to take the place of unspecified solids
                if (Solids.Count == 0)
                {
                    AddSolid(new Solid("Skip", ToString()));
                }
            }

            [Conditional("DEBUG"), Conditional("PAINTER")]
            private void LogBlackRubberSolids(IEnumerable<Solid> SolidsToLog)
            {
                SolidsToLog.ToList().ForEach(solid => { });
            }

            [Conditional("DEBUG"), Conditional("PAINTER")]
            private void LogSkippedSolids(IEnumerable<Solid> SolidsToLog)
            {
                SolidsToLog.ToList().ForEach(solid => { });
            }

            /// <summary>
            /// Only the first solid survives the merge, and any later solids in the difference are
            /// dropped. A first solid colored "BlackRubber" drops the whole difference. If the
            /// first primitive was skipped, the placeholder is the solid that is merged.
            /// </summary>
            public override IEnumerable<Solid> MergeUnion()
            {
                if (Solids.First().Color == "BlackRubber")
                {
                    LogBlackRubberSolids(Solids);
                    return Array.Empty<Solid>();
                }

                LogSkippedSolids(Solids);
                return Solids.Take(1);
            }
        }

        /// <summary>
        /// Because of the guard, only one sub can be open on a painter at a time. The caller draws
        /// into the returned sub and disposes it to merge the result.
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

        /// <summary>
        /// Boxing becomes rectangle data, which is then wrapped as a general profile, so all spine
        /// shapes share AddProfileAlongSpine.
        /// </summary>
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
        /// A spine whose start and end coincide adds an attributed placeholder solid instead of an
        /// extrusion. For example, start (0,0,0) and end (0,0,5) extrude the profile over length 5
        /// from the start.
        /// </summary>
        public void AddProfileAlongSpine(Spine spine, ProfileForSpineData data)
        {
            if (spine == null)
            {
                throw new ArgumentNullException(nameof(spine));
            }

            var extrusionDirection = spine.End - spine.Start;
            var extrusionLength = extrusionDirection.Length;
            if (extrusionLength == 0)
            {
                AddSolid(ApplyAttributes(new Solid(CurrentMethodName(), "Smart3DGeometryPainter")));
                return;
            }

            // The orientation's Z follows the spine direction, and its Y is adjusted from the
            // spine's YDirection.
            var localZ = spine.YDirection;
            var structure = Orientation.FromZAndAdjustedY(extrusionDirection, localZ);

            // Rotates the profile axes within the cross-section by data.Axis. Axis (1,0) gives
            // extrusionX = X and extrusionY = -Y, while Axis (0,1) gives extrusionX = Y and
            // extrusionY = X.
            var extrusionX = data.Axis.X * structure.X + data.Axis.Y * structure.Y;
            var extrusionY = data.Axis.Y * structure.X - data.Axis.X * structure.Y;

            // The Cast runs outside the try block, so a vertex that is not a PositionWithFillet
            // raises InvalidCastException without the name wrapping.
            var simpleExtrusion = new ExtrusionData(spine.Start, extrusionY, extrusionX, new Point3D(), extrusionLength, data.Vertices.Cast<PositionWithFillet>().ToList());

            try
            {
                AddSolid(ApplyAttributes(Builder.Extrusion(simpleExtrusion, Depth)));
            }
            catch (Exception ex)
            {
                NotifyUser(CurrentMethodName(), ex);
            }
        }
    }
}
