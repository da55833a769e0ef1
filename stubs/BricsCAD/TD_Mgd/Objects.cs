// Stand-in for BricsCAD's .NET API (Teigha.DatabaseServices): database objects, symbol tables, dictionaries and
// records; only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Teigha.Geometry;
using Teigha.GraphicsInterface;
using Teigha.Runtime;

namespace Teigha.DatabaseServices
{
  public abstract class DBObject : Drawable
  {
    private TypedValue[] xdata;

    public Database Database { get; internal set; }
    public ObjectId ObjectId { get; internal set; }
    public ObjectId OwnerId { get; internal set; }
    public ObjectId ExtensionDictionary { get; private set; }
    public bool IsErased { get; private set; }
    public bool IsDisposed { get; private set; }
    public bool IsWriteEnabled { get; internal set; }

    public void CreateExtensionDictionary()
    {
      if (Database == null) throw new InvalidOperationException("object is not in a database");
      if (ExtensionDictionary.IsNull || ExtensionDictionary.Database.Find(ExtensionDictionary.Handle) == null)
        ExtensionDictionary = Database.Add(new DBDictionary(), ObjectId);
    }

    /// <summary>Extended data of all applications; setting it replaces the groups of the applications it names.</summary>
    public ResultBuffer XData
    {
      get => xdata == null ? null : new ResultBuffer(xdata);
      set
      {
        var groups = Groups(xdata).ToList();
        foreach (var g in Groups(value?.AsArray()))
        {
          groups.RemoveAll(o => Equals(o[0].Value, g[0].Value));
          if (g.Length > 1) groups.Add(g);
        }
        xdata = groups.Count == 0 ? null : groups.SelectMany(g => g).ToArray();
      }
    }

    private static IEnumerable<TypedValue[]> Groups(TypedValue[] values)
    {
      var g = new List<TypedValue>();
      foreach (var v in values ?? new TypedValue[0])
      {
        if (v.TypeCode == (short)DxfCode.ExtendedDataRegAppName && g.Count > 0) { yield return g.ToArray(); g.Clear(); }
        g.Add(v);
      }
      if (g.Count > 0) yield return g.ToArray();
    }

    /// <summary>
    /// Only sets a flag that nothing here checks. In BricsCAD, changing an object that is open for
    /// read fails, but this stub accepts every change.
    /// </summary>
    public void UpgradeOpen() => IsWriteEnabled = true;

    public void DowngradeOpen() => IsWriteEnabled = false;

    public void Erase() => Erase(true);

    public void Erase(bool erasing)
    {
      if (Database == null) throw new InvalidOperationException("object is not in a database");
      if (IsErased == erasing) return;
      IsErased = erasing;
      Database.OnErased(this, erasing);
    }

    public RXClass GetRXClass() => RXObject.GetClass(GetType());

    /// <summary>A copy outside any database.</summary>
    public override object Clone()
    {
      var copy = (DBObject)MemberwiseClone();
      copy.Database = null;
      copy.ObjectId = ObjectId.Null;
      copy.OwnerId = ObjectId.Null;
      copy.ExtensionDictionary = ObjectId.Null;
      copy.IsErased = false;
      copy.IsDisposed = false;
      copy.IsWriteEnabled = true;
      return copy;
    }

    /// <summary>A resident object is only closed; an object outside the database is gone.</summary>
    public override void Dispose()
    {
      if (Database == null) IsDisposed = true;
    }
  }

  public abstract class Entity : DBObject
  {
    private string layer = "0";

    /// <summary>The layer must exist in the layer table of the entity's (or else the working) database.</summary>
    public string Layer
    {
      get => layer;
      set
      {
        var db = Database ?? HostApplicationServices.WorkingDatabase;
        if (db != null && !((SymbolTable)db.Find(db.LayerTableId.Handle)).Has(value))
          throw new ArgumentException($"layer \"{value}\" is not in the layer table");
        layer = value;
      }
    }

    public Teigha.Colors.Color Color { get; set; } = Teigha.Colors.Color.FromColorIndex(Teigha.Colors.ColorMethod.ByLayer, 256);

    public int ColorIndex
    {
      get => Color.ColorIndex;
      set => Color = Teigha.Colors.Color.FromColorIndex(Teigha.Colors.ColorMethod.ByAci, (short)value);
    }

    public void SetDatabaseDefaults()
    {
      layer = "0";
      Color = Teigha.Colors.Color.FromColorIndex(Teigha.Colors.ColorMethod.ByLayer, 256);
    }

    public void TransformBy(Matrix3d transform) => Transform(transform);

    public Entity GetTransformedCopy(Matrix3d transform)
    {
      var copy = (Entity)Clone();
      copy.Transform(transform);
      return copy;
    }

    /// <summary>Geometry is kept in immutable values, so a transform replaces them and a clone never shares state.</summary>
    protected abstract void Transform(Matrix3d m);

    internal abstract Extents3d? Extents();

    public Extents3d GeometricExtents => Extents() ?? throw new InvalidOperationException("entity has no extents");

    public Extents3d? Bounds => Extents();
  }

  public enum Poly3dType { SimplePoly = 0 }

  public enum BooleanOperationType { BoolUnite = 0, BoolIntersect = 1, BoolSubtract = 2 }

  public enum TextHorizontalMode { TextLeft = 0, TextCenter = 1, TextRight = 2 }

  public enum TextVerticalMode { TextBase = 0, TextBottom = 1, TextVerticalMid = 2, TextTop = 3 }

  /// <summary>A curve is kept as points along it; closed curves bound regions.</summary>
  public abstract class Curve : Entity
  {
    internal Point3d[] Points { get; private set; } = new Point3d[0];
    internal bool Closed { get; set; }

    internal void SetPoints(IEnumerable<Point3d> points) => Points = points.ToArray();

    protected override void Transform(Matrix3d m) => Points = Points.Select(p => p.TransformBy(m)).ToArray();

    internal override Extents3d? Extents() => Extents3d.Of(Points);

    /// <summary>
    /// Curves are kept as 73 sampled points, so their extents are those of the sampled polygon, not
    /// of the exact curve as in BricsCAD. An arc's extremes that fall between samples can be
    /// missed.
    /// </summary>
    protected static IEnumerable<Point3d> Sweep(Point3d center, Vector3d xAxis, Vector3d yAxis, double start, double end)
    {
      if (end < start) end += 2 * Math.PI;
      const int steps = 72;
      for (int i = 0; i <= steps; i++)
      {
        double a = start + (end - start) * i / steps;
        yield return center + xAxis * Math.Cos(a) + yAxis * Math.Sin(a);
      }
    }

    protected static Vector3d AxisIn(Vector3d normal)
    {
      var n = normal.GetNormal();
      var x = Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? Vector3d.YAxis.CrossProduct(n) : Vector3d.ZAxis.CrossProduct(n);
      return x.GetNormal();
    }
  }

  public class Line : Curve
  {
    public Line(Point3d start, Point3d end) { SetPoints(new[] { start, end }); }

    public Point3d StartPoint => Points[0];
    public Point3d EndPoint => Points[1];
  }

  public class Polyline3d : Curve
  {
    public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed)
    {
      SetPoints(vertices);
      Closed = closed;
    }
  }

  public class Circle : Curve
  {
    public Circle(Point3d center, Vector3d normal, double radius)
    {
      var x = AxisIn(normal) * radius;
      SetPoints(Sweep(center, x, normal.GetNormal().CrossProduct(x), 0, 2 * Math.PI));
      Closed = true;
    }
  }

  public class Arc : Curve
  {
    public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
    {
      var x = AxisIn(normal) * radius;
      SetPoints(Sweep(center, x, normal.GetNormal().CrossProduct(x), startAngle, endAngle));
    }
  }

  public class Ellipse : Curve
  {
    public Ellipse(Point3d center, Vector3d unitNormal, Vector3d majorAxis, double radiusRatio, double startAngle, double endAngle)
    {
      var minor = unitNormal.GetNormal().CrossProduct(majorAxis) * radiusRatio;
      SetPoints(Sweep(center, majorAxis, minor, startAngle, endAngle));
      Closed = Math.Abs(Math.Abs(endAngle - startAngle) - 2 * Math.PI) < 1e-9 || endAngle == startAngle;
    }
  }

  public class DBPoint : Entity
  {
    public DBPoint(Point3d position) { Position = position; }

    public Point3d Position { get; set; }

    protected override void Transform(Matrix3d m) => Position = Position.TransformBy(m);

    internal override Extents3d? Extents() => new Extents3d(Position, Position);
  }

  public class DBText : Entity
  {
    public string TextString { get; set; } = string.Empty;
    public double Height { get; set; } = 2.5;
    public double Rotation { get; set; }
    public TextHorizontalMode HorizontalMode { get; set; }
    public TextVerticalMode VerticalMode { get; set; }
    public Point3d Position { get; set; }
    public Point3d AlignmentPoint { get; set; }

    protected override void Transform(Matrix3d m)
    {
      Position = Position.TransformBy(m);
      AlignmentPoint = AlignmentPoint.TransformBy(m);
      Height *= Vector3d.YAxis.TransformBy(m).Length;
    }

    /// <summary>Roughly the box of the text: each character as wide as the height.</summary>
    internal override Extents3d? Extents()
    {
      var e = new Extents3d(Position, Position);
      e.AddPoint(Position + new Vector3d(Height * TextString.Length, Height, 0));
      return e;
    }
  }

  public class AttributeDefinition : DBText
  {
    /// <summary>
    /// The style argument is ignored, unlike BricsCAD, which uses it as the text style.
    /// </summary>
    public AttributeDefinition(Point3d position, string text, string tag, string prompt, ObjectId style)
    {
      Position = position;
      TextString = text;
      Tag = tag;
      Prompt = prompt;
    }

    public string Tag { get; set; }
    public string Prompt { get; set; }
    public bool Invisible { get; set; }
    public bool Constant { get; set; }
    public bool Verifiable { get; set; }
    public bool Preset { get; set; }
    public bool LockPositionInBlock { get; set; }
  }

  public class BlockReference : Entity
  {
    private Matrix3d transform;

    public BlockReference(Point3d position, ObjectId blockTableRecord)
    {
      BlockTableRecord = blockTableRecord;
      transform = Matrix3d.Displacement(position.GetAsVector());
    }

    public ObjectId BlockTableRecord { get; }

    public Point3d Position => Point3d.Origin.TransformBy(transform);

    public Matrix3d BlockTransform => transform;

    protected override void Transform(Matrix3d m) => transform = m * transform;

    /// <summary>The extents of the block's entities, seen from the block origin and placed by the reference.</summary>
    internal override Extents3d? Extents()
    {
      var btr = BlockTableRecord.IsNull ? null : BlockTableRecord.Database.Find(BlockTableRecord.Handle) as BlockTableRecord;
      var e = btr?.Extents();
      if (e is Extents3d x)
      {
        x.TransformBy(transform * Matrix3d.Displacement(btr.Origin.GetAsVector().Negate()));
        return x;
      }
      return null;
    }
  }

  /// <summary>A planar area, kept as its boundary box and normal.</summary>
  public class Region : Entity
  {
    private Extents3d? box;

    internal Region(Extents3d? box, Vector3d normal) { this.box = box; Normal = normal; }

    public Vector3d Normal { get; private set; }

    /// <summary>One region per closed loop, in input order: a closed curve is a loop of its own, and open curves joined end to end form one.</summary>
    public static DBObjectCollection CreateFromCurves(DBObjectCollection curveSegments)
    {
      var result = new DBObjectCollection();
      var chain = new List<Curve>();
      foreach (var o in curveSegments)
      {
        if (!(o is Curve c)) throw new ArgumentException("only curves bound a region");
        if (c.Closed) result.Add(FromPoints(c.Points));
        else
        {
          chain.Add(c);
          var first = chain[0].Points[0];
          var last = c.Points[c.Points.Length - 1];
          if (first.GetVectorTo(last).Length < 1e-6)
          {
            result.Add(FromPoints(chain.SelectMany(x => x.Points).ToArray()));
            chain.Clear();
          }
        }
      }
      if (chain.Count > 0) throw new ArgumentException("the curves do not form a closed loop");
      return result;
    }

    private static Region FromPoints(Point3d[] pts)
    {
      // Newell's method gives the normal of the loop
      double nx = 0, ny = 0, nz = 0;
      for (int i = 0; i < pts.Length; i++)
      {
        var a = pts[i]; var b = pts[(i + 1) % pts.Length];
        nx += (a.Y - b.Y) * (a.Z + b.Z);
        ny += (a.Z - b.Z) * (a.X + b.X);
        nz += (a.X - b.X) * (a.Y + b.Y);
      }
      var n = new Vector3d(nx, ny, nz);
      return new Region(Extents3d.Of(pts), n.Length == 0 ? Vector3d.ZAxis : n.GetNormal());
    }

    public void BooleanOperation(BooleanOperationType operation, Region otherRegion)
    {
      box = Combine(box, otherRegion.box, operation);
      otherRegion.box = null;
    }

    /// <summary>
    /// Works on boxes only. Subtraction leaves the first box unchanged and intersection gives the
    /// overlap of the boxes, whereas BricsCAD computes the true resulting shape.
    /// </summary>
    internal static Extents3d? Combine(Extents3d? a, Extents3d? b, BooleanOperationType operation)
    {
      switch (operation)
      {
        case BooleanOperationType.BoolUnite:
          if (a is Extents3d x && b is Extents3d y) { x.AddExtents(y); return x; }
          return a ?? b;
        case BooleanOperationType.BoolIntersect:
          if (a is Extents3d p && b is Extents3d q)
          {
            var min = new Point3d(Math.Max(p.MinPoint.X, q.MinPoint.X), Math.Max(p.MinPoint.Y, q.MinPoint.Y), Math.Max(p.MinPoint.Z, q.MinPoint.Z));
            var max = new Point3d(Math.Min(p.MaxPoint.X, q.MaxPoint.X), Math.Min(p.MaxPoint.Y, q.MaxPoint.Y), Math.Min(p.MaxPoint.Z, q.MaxPoint.Z));
            return min.X <= max.X && min.Y <= max.Y && min.Z <= max.Z ? new Extents3d(min, max) : (Extents3d?)null;
          }
          return null;
        default:
          return a;
      }
    }

    protected override void Transform(Matrix3d m)
    {
      if (box is Extents3d b) { b.TransformBy(m); box = b; }
      Normal = Normal.TransformBy(m).GetNormal();
    }

    internal override Extents3d? Extents() => box;
  }

  /// <summary>A solid, kept as its bounding box; it is null until a create, extrude or revolve gives it volume.</summary>
  public class Solid3d : Entity
  {
    private Extents3d? box;

    public Solid3d() { }

    public bool IsNull => !(box is Extents3d b) || b.MinPoint.X >= b.MaxPoint.X || b.MinPoint.Y >= b.MaxPoint.Y || b.MinPoint.Z >= b.MaxPoint.Z;

    public void CreateBox(double xLen, double yLen, double zLen)
      => box = new Extents3d(new Point3d(-xLen / 2, -yLen / 2, -zLen / 2), new Point3d(xLen / 2, yLen / 2, zLen / 2));

    public void CreateFrustum(double height, double xRadius, double yRadius, double topXRadius)
    {
      double x = Math.Max(xRadius, topXRadius), y = xRadius == 0 ? 0 : yRadius * x / xRadius;
      box = new Extents3d(new Point3d(-x, -Math.Max(y, yRadius), -height / 2), new Point3d(x, Math.Max(y, yRadius), height / 2));
    }

    public void CreateSphere(double radius) => box = new Extents3d(new Point3d(-radius, -radius, -radius), new Point3d(radius, radius, radius));

    /// <summary>
    /// The taper angle is ignored. In BricsCAD a nonzero taper narrows the solid along the
    /// extrusion.
    /// </summary>
    public void Extrude(Region region, double height, double taperAngle)
    {
      if (!(region.Extents() is Extents3d b)) return;
      b.AddExtents(Moved(b, region.Normal * height));
      box = b;
    }

    private static Extents3d Moved(Extents3d b, Vector3d v) => new Extents3d(b.MinPoint + v, b.MaxPoint + v);

    /// <summary>The box swept by the region's corners turning about the axis.</summary>
    public void Revolve(Region region, Point3d axisPoint, Vector3d axisDir, double angle)
    {
      if (!(region.Extents() is Extents3d b)) return;
      const int steps = 72;
      var pts = Enumerable.Range(0, steps + 1).SelectMany(i => b.Corners().Select(c => c.TransformBy(Matrix3d.Rotation(angle * i / steps, axisDir, axisPoint))));
      box = Extents3d.Of(pts);
    }

    public void BooleanOperation(BooleanOperationType operation, Solid3d solid)
    {
      box = Region.Combine(box, solid.box, operation);
      solid.box = null;
    }

    protected override void Transform(Matrix3d m)
    {
      if (box is Extents3d b) { b.TransformBy(m); box = b; }
    }

    internal override Extents3d? Extents() => IsNull ? null : box;
  }

  public abstract class SymbolTableRecord : DBObject
  {
    public string Name { get; set; } = string.Empty;

    public override string ToString() => Name;
  }

  public abstract class SymbolTable : DBObject
  {
    private readonly List<ObjectId> records = new List<ObjectId>();

    private IEnumerable<SymbolTableRecord> Live
      => records.Select(id => id.Database.Find(id.Handle) as SymbolTableRecord).Where(r => r != null && !r.IsErased);

    public bool Has(string name) => Live.Any(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));

    public ObjectId this[string name]
      => Live.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase))?.ObjectId
         ?? throw new KeyNotFoundException($"\"{name}\" is not in the table");

    public ObjectId Add(SymbolTableRecord value)
    {
      if (Database == null) throw new InvalidOperationException("table is not in a database");
      if (Has(value.Name)) throw new ArgumentException($"\"{value.Name}\" is already in the table");
      var id = Database.Add(value, ObjectId);
      records.Add(id);
      return id;
    }

    /// <summary>All records still in the database, erased ones too.</summary>
    public IEnumerator<ObjectId> GetEnumerator()
      => records.Where(id => id.Database.Find(id.Handle) != null).ToList().GetEnumerator();
  }

  public class BlockTable : SymbolTable { }
  public class LayerTable : SymbolTable { }
  public class LinetypeTable : SymbolTable { }
  public class RegAppTable : SymbolTable { }
  public class ViewportTable : SymbolTable { }

  public class LayerTableRecord : SymbolTableRecord { }
  public class LinetypeTableRecord : SymbolTableRecord { }
  public class RegAppTableRecord : SymbolTableRecord { }

  public class ViewportTableRecord : SymbolTableRecord
  {
    public ObjectId VisualStyleId { get; set; }
    public CoordinateSystem3d Ucs { get; set; } = new CoordinateSystem3d(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);
  }

  public class ViewTableRecord : SymbolTableRecord
  {
    public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
    public Point3d Target { get; set; }
    public double ViewTwist { get; set; }
    public double Width { get; set; } = 100;
    public double Height { get; set; } = 100;
    public Point2d CenterPoint { get; set; }
  }

  public class BlockTableRecord : SymbolTableRecord
  {
    public const string ModelSpace = "*Model_Space";
    public const string PaperSpace = "*Paper_Space";

    private readonly List<ObjectId> entities = new List<ObjectId>();

    public BlockTableRecord() { }

    public Point3d Origin { get; set; }

    internal IEnumerable<Entity> Entities => entities.Select(id => id.Database.Find(id.Handle) as Entity).Where(e => e != null && !e.IsErased);

    public ObjectId AppendEntity(Entity entity)
    {
      if (Database == null) throw new InvalidOperationException("block is not in a database");
      var id = Database.Add(entity, ObjectId);
      entities.Add(id);
      return id;
    }

    /// <summary>
    /// directOnly is ignored, so only references that name this block directly are returned. In
    /// BricsCAD, directOnly false also returns references nested through other blocks.
    /// </summary>
    public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool includeErased)
      => new ObjectIdCollection(Database.Objects.OfType<BlockReference>()
                                        .Where(r => r.BlockTableRecord == ObjectId && (includeErased || !r.IsErased))
                                        .Select(r => r.ObjectId).ToList());

    internal Extents3d? Extents()
    {
      Extents3d? e = null;
      foreach (var x in Entities.Select(en => en.Bounds).Where(b => b.HasValue))
        e = e is Extents3d y ? Region.Combine(y, x, BooleanOperationType.BoolUnite) : x;
      return e;
    }
  }

  public class DBDictionary : DBObject
  {
    private readonly Dictionary<string, ObjectId> entries = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

    public DBDictionary() { }

    private bool Live(ObjectId id) => id.Database.Find(id.Handle) is DBObject o && !o.IsErased;

    public bool Contains(string entryName) => entries.TryGetValue(entryName, out var id) && Live(id);

    public ObjectId GetAt(string entryName)
      => Contains(entryName) ? entries[entryName] : throw new KeyNotFoundException($"\"{entryName}\" is not in the dictionary");

    /// <summary>Makes the object resident under this dictionary; an entry of the same name is replaced.</summary>
    public ObjectId SetAt(string searchKey, DBObject newValue)
    {
      if (Database == null) throw new InvalidOperationException("dictionary is not in a database");
      var id = newValue.Database == null ? Database.Add(newValue, ObjectId) : newValue.ObjectId;
      entries[searchKey] = id;
      return id;
    }
  }

  public class Xrecord : DBObject
  {
    private TypedValue[] data;

    public Xrecord() { }

    public ResultBuffer Data
    {
      get => data == null ? null : new ResultBuffer(data);
      set => data = value?.AsArray();
    }
  }
}
