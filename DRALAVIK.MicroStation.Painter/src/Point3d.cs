/*
 * Mutable wrapper around the MicroStation interop Point3d struct, with conversions from WPF points
 * and vectors and from this package's Vector3d. Addition and subtraction go through the COM
 * application, so they need a running MicroStation session. X, Y and Z write straight into the
 * wrapped struct. Converting to the interop type hands out a copy of that struct.
 */
using System.Windows.Media.Media3D;
using Dravarix.Habitus.Geometry;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace DRALAVIK.MicroStation.Painter
{
  public class Point3d
  {
    internal Bentley.Interop.MicroStationDGN.Point3d val;

    public static implicit operator Bentley.Interop.MicroStationDGN.Point3d(Point3d pt) { return pt.val; }
    public static implicit operator Point3d(Point3D pt) { return new Point3d(pt.X, pt.Y, pt.Z); }
    public static implicit operator Point3d(Vector3D v) { return new Point3d(v.X, v.Y, v.Z); }

    public static Point3d operator +(Point3d pt1, Point3d pt2)
    { return new Point3d(BentleyInteropClasses.ComApp.Point3dAdd(pt1.val, pt2.val)); }

    public static Point3d operator -(Point3d pt1, Point3d pt2)
    { return new Point3d(BentleyInteropClasses.ComApp.Point3dSubtract(pt1.val, pt2.val)); }

    public static Point3d operator -(Point3d pt1, Vector3d v)
    { return pt1 - (Point3d)v; }

    public static Point3d operator +(Point3d pt1, Vector3d v)
    { return pt1 + (Point3d)v; }

    public static explicit operator Point3d(Vector3d v)
    { return new Point3d(BentleyInteropClasses.ComApp.Point3dFromVector3d(v.val)); }

    /// <summary>
    /// Returns a new instance on each read, so changing one result cannot affect another caller's
    /// origin.
    /// </summary>
    public static Point3d Origin
    { get { return new Point3d(0, 0, 0); } }

    public double X { get { return val.X; } set { val.X = value; } }
    public double Y { get { return val.Y; } set { val.Y = value; } }
    public double Z { get { return val.Z; } set { val.Z = value; } }

    public Point3d(double x, double y, double z)
    {
      val = new Bentley.Interop.MicroStationDGN.Point3d
      {
        X = x,
        Y = y,
        Z = z
      };
    }

    public Point3d(Bentley.Interop.MicroStationDGN.Point3d point3d) { val = point3d; }

    /// <summary>
    /// Origin converts implicitly to the interop struct, giving (0, 0, 0).
    /// </summary>
    public Point3d() { val = Origin; }

    public Point3d(Point3D p)
      : this(p.X, p.Y, p.Z)
    { }

    public Point3d(Vector3D v)
      : this(v.X, v.Y, v.Z)
    { }

    /// <summary>
    /// A 2D point is placed at Z = 0.
    /// </summary>
    public Point3d(Point2D p)
      : this(p.X, p.Y, 0)
    { }
  }
}
