// Stand-in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices): an in-memory drawing database with
// only the members this product calls. Objects are kept in lists; ids refer to the objects themselves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("AcHlrMgd")]

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }
    public enum DwgVersion { Current = 0 }
    public enum MeasurementValue { English = 0, Metric = 1 }
    public enum UnitsValue
    {
        Undefined = 0, Inches = 1, Feet = 2, Miles = 3, Millimeters = 4, Centimeters = 5, Meters = 6, Kilometers = 7,
        MicroInches = 8, Mils = 9, Yards = 10, Angstroms = 11, Nanometers = 12, Microns = 13, Decimeters = 14,
        Dekameters = 15, Hectometers = 16, Gigameters = 17, Astronomical = 18, LightYears = 19, Parsecs = 20,
        USSurveyFeet = 21, USSurveyInch = 22, USSurveyYard = 23, USSurveyMile = 24
    }
    public enum DxfCode
    {
        Start = 0, Text = 1, XCoordinate = 10, Real = 40, Int16 = 70, Int32 = 90,
        ExtendedDataAsciiString = 1000, ExtendedDataRegAppName = 1001, ExtendedDataXCoordinate = 1010,
        ExtendedDataReal = 1040, ExtendedDataInteger16 = 1070, ExtendedDataInteger32 = 1071
    }
    public enum Poly3dType { SimplePoly = 0 }
    public enum BooleanOperationType { BoolUnite = 0, BoolIntersect = 1, BoolSubtract = 2 }
    public enum TextHorizontalMode { TextLeft = 0, TextCenter = 1, TextRight = 2 }
    public enum TextVerticalMode { TextBase = 0, TextBottom = 1, TextVerticalMid = 2, TextTop = 3 }

    public struct ObjectId
    {
        internal readonly DBObject obj;
        internal ObjectId(DBObject obj) { this.obj = obj; }
        public static ObjectId Null => default;
        public bool IsNull => obj == null;
        public bool IsErased => obj != null && obj.IsErased;
        public bool IsValid => obj != null;
        public Database Database => obj?.Database;
        public RXClass ObjectClass => obj?.GetRXClass();
        public DBObject GetObject(OpenMode mode)
        {
            if (obj == null) throw new InvalidOperationException("eNullObjectId");
            // With no open transaction the object comes back directly, whereas AutoCAD throws when
            // no transaction is open; with one, it opens through the top transaction.
            var tr = obj.Database?.TransactionManager.TopTransaction;
            return tr != null ? tr.GetObject(this, mode) : obj;
        }
        public override bool Equals(object o) => o is ObjectId id && ReferenceEquals(id.obj, obj);
        public override int GetHashCode() => obj == null ? 0 : System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        public override string ToString() => obj == null ? "(0)" : "(" + obj.Handle + ")";
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
        public override string ToString() => "(" + TypeCode + "," + Value + ")";
    }

    public class ResultBuffer : DisposableWrapper, IEnumerable
    {
        private readonly List<TypedValue> values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { this.values.AddRange(values); }
        public void Add(TypedValue value) => values.Add(value);
        public TypedValue[] AsArray() => values.ToArray();
        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(values);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ResultBufferEnumerator : IEnumerator
    {
        private readonly List<TypedValue> values;
        private int index = -1;
        internal ResultBufferEnumerator(List<TypedValue> values) { this.values = values; }
        public TypedValue Current => values[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < values.Count;
        public void Reset() => index = -1;
    }

    public class DBObjectCollection : DisposableWrapper, IEnumerable
    {
        private readonly List<DBObject> items = new List<DBObject>();
        public void Add(DBObject value) => items.Add(value);
        public int Count => items.Count;
        public DBObject this[int index] => items[index];
        public void Clear() => items.Clear();
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class ObjectIdCollection : DisposableWrapper, IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> items = new List<ObjectId>();
        public ObjectIdCollection() { }
        internal ObjectIdCollection(IEnumerable<ObjectId> ids) { items.AddRange(ids); }
        public int Add(ObjectId value) { items.Add(value); return items.Count - 1; }
        public void Remove(ObjectId value) => items.Remove(value);
        public bool Contains(ObjectId value) => items.Contains(value);
        public int Count => items.Count;
        public ObjectId this[int index] => items[index];
        public IEnumerator<ObjectId> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);
    public delegate void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e);
    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(DBObject obj) { DBObject = obj; }
        public DBObject DBObject { get; }
    }
    public class ObjectErasedEventArgs : ObjectEventArgs
    {
        public ObjectErasedEventArgs(DBObject obj, bool erased) : base(obj) { Erased = erased; }
        public bool Erased { get; }
    }

    public class DBObject : Drawable
    {
        private ResultBuffer xdata;
        internal IOwner Owner;
        internal long Handle;
        public ObjectId ObjectId => Database == null ? ObjectId.Null : new ObjectId(this);
        public ObjectId OwnerId => Owner is DBObject o ? o.ObjectId : ObjectId.Null;
        public Database Database { get; internal set; }
        public bool IsErased { get; private set; }
        public bool IsWriteEnabled { get; internal set; } = true;
        public ObjectId ExtensionDictionary { get; private set; }
        public ResultBuffer XData
        {
            get => xdata == null ? null : new ResultBuffer(xdata.AsArray());
            // The application names in the buffer are not checked against the RegAppTable, whereas
            // AutoCAD rejects xdata for an application that is not registered.
            set => xdata = value == null ? null : new ResultBuffer(value.AsArray());
        }
        public void UpgradeOpen()
        {
            IsWriteEnabled = true;
            Database?.OnOpenedForModify(this);
        }
        public void DowngradeOpen() => IsWriteEnabled = false;
        public void Erase() => Erase(true);
        public void Erase(bool erasing)
        {
            // No check that the object is open for write, which AutoCAD requires before erasing;
            // the entity property setters below never check it either.
            if (IsErased == erasing) return;
            IsErased = erasing;
            Database?.OnErased(this, erasing);
        }
        public void CreateExtensionDictionary()
        {
            if (!ExtensionDictionary.IsNull) return;
            var dict = new DBDictionary();
            if (Database != null) Database.AddObject(dict, null);
            ExtensionDictionary = new ObjectId(dict);
        }
        public RXClass GetRXClass() => RXClass.GetClass(GetType());
        /// <summary>A copy that belongs to no database.</summary>
        public virtual object Clone()
        {
            var copy = (DBObject)MemberwiseClone();
            copy.Database = null; copy.Owner = null; copy.Handle = 0; copy.IsErased = false;
            copy.ExtensionDictionary = ObjectId.Null;
            copy.CopyState();
            return copy;
        }
        /// <summary>Makes the lists of a memberwise copy its own.</summary>
        protected virtual void CopyState() { }
    }

    internal interface IOwner
    {
        void RemoveChild(DBObject child);
    }

    public class Entity : DBObject
    {
        private string layer = "0";
        private string linetype = "ByLayer";
        private Colors.Color color = Colors.Color.FromColorIndex(Colors.ColorMethod.ByLayer, 256);
        /// <summary>Points that carry the entity's shape (end points, samples of curves, corners of solids).</summary>
        protected List<Point3d> Shape = new List<Point3d>();
        internal IEnumerable<Point3d> ShapePoints => Shape;
        private Database Db => Database ?? HostApplicationServices.WorkingDatabase;
        public string Layer
        {
            get => layer;
            set
            {
                if (Db != null && !Db.Table<LayerTable>(Db.LayerTableId).Has(value)) throw new InvalidOperationException("eKeyNotFound: layer " + value);
                layer = value;
            }
        }
        public string Linetype
        {
            get => linetype;
            set
            {
                if (Db != null && !value.Equals("ByLayer", StringComparison.OrdinalIgnoreCase) && !value.Equals("ByBlock", StringComparison.OrdinalIgnoreCase)
                    && !Db.Table<LinetypeTable>(Db.LinetypeTableId).Has(value)) throw new InvalidOperationException("eKeyNotFound: linetype " + value);
                linetype = value;
            }
        }
        public Colors.Color Color { get => color; set => color = value; }
        public int ColorIndex
        {
            get => color.ColorIndex;
            set => color = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, (short)value);
        }
        public Extents3d GeometricExtents => Bounds ?? throw new InvalidOperationException("eNullExtents");
        /// <summary>
        /// A box around the sample points, so curved entities give approximate extents (16 chords
        /// per circle or arc), whereas AutoCAD gives exact extents.
        /// </summary>
        public virtual Extents3d? Bounds => Shape.Count == 0 ? (Extents3d?)null : Extents3d.Of(Shape);
        public virtual void TransformBy(Matrix3d transform)
        {
            for (int i = 0; i < Shape.Count; i++) Shape[i] = Shape[i].TransformBy(transform);
        }
        public virtual Entity GetTransformedCopy(Matrix3d transform)
        {
            var copy = (Entity)Clone();
            copy.TransformBy(transform);
            return copy;
        }
        public void SetDatabaseDefaults()
        {
            // Resets to layer 0, ByLayer linetype and ByLayer colour whatever the drawing's
            // current settings are; AutoCAD takes the database's current layer, linetype and
            // colour.
            layer = "0";
            linetype = "ByLayer";
            color = Colors.Color.FromColorIndex(Colors.ColorMethod.ByLayer, 256);
        }
        protected override void CopyState() => Shape = new List<Point3d>(Shape);
        /// <summary>Points of a circle or ellipse arc in the plane of <paramref name="normal"/>.</summary>
        internal static IEnumerable<Point3d> Sample(Point3d center, Vector3d normal, Vector3d major, double ratio, double start, double end)
        {
            var minor = normal.GetNormal().CrossProduct(major) * ratio;
            if (end <= start) end += 2 * Math.PI;
            const int n = 16;
            for (int i = 0; i <= n; i++)
            {
                double a = start + (end - start) * i / n;
                yield return center + major * Math.Cos(a) + minor * Math.Sin(a);
            }
        }
        internal static Vector3d AnyPerpendicular(Vector3d normal)
        {
            var n = normal.GetNormal();
            var v = Math.Abs(n.X) < 0.9 ? Vector3d.XAxis : Vector3d.YAxis;
            return n.CrossProduct(v).GetNormal();
        }
    }

    public class Line : Entity
    {
        /// <summary>
        /// Leaves the shape empty, so StartPoint and EndPoint throw and Bounds is null, whereas
        /// AutoCAD's default line has both ends at the origin.
        /// </summary>
        public Line() { }
        public Line(Point3d start, Point3d end) { Shape.Add(start); Shape.Add(end); }
        public Point3d StartPoint => Shape[0];
        public Point3d EndPoint => Shape[1];
    }

    public class Circle : Entity
    {
        public Circle(Point3d center, Vector3d normal, double radius)
        {
            Normal = normal.GetNormal();
            Shape.AddRange(Sample(center, normal, AnyPerpendicular(normal) * radius, 1, 0, 2 * Math.PI));
        }
        public Vector3d Normal { get; private set; }
        public override void TransformBy(Matrix3d transform) { base.TransformBy(transform); Normal = Normal.TransformBy(transform).GetNormal(); }
    }

    public class Arc : Entity
    {
        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
        {
            Normal = normal.GetNormal();
            Shape.AddRange(Sample(center, normal, AnyPerpendicular(normal) * radius, 1, startAngle, endAngle));
        }
        public Vector3d Normal { get; private set; }
        public override void TransformBy(Matrix3d transform) { base.TransformBy(transform); Normal = Normal.TransformBy(transform).GetNormal(); }
    }

    public class Ellipse : Entity
    {
        public Ellipse(Point3d center, Vector3d unitNormal, Vector3d majorAxis, double radiusRatio, double startAngle, double endAngle)
        {
            Normal = unitNormal.GetNormal();
            Shape.AddRange(Sample(center, unitNormal, majorAxis, radiusRatio, startAngle, endAngle));
        }
        public Vector3d Normal { get; private set; }
        public override void TransformBy(Matrix3d transform) { base.TransformBy(transform); Normal = Normal.TransformBy(transform).GetNormal(); }
    }

    public class Polyline3d : Entity
    {
        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed)
        {
            Shape.AddRange(vertices);
            Closed = closed;
        }
        public bool Closed { get; }
    }

    public class DBPoint : Entity
    {
        public DBPoint(Point3d position) { Shape.Add(position); }
        public Point3d Position => Shape[0];
    }

    public class DBText : Entity
    {
        public DBText() { Shape.Add(Point3d.Origin); Shape.Add(Point3d.Origin); }
        public string TextString { get; set; } = string.Empty;
        public double Height { get; set; } = 2.5;
        public double Rotation { get; set; }
        public TextHorizontalMode HorizontalMode { get; set; }
        public TextVerticalMode VerticalMode { get; set; }
        public Point3d Position { get => Shape[0]; set => Shape[0] = value; }
        public Point3d AlignmentPoint { get => Shape[1]; set => Shape[1] = value; }
    }

    public class AttributeDefinition : DBText
    {
        public AttributeDefinition(Point3d position, string text, string tag, string prompt, ObjectId style)
        {
            Position = position; TextString = text; Tag = tag; Prompt = prompt; TextStyleId = style;
        }
        public string Tag { get; set; }
        public string Prompt { get; set; }
        public ObjectId TextStyleId { get; set; }
        public bool Invisible { get; set; }
        public bool Constant { get; set; }
        public bool Verifiable { get; set; }
        public bool Preset { get; set; }
        public bool LockPositionInBlock { get; set; }
    }

    /// <summary>A closed area; its shape is the points of the curves it was made from.</summary>
    public class Region : Entity
    {
        public Vector3d Normal { get; private set; } = Vector3d.ZAxis;
        /// <summary>One region of all the given curves (they bound one area).</summary>
        public static DBObjectCollection CreateFromCurves(DBObjectCollection curves)
        {
            // All curves go into one region whether or not they close; AutoCAD builds one region
            // for each closed loop the curves form.
            var region = new Region();
            foreach (Entity curve in curves)
            {
                region.Shape.AddRange(curve.ShapePoints);
                if (curve is Circle c) region.Normal = c.Normal;
                else if (curve is Ellipse el) region.Normal = el.Normal;
                else if (curve is Arc a) region.Normal = a.Normal;
            }
            if (region.Shape.Count >= 3 && curves.Count > 0 && !(curves[0] is Circle || curves[0] is Ellipse || curves[0] is Arc))
            {
                var p = region.Shape;
                var n = (p[1] - p[0]).CrossProduct(p[2] - p[0]);
                for (int i = 3; n.IsZeroLength() && i < p.Count; i++) n = (p[1] - p[0]).CrossProduct(p[i] - p[0]);
                if (!n.IsZeroLength()) region.Normal = n.GetNormal();
            }
            if (region.Shape.Count == 0) throw new InvalidOperationException("eInvalidInput: no curves");
            return new DBObjectCollection { region };
        }
        public void BooleanOperation(BooleanOperationType operation, Region other)
        {
            // Unite adds the other's points, while subtract and intersect leave this shape
            // unchanged; AutoCAD computes the true resulting area in each case.
            if (operation == BooleanOperationType.BoolUnite) Shape.AddRange(other.Shape);
            other.Shape.Clear();
        }
        public override void TransformBy(Matrix3d transform) { base.TransformBy(transform); Normal = Normal.TransformBy(transform).GetNormal(); }
    }

    /// <summary>A solid; its shape is the corner and sample points of the solids and regions it was made from.</summary>
    public class Solid3d : Entity
    {
        public Solid3d() { }
        public bool IsNull => Shape.Count == 0;
        public void CreateBox(double xLen, double yLen, double zLen)
        {
            Shape.Clear();
            foreach (var x in new[] { -xLen / 2, xLen / 2 })
                foreach (var y in new[] { -yLen / 2, yLen / 2 })
                    foreach (var z in new[] { -zLen / 2, zLen / 2 }) Shape.Add(new Point3d(x, y, z));
        }
        public void CreateFrustum(double height, double xRadius, double yRadius, double topXRadius)
        {
            Shape.Clear();
            var ratio = xRadius == 0 ? 1 : yRadius / xRadius;
            Shape.AddRange(Sample(new Point3d(0, 0, -height / 2), Vector3d.ZAxis, Vector3d.XAxis * xRadius, ratio, 0, 2 * Math.PI));
            Shape.AddRange(Sample(new Point3d(0, 0, height / 2), Vector3d.ZAxis, Vector3d.XAxis * topXRadius, ratio, 0, 2 * Math.PI));
        }
        public void CreateSphere(double radius)
        {
            Shape.Clear();
            foreach (var axis in new[] { Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis })
                Shape.AddRange(Sample(Point3d.Origin, axis, AnyPerpendicular(axis) * radius, 1, 0, 2 * Math.PI));
        }
        public void Extrude(Region region, double height, double taperAngle)
        {
            Shape.Clear();
            var offset = region.Normal * height;
            var pts = region.ShapePoints.ToList();
            var centre = new Point3d(pts.Average(p => p.X), pts.Average(p => p.Y), pts.Average(p => p.Z));
            var shrink = height * Math.Tan(taperAngle);
            Shape.AddRange(pts);
            foreach (var p in pts)
            {
                var v = p - centre;
                var f = v.Length == 0 ? 1 : Math.Max(0, (v.Length - shrink) / v.Length);
                Shape.Add(centre + v * f + offset);
            }
        }
        public void Revolve(Region region, Point3d axisPoint, Vector3d axisDir, double angle)
        {
            Shape.Clear();
            const int n = 12;
            for (int i = 0; i <= n; i++)
            {
                var m = Matrix3d.Rotation(angle * i / n, axisDir, axisPoint);
                Shape.AddRange(region.ShapePoints.Select(p => p.TransformBy(m)));
            }
        }
        /// <summary>Unite takes the other's shape; subtract and intersect keep this shape (inside the other's extents for intersect). The other becomes empty.</summary>
        public void BooleanOperation(BooleanOperationType operation, Solid3d solid)
        {
            switch (operation)
            {
                case BooleanOperationType.BoolUnite:
                    Shape.AddRange(solid.Shape);
                    break;
                case BooleanOperationType.BoolIntersect:
                    var e = solid.Bounds;
                    Shape = e == null ? new List<Point3d>() : Shape.Where(p => p.X >= e.Value.MinPoint.X - 1e-9 && p.X <= e.Value.MaxPoint.X + 1e-9
                        && p.Y >= e.Value.MinPoint.Y - 1e-9 && p.Y <= e.Value.MaxPoint.Y + 1e-9 && p.Z >= e.Value.MinPoint.Z - 1e-9 && p.Z <= e.Value.MaxPoint.Z + 1e-9).ToList();
                    break;
            }
            solid.Shape.Clear();
        }
    }

    public class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            BlockTableRecord = blockTableRecord;
            BlockTransform = Matrix3d.Displacement(position.GetAsVector());
        }
        public ObjectId BlockTableRecord { get; }
        public Matrix3d BlockTransform { get; private set; }
        public Point3d Position => Point3d.Origin.TransformBy(BlockTransform);
        public override Extents3d? Bounds
        {
            get
            {
                var btr = BlockTableRecord.obj as BlockTableRecord;
                var pts = btr?.Entities.SelectMany(e => e.ShapePoints).Select(p => (p - btr.Origin.GetAsVector()).TransformBy(BlockTransform)).ToList();
                return pts == null || pts.Count == 0 ? (Extents3d?)null : Extents3d.Of(pts);
            }
        }
        public override void TransformBy(Matrix3d transform) => BlockTransform = transform * BlockTransform;
    }

    public class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; }
    }

    public class DBDictionary : DBObject, IOwner, IEnumerable
    {
        private readonly Dictionary<string, DBObject> entries = new Dictionary<string, DBObject>(StringComparer.OrdinalIgnoreCase);
        public bool Contains(string key) => entries.TryGetValue(key, out var o) && !o.IsErased;
        public ObjectId GetAt(string key) => Contains(key) ? entries[key].ObjectId : throw new InvalidOperationException("eKeyNotFound: " + key);
        public ObjectId SetAt(string key, DBObject value)
        {
            if (entries.TryGetValue(key, out var old) && old != value) old.Owner = null;
            entries[key] = value;
            Database?.AddObject(value, this);
            if (value.Database == null) value.Owner = this;
            return value.ObjectId;
        }
        public void Remove(string key) { if (entries.TryGetValue(key, out var o)) { o.Owner = null; entries.Remove(key); } }
        public int Count => entries.Values.Count(o => !o.IsErased);
        void IOwner.RemoveChild(DBObject child)
        {
            foreach (var k in entries.Where(e => e.Value == child).Select(e => e.Key).ToList()) entries.Remove(k);
        }
        public IEnumerator GetEnumerator() => entries.Where(e => !e.Value.IsErased).Select(e => new DictionaryEntry(e.Key, e.Value.ObjectId)).GetEnumerator();
    }

    public class SymbolTableRecord : DBObject
    {
        public string Name { get; set; } = string.Empty;
    }

    public class SymbolTable : DBObject, IOwner, IEnumerable<ObjectId>
    {
        private readonly List<SymbolTableRecord> records = new List<SymbolTableRecord>();
        private SymbolTableRecord Find(string name) => records.FirstOrDefault(r => !r.IsErased && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        public bool Has(string key) => Find(key) != null;
        public bool Has(ObjectId id) => records.Any(r => r.ObjectId == id && !r.IsErased);
        public ObjectId this[string key] => Find(key)?.ObjectId ?? throw new InvalidOperationException("eKeyNotFound: " + key);
        public ObjectId Add(SymbolTableRecord value)
        {
            if (Has(value.Name)) throw new InvalidOperationException("eDuplicateRecordName: " + value.Name);
            records.Add(value);
            if (Database != null) Database.AddObject(value, this); else value.Owner = this;
            return value.ObjectId;
        }
        void IOwner.RemoveChild(DBObject child) => records.Remove((SymbolTableRecord)child);
        internal IEnumerable<SymbolTableRecord> Records => records.Where(r => !r.IsErased);
        public IEnumerator<ObjectId> GetEnumerator() => Records.Select(r => r.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BlockTable : SymbolTable { }
    public class LayerTable : SymbolTable { }
    public class LinetypeTable : SymbolTable { }
    public class RegAppTable : SymbolTable { }
    public class ViewportTable : SymbolTable { }

    public class LayerTableRecord : SymbolTableRecord { }
    public class LinetypeTableRecord : SymbolTableRecord { }
    public class RegAppTableRecord : SymbolTableRecord { }
    public class AbstractViewTableRecord : SymbolTableRecord
    {
        public ObjectId VisualStyleId { get; set; }
    }
    public class ViewportTableRecord : AbstractViewTableRecord
    {
        public CoordinateSystem3d Ucs { get; set; } = new CoordinateSystem3d(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);
    }

    public class BlockTableRecord : SymbolTableRecord, IOwner, IEnumerable<ObjectId>
    {
        public static string ModelSpace => "*Model_Space";
        public static string PaperSpace => "*Paper_Space";
        private readonly List<Entity> entities = new List<Entity>();
        public Point3d Origin { get; set; }
        public bool IsLayout { get; internal set; }
        internal IEnumerable<Entity> Entities => entities.Where(e => !e.IsErased);
        public ObjectId AppendEntity(Entity entity)
        {
            entities.Add(entity);
            if (Database != null) Database.AddObject(entity, this); else entity.Owner = this;
            return entity.ObjectId;
        }
        void IOwner.RemoveChild(DBObject child) => entities.Remove((Entity)child);
        /// <summary>
        /// directOnly and forceValidity are ignored, so references nested inside other blocks are
        /// never found, whereas AutoCAD returns them when directOnly is false.
        /// </summary>
        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity) =>
            new ObjectIdCollection(Database == null ? Enumerable.Empty<ObjectId>() :
                Database.AllObjects.OfType<BlockReference>().Where(b => !b.IsErased && b.BlockTableRecord == ObjectId).Select(b => b.ObjectId));
        public IEnumerator<ObjectId> GetEnumerator() => Entities.Select(e => e.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Transaction : DisposableWrapper
    {
        private readonly TransactionManager manager;
        private readonly List<DBObject> opened = new List<DBObject>();
        private readonly List<DBObject> created = new List<DBObject>();
        private bool ended;
        internal Transaction(TransactionManager manager) { this.manager = manager; }
        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);
        public virtual DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (ended || IsDisposed) throw new InvalidOperationException("eNoActiveTransactions");
            if (id.IsNull) throw new InvalidOperationException("eNullObjectId");
            // forceOpenOnLockedLayer is ignored because layers here are never locked; AutoCAD
            // refuses write access to an entity on a locked layer unless it is true.
            var obj = id.obj;
            if (obj.IsErased && !openErased) throw new InvalidOperationException("eWasErased");
            if (!opened.Contains(obj)) opened.Add(obj);
            if (mode == OpenMode.ForWrite)
            {
                obj.IsWriteEnabled = true;
                obj.Database?.OnOpenedForModify(obj);
            }
            return obj;
        }
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add && !created.Contains(obj)) created.Add(obj);
            if (!opened.Contains(obj)) opened.Add(obj);
        }
        public DBObjectCollection GetAllObjects()
        {
            var c = new DBObjectCollection();
            foreach (var o in opened) c.Add(o);
            return c;
        }
        public void Commit()
        {
            if (ended) throw new InvalidOperationException("eNoActiveTransactions");
            ended = true;
            manager.End(this);
            foreach (var o in opened.Where(o => o.IsWriteEnabled && !created.Contains(o))) o.Database?.OnModified(o);
            foreach (var o in opened) o.IsWriteEnabled = false;
        }
        /// <summary>Objects created in this transaction leave their owners again.</summary>
        public void Abort()
        {
            if (ended) return;
            ended = true;
            manager.End(this);
            // Only objects created in the transaction are taken out; changes and erasures made to
            // opened objects stay, whereas AutoCAD's abort rolls back every change.
            foreach (var o in created) o.Database?.RemoveObject(o);
        }
        protected override void DeleteUnmanagedObject() => Abort();
    }

    public class OpenCloseTransaction : Transaction
    {
        internal OpenCloseTransaction(TransactionManager manager) : base(manager) { }
    }

    public class TransactionManager
    {
        private readonly Stack<Transaction> stack = new Stack<Transaction>();
        public Transaction StartTransaction()
        {
            var t = new Transaction(this);
            stack.Push(t);
            return t;
        }
        public OpenCloseTransaction StartOpenCloseTransaction() => new OpenCloseTransaction(this);
        public Transaction TopTransaction => stack.Count == 0 ? null : stack.Peek();
        public int NumberOfActiveTransactions => stack.Count;
        internal void End(Transaction t)
        {
            if (stack.Contains(t))
                while (stack.Count > 0 && stack.Pop() != t) { }
        }
    }

    public class Database : DisposableWrapper
    {
        private readonly List<DBObject> objects = new List<DBObject>();
        private long nextHandle = 1;
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            // The default tables, layer 0, the three standard linetypes, the ACAD application and
            // the *Active viewport are built whatever the two flags say; AutoCAD leaves a database
            // made with buildDefaultDrawing false for a DWG to be read into.
            TransactionManager = new TransactionManager();
            BlockTableId = AddObject(new BlockTable(), null);
            LayerTableId = AddObject(new LayerTable(), null);
            LinetypeTableId = AddObject(new LinetypeTable(), null);
            RegAppTableId = AddObject(new RegAppTable(), null);
            ViewportTableId = AddObject(new ViewportTable(), null);
            NamedObjectsDictionaryId = AddObject(new DBDictionary(), null);
            VisualStyleDictionaryId = Table<DBDictionary>(NamedObjectsDictionaryId).SetAt("ACAD_VISUALSTYLE", new DBDictionary());
            var bt = Table<BlockTable>(BlockTableId);
            CurrentSpaceId = bt.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace, IsLayout = true });
            bt.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace, IsLayout = true });
            Table<LayerTable>(LayerTableId).Add(new LayerTableRecord { Name = "0" });
            var lt = Table<LinetypeTable>(LinetypeTableId);
            foreach (var name in new[] { "ByBlock", "ByLayer", "Continuous" }) lt.Add(new LinetypeTableRecord { Name = name });
            Table<RegAppTable>(RegAppTableId).Add(new RegAppTableRecord { Name = "ACAD" });
            Table<ViewportTable>(ViewportTableId).Add(new ViewportTableRecord { Name = "*Active" });
            var vs = Table<DBDictionary>(VisualStyleDictionaryId);
            foreach (var name in new[] { "2dWireframe", "Wireframe", "Hidden", "Realistic", "Conceptual" }) vs.SetAt(name, new DBObject());
        }
        internal T Table<T>(ObjectId id) where T : DBObject => (T)id.obj;
        internal IEnumerable<DBObject> AllObjects => objects;

        public ObjectId BlockTableId { get; }
        public ObjectId LayerTableId { get; }
        public ObjectId LinetypeTableId { get; }
        public ObjectId RegAppTableId { get; }
        public ObjectId ViewportTableId { get; }
        public ObjectId NamedObjectsDictionaryId { get; }
        public ObjectId VisualStyleDictionaryId { get; }
        public ObjectId CurrentSpaceId { get; }
        public TransactionManager TransactionManager { get; }
        public MeasurementValue Measurement { get; set; } = MeasurementValue.Metric;
        public UnitsValue Insunits { get; set; } = UnitsValue.Millimeters;
        public string Filename { get; private set; } = string.Empty;

        public event ObjectErasedEventHandler ObjectErased;
        public event ObjectEventHandler ObjectModified;
        public event ObjectEventHandler ObjectOpenedForModify;

        internal ObjectId AddObject(DBObject obj, IOwner owner)
        {
            if (obj.Database != this)
            {
                obj.Database = this;
                obj.Handle = nextHandle++;
                objects.Add(obj);
            }
            obj.Owner = owner;
            return obj.ObjectId;
        }
        internal void RemoveObject(DBObject obj)
        {
            obj.Owner?.RemoveChild(obj);
            obj.Owner = null;
            objects.Remove(obj);
            obj.Database = null;
        }
        internal void OnErased(DBObject obj, bool erased) => ObjectErased?.Invoke(this, new ObjectErasedEventArgs(obj, erased));
        internal void OnModified(DBObject obj) => ObjectModified?.Invoke(this, new ObjectEventArgs(obj));
        internal void OnOpenedForModify(DBObject obj) => ObjectOpenedForModify?.Invoke(this, new ObjectEventArgs(obj));

        /// <summary>Removes from <paramref name="ids"/> the objects that are still referenced (blocks inserted, layers or linetypes in use).</summary>
        public void Purge(ObjectIdCollection ids)
        {
            foreach (var id in ids.ToList())
            {
                var o = id.obj;
                // ByBlock, ByLayer and Continuous count as unused when no live entity names them,
                // so they can stay in the list, whereas AutoCAD never purges these three.
                bool used = o switch
                {
                    BlockTableRecord btr => btr.IsLayout || objects.OfType<BlockReference>().Any(b => !b.IsErased && b.BlockTableRecord == id),
                    LayerTableRecord l => l.Name == "0" || objects.OfType<Entity>().Any(e => !e.IsErased && e.Layer.Equals(l.Name, StringComparison.OrdinalIgnoreCase)),
                    LinetypeTableRecord t => objects.OfType<Entity>().Any(e => !e.IsErased && e.Linetype.Equals(t.Name, StringComparison.OrdinalIgnoreCase)),
                    _ => false,
                };
                if (used) ids.Remove(id);
            }
        }
        /// <summary>Adds the linetype to the table (the host's linetype files hold every linetype the product names).</summary>
        public void LoadLineTypeFile(string lineTypeName, string fileName)
        {
            var lt = Table<LinetypeTable>(LinetypeTableId);
            if (!lt.Has(lineTypeName)) lt.Add(new LinetypeTableRecord { Name = lineTypeName });
        }
        /// <summary>Writes the drawing's block definitions and model space as a text listing.</summary>
        public void SaveAs(string fileName, DwgVersion version)
        {
            using var w = new StreamWriter(fileName);
            foreach (var btr in Table<BlockTable>(BlockTableId).Records.Cast<BlockTableRecord>())
            {
                w.WriteLine("BLOCK " + btr.Name);
                foreach (var e in btr.Entities)
                    w.WriteLine("  " + e.GetType().Name + " layer=" + e.Layer + (e.Bounds is Extents3d x ? " extents=" + x.MinPoint + "-" + x.MaxPoint : ""));
            }
            Filename = fileName;
        }
    }

    public static class HostApplicationServices
    {
        public static Database WorkingDatabase { get; set; }
    }

    public static class SymbolUtilityServices
    {
        public static ObjectId GetBlockModelSpaceId(Database db) => db.Table<BlockTable>(db.BlockTableId)[BlockTableRecord.ModelSpace];
    }
}
