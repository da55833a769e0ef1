/*
 * Turns primitive descriptions into AutoCAD solids through AcadBuilder, stamping each with the
 * painter's construction name and colour, and collects them in Solids. Sub-painters opened by
 * BeginGroup or BeginDifference collect their own solids while the master is locked. On Dispose, a
 * sub hands its merged result to the master's AddUnion. On a top-level painter, AddUnion flushes
 * everything collected into the builder as one inserted part. The Add* methods catch their
 * exceptions and report them through NotifyUser instead of letting them propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Geometry.Curves;
using Dravarix.Habitus.Model.Primitives;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace DRALAVIK.AutoCAD3D.Plugin
{
	internal class AcadPainter : IPainter3D
	{
		/// <summary>
		/// Static, so the counter is shared by every painter, subs included, giving each instance a
		/// distinct Id for the log lines built by ToString.
		/// </summary>
		private static int nextId = 0;
		private int Id { get; set; }

		/// <summary>
		/// Returns the current value and then increments it: the first painter gets 0, the next 1.
		/// </summary>
		private static int NextId
		{
			get
			{
				var next = nextId;
				++nextId;
				return next;
			}
		}

		public override string ToString() => $"{Id}-{GetType().Name}";

		#region Subclasses for sub-painters

		/// <summary>
		/// A sub-painter copies DrawingLevel, ColorName and SurfaceMapName from its master once, in
		/// the constructor, so later changes on the master are not seen by an already open sub.
		/// </summary>
		internal abstract class Sub : AcadPainter, ISubPainter3D
		{
			internal readonly AcadPainter Master;
			bool Disposed;
			public abstract IEnumerable<Solid> MergeUnion();

			public Sub(AcadPainter master) : this(master, master.Builder) { }
			public Sub(AcadPainter master, AcadBuilder builder) : base(builder)
			{
				Master = master ?? throw new ArgumentNullException(nameof(master));
				DrawingLevel = master.DrawingLevel;
				ColorName = master.ColorName;
				SurfaceMapName = master.SurfaceMapName;
			}

			/// <summary>
			/// Runs the disposed check before the base open-sub check, so any draw after Dispose
			/// throws ObjectDisposedException.
			/// </summary>
			protected override void BeforeModification()
			{
				if (Disposed)
					throw new ObjectDisposedException(ToString());
				base.BeforeModification();
			}

			/// <summary>
			/// Clears Master.CurrentSub before calling Master.AddUnion, because AddUnion runs the
			/// master's BeforeModification, which would throw while this sub is still registered. A
			/// second Dispose throws from BeforeModification, since Disposed is then true.
			/// </summary>
			public void Dispose()
			{
				Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
				BeforeModification();
				if (Master.CurrentSub != this)
					throw new InvalidOperationException("Internal error: master prefers a different sub");
				Master.CurrentSub = null;
				Master.AddUnion(MergeUnion());
				Disposed = true;
			}
		}

		/// <summary>
		/// A group returns its solids unchanged; uniting them is left to the master's AddUnion.
		/// </summary>
		private class Group : Sub
		{
			public Group(AcadPainter master, Anchor anchor) : base(master, new AcadBuilder(master.Builder, anchor)) { }

			public override IEnumerable<Solid> MergeUnion()
			{
				Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
				return this.Solids;
			}
		}

		private class Difference : Sub
		{
			public Difference(AcadPainter master) : base(master) { }

			/// <summary>
			/// If nothing has been collected yet, a placeholder solid is added. Later solids are
			/// then subtracted from it instead of one of them becoming the base of the difference.
			/// </summary>
			public override void SkipPrimitive(AnyPrimitive source)
			{
				Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
				base.SkipPrimitive(source);
				if (this.Solids.Count == 0)
				{
					AddSolid(new Solid("Skip", this.ToString()));
				}
			}

			/// <summary>
			/// Only the first arrival is special. When the list is empty, the incoming solids are
			/// united into one solid, which becomes the base at index 0. Later arrivals are
			/// appended as separate solids, and MergeUnion subtracts each of them.
			/// </summary>
			protected override void AddUnion(IEnumerable<Solid> solids)
			{
				Console.WriteLine($"{this}.{System.Reflection.MethodBase.GetCurrentMethod().Name}({solids.Count()} solids)");
				if (solids == null)
				{
					throw new ArgumentNullException(nameof(solids));
				}
				BeforeModification();
				if (Solids.Count == 0)
				{
					// Folds left from a new solid, so incoming A, B, C give ((new ∪ A) ∪ B) ∪ C.
					var union = solids.Aggregate(new Solid("Union", this.ToString()), (pre, next) => pre.Unite(next));
					AddSolid(union);
				}
				else
				{
					base.AddUnion(solids);
				}
			}

			/// <summary>
			/// Index 0 is the minuend. No solids yields nothing, one yields it unchanged, and [A,
			/// B, C] yields (A − B) − C.
			/// </summary>
			public override IEnumerable<Solid> MergeUnion()
			{
				Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
				switch (this.Solids.Count)
				{
					case 0: return Enumerable.Empty<Solid>();
					case 1: return Enumerable.Repeat(Solids[0], 1);
					default:
						var substracted = Solids.Aggregate((s1, s2) => s1.Substract(s2));
						return Enumerable.Repeat(substracted, 1);
				}
			}
		}

		#endregion
		#region State
		
		public AcadBuilder Builder { get; }

		public string SurfaceMapName { get; set; }

		/// <summary>
		/// Static cache keyed by colour name and shared by all painters. RGB is read from
		/// PluginSettings only on the first lookup of a name, so settings changed afterwards are
		/// not picked up.
		/// </summary>
		static Dictionary<string, Color> ColorCache = new Dictionary<string, Color>();
		Color Color
		{
			get
			{
				if (!ColorCache.TryGetValue(this.ColorName, out var color))
				{
					var rgb = PluginSettings.Instance.GetColor(this.ColorName);
					color = Color.FromRgb(rgb.Item1, rgb.Item2, rgb.Item3);
					ColorCache.Add(this.ColorName, color);
				}
				return color;
			}
		}

		public IList<Solid> Solids { get; private set; }

		/// <summary>
		/// Non-null while a sub is open; BeforeModification then rejects every write to this
		/// painter.
		/// </summary>
		ISubPainter3D CurrentSub;
		public string CurrentConstructionName { get; set; } = null;
		/// <summary>
		/// Used in NotifyUser messages. It prefers this painter's own CurrentConstructionName,
		/// otherwise walks up the Master chain to the first painter with a non-empty name. Only
		/// null becomes "UNSPECIFIED", so an empty name on the top painter comes back empty.
		/// </summary>
		string Name
		{
			get
			{
				if (!String.IsNullOrEmpty(this.CurrentConstructionName))
				{
					return this.CurrentConstructionName;
				}
				object item = this;
				while (item is Sub sub && String.IsNullOrEmpty(sub.CurrentConstructionName))
				{
					item = sub.Master;
				}
				if (item is IPainter3D painter)
				{
					return painter.CurrentConstructionName ?? "UNSPECIFIED";
				}
				return "UNKNOWN";
			}
		}

		public int DrawingLevel { get; set; } = 6;
		public string ColorName { get; set; } = String.Empty;
		#endregion
		#region Methods

		public AcadPainter(AcadBuilder builder)
		{
			Builder = builder ?? throw new ArgumentNullException(nameof(builder));
			Solids = new List<Solid>();
			Id = NextId;

			Console.WriteLine(ToString() + "()");
		}

		/// <summary>
		/// Clears the collected solids without the open-sub check that other modifications run.
		/// </summary>
		public void Reset()
		{
			this.Solids.Clear();
		}

		/// <summary>
		/// Delegates to SkipPrimitive, so the placeholder logic in Difference also applies to
		/// evaluation failures.
		/// </summary>
		public virtual void LogEvaluationFailure(AnyPrimitive source)
		{
			GlobalFunctions.LogAndPrint($"Failed to evaluate {source}");
			SkipPrimitive(source);
		}

		public virtual void SkipPrimitive(AnyPrimitive source)
		{
			Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
		}

		protected virtual void BeforeModification()
		{
			if (this.CurrentSub != null)
				throw new InvalidOperationException("Cannot draw to IPainter3D while a sub-group is open");
		}

		/// <summary>
		/// Null is ignored silently; ApplyAttributes returns null when it fails, so that solid is
		/// dropped without an error.
		/// </summary>
		protected void AddSolid(Solid solid)
		{
			if (solid == null)
				return;

			BeforeModification();
			this.Solids.Add(solid);
		}

		/// <summary>
		/// A sub only appends. A top-level painter then flushes everything collected, including
		/// solids added earlier by the Add* methods. A single solid is inserted as it is. Several
		/// are united into a new coloured "Part" solid, disposed after merging, and the list is
		/// cleared in every case.
		/// </summary>
		protected virtual void AddUnion(IEnumerable<Solid> solids)
		{
			Console.WriteLine($"{this}.{System.Reflection.MethodBase.GetCurrentMethod().Name}({solids.Count()} solids)");
			if (solids == null)
				throw new ArgumentNullException(nameof(solids));
			BeforeModification();
			foreach (var s in solids)
				this.Solids.Add(s);
			if (!(this is Sub))
			{
				switch (this.Solids.Count)
				{
					case 0:
						return;
					case 1:
						Builder.InsertPart(this.Solids[0]);
						this.Solids.Clear();
						return;
					default:
						var union = new Solid("Part", nameof(AcadPainter));
						ApplyColor(union);
						foreach (var solid in this.Solids)
						{
							union.BooleanOperation(BooleanOperationType.BoolUnite, solid);
							// The new union starts without a name, so it takes the first non-empty
							// construction name among the merged solids.
							if (String.IsNullOrEmpty(union.ConstructionName))
								union.ConstructionName = solid.ConstructionName;
							solid.Dispose();
						}
						Builder.InsertPart(union);
						this.Solids.Clear();
						return;
				}
			}
		}

		protected void ApplyColor(Solid solid)
		{
			if (PluginSettings.Instance.UseColorsFromCatalog)
			{
				solid.Color = Color;
			}
		}

		/// <summary>
		/// Copies CurrentConstructionName directly, not the inherited Name. On any exception the
		/// message is shown and null is returned, which AddSolid then skips.
		/// </summary>
		protected Solid ApplyAttributes(Solid solid)
		{
			try
			{
				Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
				solid.ConstructionName = this.CurrentConstructionName;
				ApplyColor(solid);
				return solid;
			}
			catch (Exception ex)
			{
				GlobalFunctions.ShowExceptionMessage(ex);
				return null;
			}
		}

		/// <summary>
		/// The Add* methods all share one pattern. The try also catches the
		/// InvalidOperationException from BeforeModification, so drawing while a sub is open is
		/// reported to the user rather than thrown.
		/// </summary>
		public void AddCuboid(CuboidData data)
		{
			try
			{
				AddSolid(ApplyAttributes(this.Builder.Cuboid(data)));
			}
			catch (Exception ex)
			{
				this.NotifyUser(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
			}
		}

		public void AddCylinder(CylinderData data)
		{
			try
			{
				AddSolid(ApplyAttributes(this.Builder.Cylinder(data)));
			}
			catch (Exception ex)
			{
				this.NotifyUser(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
			}
		}

		public void AddDish(DishData data)
		{
			try
			{
				AddSolid(ApplyAttributes(this.Builder.Dish(data)));
			}
			catch (Exception ex)
			{
				this.NotifyUser(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
			}
		}

		public void AddPyramid(PyramidData data)
		{
			try
			{
				AddSolid(ApplyAttributes(this.Builder.Pyramid(data)));
			}
			catch (Exception ex)
			{
				this.NotifyUser(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
			}
		}

		public void AddSnout(SnoutData data)
		{
			try
			{
				AddSolid(ApplyAttributes(this.Builder.Snout(data)));
			}
			catch (Exception ex)
			{
				this.NotifyUser(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
			}
		}

		public void AddRectangularTorus(RectangularTorusData data)
		{
			try
			{
				AddSolid(ApplyAttributes(this.Builder.RectangularTorus(data)));
			}
			catch (Exception ex)
			{
				this.NotifyUser(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
			}
		}

		public void AddCircularTorus(CircularTorusData data)
		{
			try
			{
				AddSolid(ApplyAttributes(this.Builder.CircularTorus(data)));
			}
			catch (Exception ex)
			{
				this.NotifyUser(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
			}
		}

		public void AddExtrusion(ExtrusionData data)
		{
			try
			{
				AddSolid(ApplyAttributes(this.Builder.Extrusion(data)));
			}
			catch (Exception ex)
			{
				this.NotifyUser(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
			}
		}

		public void AddRevolution(RevolutionData data)
		{
			try
			{
				AddSolid(ApplyAttributes(this.Builder.Revolution(data)));
			}
			catch (Exception ex)
			{
				this.NotifyUser(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
			}
		}

		/// <summary>
		/// AutoCAD InvalidInput errors are only logged when the setting suppresses them; every
		/// other exception is shown in a message.
		/// </summary>
		void NotifyUser(string method, Exception ex)
		{
			if (ex is Autodesk.AutoCAD.Runtime.Exception acex && acex.ErrorStatus == Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput && PluginSettings.Instance.SuppressEInvalidExceptions)
			{
				GlobalFunctions.LogAndPrint($"{this.Name} - {method}()");
				GlobalFunctions.LogAndPrint(ex);
				return;
			}

			GlobalFunctions.ShowExceptionMessage($"{this.Name} - {method}()", ex);
		}

		/// <summary>
		/// BeforeModification runs first, so opening a second sub while one is open throws. A sub
		/// can itself open nested subs, because it is an AcadPainter.
		/// </summary>
		public ISubPainter3D BeginDifference()
		{
			Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
			BeforeModification();
			this.CurrentSub = new Difference(this);
			return this.CurrentSub;
		}

		public ISubPainter3D BeginGroup(Anchor anchor)
		{
			Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
			BeforeModification();
			this.CurrentSub = new Group(this, anchor);
			return this.CurrentSub;
		}

		/// <summary>
		/// Boxing, tubing, rectangle and annulus inputs are all converted to profile data and end
		/// in AddProfileAlongSpine.
		/// </summary>
		public void AddBoxing(Spine spine, BoxingData data)
		{
			Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
			AddRectangleAlongSpine(spine, data.ToRectangleForSpineData());
		}

		public void AddTubing(Spine spine, TubingData data)
		{
			Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
			AddProfileAlongSpine(spine, data.ToProfileForSpineData());
		}

		public void AddRectangleAlongSpine(Spine spine, RectangleForSpineData data)
		{
			Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
			AddProfileAlongSpine(spine, new ProfileForSpineData(data));
		}

		public void AddAnnulusAlongSpine(Spine spine, AnnulusForSpineData data)
		{
			Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
			AddProfileAlongSpine(spine, new ProfileForSpineData(data));
		}

		/// <summary>
		/// Extrudes the profile from spine.Start over the spine's length. The profile axis rotates
		/// the in-plane directions: axis (1,0) gives xDirection = orientation.X and
		/// negativeYDirection = −orientation.Y, while axis (0,1) gives orientation.Y and
		/// orientation.X.
		/// </summary>
		public void AddProfileAlongSpine(Spine spine, ProfileForSpineData data)
		{
			Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
			if (spine == null)
				throw new ArgumentNullException(nameof(spine));
			// Only a warning is printed; position and fillet changes are ignored, and extrusion
			// continues with the base vertices.
			if (data.Vertices.Any(v => v.FilletRadiusChange != 0 || v.PositionChange != new Vector2D(0, 0)))
				Console.WriteLine($"WARNING: {new NotImplementedException("profiles with nonzero DX/DY/DRAD not implemented")}");
			var diff = spine.End - spine.Start;
			var length = diff.Length;
			// A zero-length spine cannot be extruded, so a solid built without extrusion data is
			// added in its place.
			if (length == 0)
			{
				this.AddSolid(this.ApplyAttributes(new Solid(MethodBase.GetCurrentMethod().Name, nameof(AcadPainter))));
				return;
			}
			var yDirection = spine.YDirection;
			var orientation = Orientation.FromZAndAdjustedY(diff, yDirection);
			var xDirection = (data.Axis.X * orientation.X) + (data.Axis.Y * orientation.Y);
			var negativeYDirection = (data.Axis.Y * orientation.X) - (data.Axis.X * orientation.Y);
			var positionOfProfile = new Point3D(0, 0, 0);
			var positionOfSpine = spine.Start;
			var extrusionData = new ExtrusionData(positionOfSpine, negativeYDirection, xDirection, positionOfProfile, length, data.Vertices.Cast<PositionWithFillet>().ToList());
			try
			{
				AddSolid(this.ApplyAttributes(this.Builder.Extrusion(extrusionData)));
			}
			catch (Exception ex)
			{
				this.NotifyUser(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
			}
		}
		#endregion
	}
}
