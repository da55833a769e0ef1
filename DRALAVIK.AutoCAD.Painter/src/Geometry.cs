using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Geometry.Curves;
using Dravarix.Habitus.Model.Primitives;
using Matrix3d = Autodesk.AutoCAD.Geometry.Matrix3d;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;
using IGeometry = Dravarix.Habitus.Geometry.IGeometry;
using HabVector = Dravarix.Habitus.Geometry.Vector;

namespace DRALAVIK.AutoCAD.Painter {
  /// <summary>
  /// Represents several classes of geometry
  /// </summary>
  public partial class Geometry : IDisposable {

    /// <summary>
    /// Holds one converted point or vector; GeometryType records which one, and stays null for
    /// other input.
    /// </summary>
    public Geometry(object input) {
      switch (input) {
        case Point2D p:
          this.Point2d = new Point2d(p.X, p.Y);
          this.GeometryType = typeof(Point2D);
          break;

        case Point3D p:
          this.Point3d = new Point3d(p.X, p.Y, p.Z);
          this.GeometryType = typeof(Point3D);
          break;

        case HabVector v2:
          this.Vector3d = new Vector3d(v2.X, v2.Y, v2.Z);
          this.GeometryType = typeof(HabVector);
          break;
      }
    }

    /// <summary>
    /// Gets the <see cref="Point3d" /> class.
    /// </summary>
    public Point3d Point3d { get; } = new Point3d();

    /// <summary>
    /// Gets the <see cref="Point2d" /> class.
    /// </summary>
    public Point2d Point2d { get; } = new Point2d();

    /// <summary>
    /// Gets the <see cref="Vector3d" /> class.
    /// </summary>
    public Vector3d Vector3d { get; } = new Vector3d();

    /// <summary>
    /// Gets the <see cref="Point3dCollection" /> class.
    /// </summary>
    public Point3dCollection Point3dCollection { get; } = new Point3dCollection();

    /// <summary>
    /// Gets the <see cref="Solid3d" /> class.
    /// </summary>
    public Solid3d Solid { get; } = new Solid3d();

    /// <summary>
    /// Gets the type of geometry.
    /// </summary>
    public Type GeometryType { get; }

    #region Points

    /// <summary>
    /// Converts a <see cref="Geometry"/> of type <see cref="Point2D"/> into a <see cref="Point2d"/> class.
    /// </summary>
    /// <returns>A <see cref="Point2d"/> class.</returns>
    public Point2d TranscribePoint2D() {
      if (this.GeometryType == typeof(Point2D)) {
        return this.Point2d;
      } else if (this.GeometryType == typeof(Point3D)) {
        return new Point2d(this.Point3d.X, this.Point3d.Y);
      }

      throw new ArgumentException();
    }

    /// <summary>
    /// Converts a <see cref="Geometry"/> into a <see cref="Point3d"/> class.
    /// </summary>
    /// <returns>A <see cref="Point3d"/> class.</returns>
    public Point3d TranscribePoint3D() {
      if (this.GeometryType == typeof(Point2D)) {
        return new Point3d(this.Point2d.X, this.Point2d.Y, 0);
      } else if (this.GeometryType == typeof(Point3D)) {
        return this.Point3d;
      }

      throw new ArgumentException("Not a valid Type for conversion.");
    }
    #endregion
    #region Vectors
    /// <summary>
    /// Converts a vector from <see cref="Dravarix.Habitus.Geometry"/> into a <see cref="Vector3d"/> from <see cref="Autodesk.AutoCAD.Geometry"/>.
    /// </summary>
    /// <returns>A <see cref="Vector3d"/> class.</returns>
    public Vector3d TranscribeVector() {
      if ((this.GeometryType == typeof(HabVector)) || (this.GeometryType == typeof(Vector))) {
        var vector = new Vector3d(this.Vector3d.X, this.Vector3d.Y, this.Vector3d.Z);

        return vector;
      }

      // Any input that is not a vector falls back to the Z axis.
      return Vector3d.ZAxis;
    }

    #endregion
    #region Normalization

    /// <summary>
    /// Cuts off the excess decimal places from a given <see cref="double"/>.
    /// </summary>
    /// <param name="num">The number to cut the decimal places off.</param>
    /// <param name="decimalPlaces">The amount of decimal places that still should be present after cutting off the others.</param>
    /// <returns>A <see cref="double"/> with a <paramref name="decimalPlaces"/> decimal places.</returns>
    public static double Normalize(double num, int decimalPlaces) {
      // Truncates toward zero rather than rounding, e.g. 1.239 at 2 places gives 1.23 and -1.239
      // gives -1.23.
      double normalization = Math.Pow(10, decimalPlaces);
      double result = Math.Truncate(num * normalization);
      return result / normalization;
    }

    /// <summary>
    /// Cuts off the excess decimal places from the x-, y-, and z-values from a given <see cref="Point3d"/>.
    /// </summary>
    /// <param name="point">The point to cut the decimal places off of.</param>
    /// <param name="decimalPlaces">The amount of decimal places that still should be present after cutting off the others.</param>
    /// <returns></returns>
    public static Point3d Normalize(Point3d point, int decimalPlaces) {
      double normalization = Math.Pow(10, decimalPlaces);
      double x = Math.Truncate(point.X * normalization);
      double y = Math.Truncate(point.Y * normalization);
      double z = Math.Truncate(point.Z * normalization);
      return new Point3d(x / normalization, y / normalization, z / normalization);
    }

    #endregion
    #region Conversions
    /// <summary>
    /// Converts a given <see cref="System.Collections.Generic.IEnumerable{T}"/> into a <see cref="Point3dCollection"/> class.
    /// </summary>
    /// <param name="vertices">The collection of elements to be converted into a <see cref="Point3dCollection"/> class.</param>
    /// <param name="normalization">The decimal places that the points should be limited to.</param>
    /// <returns>A <see cref="Point3dCollection"/> structure.</returns>
    public Point3dCollection From_IEnumerableX<T>(IEnumerable<T> vertices, int normalization) {
      this.Point3dCollection.Clear();

      // The first vertex is appended again so the point list ends where it began.
      if (typeof(T).IsAssignableFrom(typeof(PositionWithFillet))) {
        List<PositionWithFillet> list = ConvertToList<T>(vertices);

        PositionWithFillet firstElement = list.First();
        list.Add(firstElement);

        foreach (var item in list) {
          this.Point3dCollection.Add(Normalize(new Point3d(item.Position.X, item.Position.Y, 0), normalization));
        }
      } else if (typeof(T).IsAssignableFrom(typeof(Point2D))) {
        foreach (T item in vertices) {
          var point = (Point2D) (object) item;
          this.Point3dCollection.Add(Normalize(new Point3d(point.X, point.Y, 0), normalization));
        }
      }

      return this.Point3dCollection;
    }

    /// <summary>
    /// Converts a given <see cref="double"/> into a <see cref="Region"/> class.
    /// </summary>
    /// <param name="length">The length that should be used to create the AutoCAD <see cref="Region"/>.</param>
    /// <param name="normalization">The decimal places that the points should be limited to.</param>
    /// <returns>A <see cref="Region"/> structure.</returns>
    public static Region From_Double(double length, int normalization) {
      using var point3dCollection = new Point3dCollection {
          new Point3d(0, 0, 0),
          new Point3d(length, 0, 0),
          new Point3d(0, length, 0),
      };

      using var p = new MPolygon();
      p.AppendMPolygon(point3dCollection, 0, true);

      Region region = CreateRegionFrom_MPolygon(p, normalization);
      return region;
    }

    /// <summary>
    /// Converts a given <see cref="Point3dCollection"/> class into a <see cref="Region"/> class.
    /// </summary>
    /// <param name="vertices">The collection of points to be converted into a <see cref="Region"/> class.</param>
    /// <param name="normalization">The decimal places that the points should be limited to.</param>
    /// <returns>A <see cref="Region"/> structure.</returns>
    public static Region From_Point3dCollection(Point3dCollection vertices, int normalization) {
      using var point3dCollection = new Point3dCollection();
      foreach (var p in vertices) {
        point3dCollection.Add(Normalize(p, normalization));
      }

      using var p3 = new MPolygon();
      p3.AppendMPolygon(point3dCollection, 0, true);

      // p3 is built but never used; the region is created from the
      // normalised copy.
      Region region = CreateRegionFrom_DBObjectCollection(point3dCollection);
      return region;
    }

    private static List<PositionWithFillet> ConvertToList<T>(IEnumerable<T> vertices) {
      List<PositionWithFillet> positions;
      try {
        // The direct cast is tried first; for other sequences ToList is used, and its result is
        // null when it is not a List of PositionWithFillet.
        positions = new List<PositionWithFillet>((List<PositionWithFillet>) vertices);
      } catch {
        positions = vertices.ToList() as List<PositionWithFillet>;
      }

      return positions;
    }
    #endregion
    #region Special
    /// <summary>
    /// Converts a <see cref="Point3dCollection"/> using the <see cref="GetRegion"/> function.
    /// </summary>
    /// <param name="vertices">The points to be converted into a region structure.</param>
    /// <returns>A <see cref="Region"/> structure creatd from the given arguments.</returns>
    private static Region CreateRegionFrom_DBObjectCollection(Point3dCollection vertices) {
      Region region;
      using var polyline = new Polyline3d(Poly3dType.SimplePoly, vertices, true);
      region = GetRegion(polyline, DBObjectTypes.Region);

      return region;
    }

    /// <summary>
    /// Converts a collection of vertices using the <see cref="GetRegion"/> function.
    /// </summary>
    /// <param name="vertices">The points to be converted into a region structure.</param>
    /// <param name="normalization">The decimal places that the points should be limited to.</param>
    /// <returns>A <see cref="Region"/> structure creatd from the given arguments.</returns>
    public static Region CreateRegionFrom_DBObjectCollectionX<T>(IEnumerable<T> vertices, int normalization) {
      using var geometry = new Geometry(null);
      using var polyline = new Polyline3d(Poly3dType.SimplePoly, geometry.From_IEnumerableX<T>(vertices, normalization), true);

      Region region = GetRegion(polyline, DBObjectTypes.Region);
      return region;
    }
    #endregion
    #region AutoCAD Functions
    /// <summary>
    /// A function that uses <see cref="Region.CreateFromCurves(DBObjectCollection)"/>, but is limited to specific DBObjects.
    /// </summary>
    /// <param name="polyline">The <see cref="Polyline3d"/> to be transformed into a given <see cref="Region"/>.</param>
    /// <param name="type">A specific <see cref="DBObjectType"/> to limit the <see cref="Region"/> to.</param>
    /// <returns>A <see cref="Region"/> extruded from the given <see cref="Polyline3d"/>.</returns>
    /// <exception cref="ArgumentException">This Exception will be thrown, if the <see cref="Polyline3d"/> cannot be converted into a <see cref="Region"/>.</exception>
    private static Region GetRegion(Polyline3d polyline, DBObjectType type) {
      using var collection = new DBObjectCollection {
          polyline
        };

      using DBObjectCollection region = Region.CreateFromCurves(collection);
      // Keeps only results whose exact type is the requested one; if none remain an
      // ArgumentException is thrown.
      var plane = region.OfType<Region>().Where(x => x.GetType() == type)
          .FirstOrDefault();

      if (plane == null)
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Cannot convert to {0}", type.ToString()), nameof(type));

      return plane;
    }

    /// <summary>
    /// A function that uses <see cref="Region.CreateFromCurves(DBObjectCollection)"/>, but is limited to specific DBObjects.
    /// </summary>
    /// <param name="dBObject">The <see cref="DBObject"/> that will be checked.</param>
    /// <param name="type">A specific <see cref="DBObjectType"/> to limit the <see cref="Region"/> to.</param>
    /// <returns>A <see cref="Region"/> extruded from the given <see cref="DBObject"/>.</returns>
    /// <exception cref="ArgumentException">This Exception will be thrown, if the <see cref="DBObject"/> cannot be converted into a <see cref="Region"/>.</exception>
    private static Region GetRegion(DBObjectCollection dBObject, DBObjectType type) {
      using DBObjectCollection region = Region.CreateFromCurves(dBObject);
      var plane = region.OfType<Region>().Where(x => x.GetType() == type)
          .FirstOrDefault();

      if (plane == null)
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Cannot convert to {0}", type.ToString()), nameof(type));

      return plane;
    }

    /// <summary>
    /// A function that uses <see cref="Region.CreateFromCurves(DBObjectCollection)"/>, but is limited to specific DBObjects.
    /// </summary>
    /// <param name="dBObject">The <see cref="DBObject"/> that will be checked.</param>
    /// <param name="type">A specific <see cref="DBObjectType"/> to limit the <see cref="Region"/> to.</param>
    /// <returns>A <see cref="Region"/> extruded from the given <see cref="DBObject"/>.</returns>
    /// <exception cref="ArgumentException">This Exception will be thrown, if the <see cref="DBObject"/> cannot be converted into a <see cref="Region"/>.</exception>
    private static Region GetRegion(DBObject dBObject, DBObjectType type) {
      using var collection = new DBObjectCollection {
          dBObject
        };

      using DBObjectCollection region = Region.CreateFromCurves(collection);
      var plane = region.OfType<Region>().Where(x => x.GetType() == type)
          .FirstOrDefault();

      if (plane == null)
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Cannot convert to {0}", type.ToString()), nameof(type));

      return plane;
    }

    /// <summary>
    /// Creates a <see cref="Region"/> from a given <see cref="MPolygon"/> class.
    /// </summary>
    /// <param name="mPolygon">The input geometry that the new <see cref="Region"/> class will be extruded from.</param>
    /// <param name="normalization">The decimal places that the points should be limited to.</param>
    /// <returns>A <see cref="Region"/>.</returns>
    public static Region CreateRegionFrom_MPolygon(MPolygon mPolygon, int normalization) {
      var myBoundaryPaths = mPolygon.GetLoops().ToArray();
      CovertToData(ref myBoundaryPaths, normalization);

      Region region = CreateRegionFrom_CHDATA(myBoundaryPaths, normalization);
      return region;
    }

    /// <summary>
    /// Converts the data of <see cref="MPolygon"/> into a collection of <see cref="Region"/>.
    /// </summary>
    /// <param name="boundaryPaths">The input geometry that the new <see cref="Region"/> structures will be extruded from.</param>
    /// <param name="normalization">The decimal places that the points should be limited to.</param>
    /// <returns>A <see cref="Region"/>. If <see cref="MPolygon"/> has multiple parts, only the largest <see cref="Region"/> will be returned.</returns>
    public static Region CreateRegionFrom_CHDATA(MPolygonLoop[] boundaryPaths, int normalization) {

      using var collection = new DBObjectCollection();

      for (int t = 0; t < boundaryPaths.Length; ++t) {
        var bP = boundaryPaths[t];

        var point3DCollection = new Point3dCollection();

        if (bP.IsClosed) {
          for (int u = 0; u < bP.Verteces.Count; ++u) {
            // Closed loops are normalised to 5 places, and the first vertex is then appended with
            // the caller's precision to close the loop.
            point3DCollection.Add(Normalize(bP.Verteces[u].Position.TranscribePoint3D(), 5));
          }
        }

        point3DCollection.Add(Normalize(bP.Verteces[0].Position.TranscribePoint3D(), normalization));


        // A two-vertex loop with a bulge is built as a circle using the loop's starting width as
        // its radius.
        if ((bP.Verteces.Count == 2) && (bP.Verteces[0].Bulge != 0)) {
          var radius = bP.Width.StartingWidth;
          var circle = new Autodesk.AutoCAD.DatabaseServices.Circle(point3DCollection[0], Vector3d.ZAxis, radius);

          collection.Add(circle);
        } else {
          var polyline3d = new Polyline3d(Poly3dType.SimplePoly, point3DCollection, true);
          collection.Add(polyline3d);
        }
      } // Loops in MPolygon

      using DBObjectCollection region = Region.CreateFromCurves(collection);

      // Only the largest region by area is returned; the other regions are left undisposed.
      Region areaRegion = region.OfType<Region>().Where(x => x.GetType() == DBObjectTypes.Region).OrderByDescending(x => x.Area)
          .FirstOrDefault();
      return areaRegion;
    }

    public static void CovertToData(ref MPolygonLoop[] loops, int normalization) {

      var outZero = new List<MPolygonLoop>();

      for (int t = 0; t < loops.Length; ++t) {
        var p = loops[t];

        p.Verteces.ForEach(x => 
          x.Position = From_Point3d(Normalize(x.Position.TranscribePoint3D(), normalization))
        );

        // Keeps loops with three or more vertices, or two vertices without a bulge; all other
        // loops are dropped.
        if (((p.Verteces.Count == 2) && (p.Verteces[0].Bulge == 0)) || (p.Verteces.Count >= 3)) {
          outZero.Add(p);
        }
      }

      loops = outZero.ToArray();
    }
    #endregion

    #region IDisposable Implementation
    private bool disposed;

    /// <summary>
    /// Disposes all variables within this class.
    /// </summary>
    /// <param name="disposing">The status of the variable implementation. True, if it is being used. False, when not.</param>
    protected virtual void Dispose(bool disposing) {
      if (this.disposed)
        return;

      if (disposing) {
        this.Solid.Dispose();
        this.Point3dCollection.Dispose();
      }

      this.disposed = true;
    }

    /// <summary>
    /// Disposes all used items.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion
  }
}
