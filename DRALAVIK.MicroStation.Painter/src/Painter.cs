/*
 * Collects solids built by a Builder for primitives such as cuboids, tori and extrusions, and
 * passes them on as MicroStation elements. Each Add method builds a solid, stamps its construction
 * name and color, and appends it to Solids. BeginGroup or BeginDifference opens a nested Sub
 * painter. While that sub is open the master refuses changes, and disposing the sub merges its
 * solids back through the master's AddUnion. A root painter's AddUnion hands collected solids to
 * Builder.InsertPart. When its Builder raises NewSolid, the painter unites the solids per color,
 * wraps them in one cell element and raises its own NewSolid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bentley.Interop.MicroStationDGN;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Geometry.Curves;
using Dravarix.Habitus.Model.Primitives;
using DRALAVIK.Utilities.Logging;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace DRALAVIK.MicroStation.Painter
{
  public class Painter : IPainter3D
  {
    /// <summary>
    /// Sub painter currently open on this painter, or null; while it is set, BeforeModification
    /// makes AddSolid, AddUnion and the Begin methods throw.
    /// </summary>
    private ISubPainter3D CurrentSub;

    public string SurfaceMapName { get; set; }

    public int DrawingLevel { get; set; } = 6;

    public Painter(Anchor anchor = null)
    {
      this.SurfaceMapName = "Dralavik";
      this.Builder = new Builder(anchor);
      this.Solids = new List<Solid>();
      this.Id = NextId;
      this.Builder.NewSolid += Builder_NewSolid;
    }

    public delegate void EventNewSolid(Solid solid);

    public event EventNewSolid NewSolid;

    /// <summary>
    /// Unites the built solids per Color value. A solid whose union throws is kept on its own while
    /// the running union carries on, so three solids of one color where the second fails give two
    /// entries. All results go into one cell element named after Name at the origin, which is
    /// raised as a single merged solid. Only the public constructor subscribes this handler.
    /// </summary>
    private void Builder_NewSolid(IEnumerable<Solid> solids)
    {
      List<Solid> unSolids = new List<Solid>();
      foreach (var grp in solids.GroupBy(s => s.Color))
      {
        var unSolid = grp.First();

        foreach (var solid in grp.Skip(1))
        {
          try
          {
            unSolid = unSolid.Unite(solid);
          }
          catch
          {
            unSolids.Add(solid);
          }
        }
        unSolids.Add(unSolid);
      }
      Element[] elmnts = unSolids.Select(s => s.AsElement).ToArray();
      Application app = BentleyInteropClasses.ComApp;
      string name = this.Name;
      Element[] elements = elmnts;
      Bentley.Interop.MicroStationDGN.Point3d origin = Origin;
      CellElement cellElement = app.CreateCellElement1(name, ref elements, ref origin, false);
      Solid solid1 = Solid.FromCellElement("Merged", "Painter", cellElement);
      NewSolid?.Invoke(solid1);
    }

    /// <summary>
    /// Used by sub painters. It takes the given Builder, throws on null and does not subscribe to
    /// the Builder's NewSolid event.
    /// </summary>
    internal Painter(Builder builder)
    {
      this.Builder = builder ?? throw new ArgumentNullException(nameof(builder));
      this.Solids = new List<Solid>();
      this.Id = NextId;
    }

    internal Builder Builder { get; }

    public void Reset()
    {
      this.Solids.Clear();
    }

    /// <summary>
    /// Logs the failed primitive, then calls the virtual SkipPrimitive, so a Difference can keep
    /// its first-solid position.
    /// </summary>
    public virtual void LogEvaluationFailure(AnyPrimitive source)
    {
      Logger.LogAndPrint($"Failed to evaluate {source}");
      this.SkipPrimitive(source);
    }

    public virtual void SkipPrimitive(AnyPrimitive source)
    {
    }

    protected virtual void BeforeModification()
    {
      if (this.CurrentSub != null)
        throw new InvalidOperationException("Cannot draw to IPainter3D while a sub-group is open");
    }

    private static int nextId = 0;
    private static readonly Bentley.Interop.MicroStationDGN.Point3d Origin = default(Bentley.Interop.MicroStationDGN.Point3d);

    /// <summary>
    /// Each painter takes the next value of a process-wide counter, so the first has Id 0 and
    /// ToString shows it as "0-Painter".
    /// </summary>
    private static int NextId => nextId++;

    private int Id { get; set; }

    public override string ToString()
    {
      return $"{this.Id}-{this.GetType().Name}";
    }

    /// <summary>
    /// Nested painter returned by BeginGroup or BeginDifference. It copies DrawingLevel, ColorName
    /// and SurfaceMapName from its master only at construction, so later changes on the master do
    /// not reach it. CurrentConstructionName is instead looked up through Name.
    /// </summary>
    internal abstract class Sub : Painter, ISubPainter3D
    {
      internal readonly Painter Master;
      private bool Disposed;

      public Sub(Painter master)
        : this(master, master.Builder)
      {
      }

      public Sub(Painter master, Builder builder)
        : base(builder)
      {
        this.Master = master ?? throw new ArgumentNullException(nameof(master));
        this.DrawingLevel = master.DrawingLevel;
        this.ColorName = master.ColorName;
        this.SurfaceMapName = master.SurfaceMapName;
      }

      protected override void BeforeModification()
      {
        if (this.Disposed)
          throw new ObjectDisposedException(this.ToString());
        base.BeforeModification();
      }

      public abstract IEnumerable<Solid> MergeUnion();

      /// <summary>
      /// The master's CurrentSub must be cleared before AddUnion, because AddUnion runs the
      /// master's BeforeModification, which throws while a sub is open. Disposed is set last, so a
      /// throw in AddUnion leaves the sub not disposed but already detached.
      /// </summary>
      public void Dispose()
      {
        this.BeforeModification();
        if (!ReferenceEquals(this.Master.CurrentSub, this))
          throw new InvalidOperationException("Internal error: master prefers a different sub");
        this.Master.CurrentSub = null;
        this.Master.AddUnion(this.MergeUnion());
        this.Disposed = true;
      }
    }

    /// <summary>
    /// Builds with a Builder derived from the master's Builder and the given anchor, and hands its
    /// solids back unchanged.
    /// </summary>
    private class Group : Sub
    {
      public Group(Painter master, Anchor anchor)
        : base(master, new Builder(master.Builder, anchor))
      {
      }

      public override IEnumerable<Solid> MergeUnion()
      {
        return this.Solids;
      }
    }

    private class Difference : Sub
    {
      public Difference(Painter master)
        : base(master)
      {
      }

      /// <summary>
      /// A skipped first primitive still takes the first position through a placeholder solid.
      /// Later solids are then subtracted from that placeholder rather than the next solid becoming
      /// the body.
      /// </summary>
      public override void SkipPrimitive(AnyPrimitive source)
      {
        base.SkipPrimitive(source);
        if (this.Solids.Count == 0)
          this.AddSolid(new Solid("Skip", this.ToString()));
      }

      /// <summary>
      /// The first union added to an empty Difference is folded into one solid by uniting
      /// everything onto a fresh "Union" solid, so a nested group becomes the body as a whole.
      /// Later unions are appended solid by solid and become subtrahends.
      /// </summary>
      protected override void AddUnion(IEnumerable<Solid> solids)
      {
        if (solids == null)
          throw new ArgumentNullException(nameof(solids));
        this.BeforeModification();
        if (this.Solids.Count == 0)
        {
          Solid newSolid = solids.Aggregate(new Solid("Union", this.ToString()), (pre, next) => pre.Unite(next));
          this.AddSolid(newSolid);
        }
        else
          base.AddUnion(solids);
      }

      /// <summary>
      /// The first solid is the body and each later one is subtracted in order: [A, B, C] gives (A
      /// − B) − C.
      /// </summary>
      public override IEnumerable<Solid> MergeUnion()
      {
        switch (this.Solids.Count)
        {
          case 0: return Enumerable.Empty<Solid>();
          case 1: return Enumerable.Repeat(this.Solids[0], 1);
          default: return Enumerable.Repeat(this.Solids.Aggregate((s1, s2) => s1.Subtract(s2)), 1);
        }
      }
    }

    /// <summary>
    /// Turns ColorName into a model color through the static ColorCache. The cache is cleared
    /// whenever this painter's model reference differs from the one it last cached for.
    /// ColorCacheMdlModelRefP starts at 0, so the first read on a new painter clears the shared
    /// cache unless its model reference is 0.
    /// </summary>
    private int Color
    {
      get
      {
        if (this.ColorCacheMdlModelRefP != this.MdlModelRefP)
        {
          ColorCache.Clear();
          this.ColorCacheMdlModelRefP = this.MdlModelRefP;
        }

        if (!ColorCache.TryGetValue(ColorName, out int rgbTools))
        {
          var col = Settings.Instance.GetColor(ColorName);
          var rgb = RGB(col.Item1, col.Item2, col.Item3);
          rgbTools = BentleyInteropClasses.ComApp.ActiveModelReference.InternalColorFromRGBColor(rgb);

          ColorCache.Add(ColorName, rgbTools);
        }

        return rgbTools;
      }
    }

    public List<Solid> Solids { get; private set; }

    public string CurrentConstructionName { get; set; }

    /// <summary>
    /// Walks from a sub up through its masters to the first painter with a non-empty
    /// CurrentConstructionName, or to the root. A null name there yields "UNSPECIFIED", while an
    /// empty one is returned as it is.
    /// </summary>
    private string Name
    {
      get
      {
        // Find the CurrentConstructionName for Sub painters (if not overridden) as well
        object b = this;
        while (b is Sub a)
        {
          if (!string.IsNullOrEmpty(a.CurrentConstructionName))
            break;

          b = a.Master;
        }

        var c = b as IPainter3D;

        return c != null
          ? c.CurrentConstructionName ?? "UNSPECIFIED"
          : "UNKNOWN";
      }
    }

    public string ColorName { get; set; } = string.Empty;

    /// <summary>
    /// Read once when the painter is constructed, so Color checks the cache against the model
    /// reference active at creation.
    /// </summary>
    private int MdlModelRefP { get; set; } = BentleyInteropClasses.ComApp.ActiveModelReference.MdlModelRefP();

    private int ColorCacheMdlModelRefP { get; set; }

    /// <summary>
    /// Packs red into the low byte, then green, then blue: R=255, G=128, B=0 gives 0x0080FF, which
    /// is 33023.
    /// </summary>
    private int RGB(byte R, byte G, byte B)
    {
      return (R << 0) | (G << 8) | (B << 16);
    }

    /// <summary>
    /// A null solid, as ApplyAttributes returns on failure, is dropped without error; otherwise the
    /// open-sub check runs before the add.
    /// </summary>
    protected void AddSolid(Solid solid)
    {
      if (solid == null)
        return;

      this.BeforeModification();
      this.Solids.Add(solid);
    }

    /// <summary>
    /// Sub painters only collect here and merge when disposed. A root painter inserts everything it
    /// has collected into the Builder and then empties Solids. A lone solid is inserted even
    /// without a value, while two or more are filtered to those with HasValue.
    /// </summary>
    protected virtual void AddUnion(IEnumerable<Solid> solids)
    {
      if (solids == null)
        throw new ArgumentNullException(nameof(solids));
      this.BeforeModification();
      this.Solids.AddRange(solids);
      if (this is Sub)
        return;
      switch (this.Solids.Count)
      {
        case 0:
          break;
        case 1:
          this.Builder.InsertPart(this.Solids.Take(1));
          break;
        default:
          IEnumerable<Solid> realSolids = this.Solids.Where(s => s.HasValue);
          this.Builder.InsertPart(realSolids);
          break;
      }
      this.Solids.Clear();
    }

    protected void ApplyColor(Solid solid)
    {
      if (Settings.Instance.UseColorsFromCatalog)
        solid.Color = this.Color;
    }

    /// <summary>
    /// Any exception is shown to the user and null is returned, which AddSolid then ignores.
    /// </summary>
    protected Solid ApplyAttributes(Solid solid)
    {
      try
      {
        solid.ConstructionName = this.CurrentConstructionName;
        this.ApplyColor(solid);
        return solid;
      }
      catch (Exception ex)
      {
        Logger.ShowExceptionMessage(ex);
        return null;
      }
    }

    /// <summary>
    /// Every Add method follows this pattern: build with the Builder, apply attributes, add. Errors
    /// from the Builder or from the open-sub check are reported with Name and the method name
    /// instead of being thrown.
    /// </summary>
    public void AddCuboid(CuboidData data)
    {
      try
      {
        this.AddSolid(this.ApplyAttributes(this.Builder.Cuboid(data)));
      }
      catch (Exception ex)
      {
        this.NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
      }
    }

    public void AddCylinder(CylinderData data)
    {
      try
      {
        this.AddSolid(this.ApplyAttributes(this.Builder.Cylinder(data)));
      }
      catch (Exception ex)
      {
        this.NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
      }
    }

    public void AddDish(DishData data)
    {
      try
      {
        this.AddSolid(this.ApplyAttributes(this.Builder.Dish(data)));
      }
      catch (Exception ex)
      {
        this.NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
      }
    }

    public void AddPyramid(PyramidData data)
    {
      try
      {
        this.AddSolid(this.ApplyAttributes(this.Builder.Pyramid(data)));
      }
      catch (Exception ex)
      {
        this.NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
      }
    }

    public void AddSnout(SnoutData data)
    {
      try
      {
        this.AddSolid(this.ApplyAttributes(this.Builder.Snout(data)));
      }
      catch (Exception ex)
      {
        this.NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
      }
    }

    public void AddRectangularTorus(RectangularTorusData data)
    {
      try
      {
        this.AddSolid(this.ApplyAttributes(this.Builder.RectangularTorus(data)));
      }
      catch (Exception ex)
      {
        this.NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
      }
    }

    public void AddCircularTorus(CircularTorusData data)
    {
      try
      {
        this.AddSolid(this.ApplyAttributes(this.Builder.CircularTorus(data)));
      }
      catch (Exception ex)
      {
        this.NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
      }
    }

    public void AddExtrusion(ExtrusionData data)
    {
      try
      {
        this.AddSolid(this.ApplyAttributes(this.Builder.Extrusion(data)));
      }
      catch (Exception ex)
      {
        this.NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
      }
    }

    public void AddRevolution(RevolutionData data)
    {
      try
      {
        this.AddSolid(this.ApplyAttributes(this.Builder.Revolution(data)));
      }
      catch (Exception ex)
      {
        this.NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
      }
    }

    private void NotifyUser(string method, Exception ex)
    {
      Logger.ShowExceptionMessage(this.Name + " - " + method + "()", ex);
    }

    /// <summary>
    /// Shared by all painters and keyed only by color name; Color decides when it is cleared.
    /// </summary>
    private static readonly Dictionary<string, int> ColorCache = new Dictionary<string, int>();

    /// <summary>
    /// Only one sub may be open at a time, because BeforeModification throws if one already is. The
    /// Difference shares this painter's Builder.
    /// </summary>
    public ISubPainter3D BeginDifference()
    {
      this.BeforeModification();
      var subpainter = new Difference(this);
      this.CurrentSub = subpainter;
      return subpainter;
    }

    /// <summary>
    /// The Group gets its own Builder, derived from this painter's Builder and the anchor.
    /// </summary>
    public ISubPainter3D BeginGroup(Anchor anchor)
    {
      this.BeforeModification();
      var subpainter = new Painter.Group(this, anchor);
      this.CurrentSub = subpainter;
      return subpainter;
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

    public void AddProfileAlongSpine(Spine spine, ProfileForSpineData data)
    {
      if (spine == null)
        throw new ArgumentNullException(nameof(spine));
      Vector3D vector3D = spine.End - spine.Start;
      double length1 = vector3D.Length;
      // A zero-length spine yields a placeholder solid named after this method instead of an
      // extrusion.
      if (length1 == 0.0)
      {
        this.AddSolid(this.ApplyAttributes(new Solid(MethodBase.GetCurrentMethod().Name, "Painter")));
      }
      else
      {
        Vector3D adjustedYDirection = spine.YDirection;
        // The spine direction becomes Z, and the profile Axis turns the in-plane axes. Axis (1,0)
        // gives xDir equal to orientation X and yDir equal to −orientation Y. Axis (0,1) gives
        // xDir equal to orientation Y and yDir equal to orientation X.
        Orientation orientation = Orientation.FromZAndAdjustedY(vector3D, adjustedYDirection);
        var xDir = data.Axis.X * orientation.X + data.Axis.Y * orientation.Y;
        var yDir = data.Axis.Y * orientation.X - data.Axis.X * orientation.Y;

        // The extrusion starts at spine.Start and runs the spine's full length.
        var extrusion = new ExtrusionData(spine.Start, yDir, xDir, new System.Windows.Media.Media3D.Point3D(0, 0, 0), length1, data.Vertices.Cast<PositionWithFillet>().ToList());
        try
        {
          this.AddSolid(this.ApplyAttributes(this.Builder.Extrusion(extrusion)));
        }
        catch (Exception ex)
        {
          this.NotifyUser(MethodBase.GetCurrentMethod().Name, ex);
        }
      }
    }
  }
}
