/*
 * Wrapper around the MicroStation interop Vector3d struct, read-only from outside and convertible
 * to and from that struct and WPF vectors. Scaling and subtraction go through the COM application,
 * so they need a running MicroStation session.
 */
using Bentley.Interop.MicroStationDGN;

namespace DRALAVIK.MicroStation.Painter
{
  public class Vector3d
  {
    internal Bentley.Interop.MicroStationDGN.Vector3d val;

    public static implicit operator Bentley.Interop.MicroStationDGN.Vector3d(Vector3d vector) { return vector.val; }
    public static implicit operator Vector3d(Bentley.Interop.MicroStationDGN.Vector3d v) { return new Vector3d(v.X, v.Y, v.Z); }
    public static implicit operator Vector3d(System.Windows.Media.Media3D.Vector3D v) { return new Vector3d(v.X, v.Y, v.Z); }

    /// <summary>
    /// The wrapper converts implicitly to the interop struct for the call, and the result is
    /// wrapped again.
    /// </summary>
    public static Vector3d operator *(Vector3d vector, double scale)
    { return new Vector3d(BentleyInteropClasses.ComApp.Vector3dScale(vector, scale)); }

    public static Vector3d operator -(Vector3d v1, Vector3d v2)
    { return new Vector3d(BentleyInteropClasses.ComApp.Vector3dSubtract(v1.val, v2.val)); }

    /// <summary>
    /// This and the axis properties build a new instance on each read, so changing one result's
    /// internal val leaves later reads unchanged.
    /// </summary>
    public static Vector3d Null
    { get { return new Vector3d(0, 0, 0); } }

    public static Vector3d XAxis
    { get { return new Vector3d(1, 0, 0); } }

    public static Vector3d YAxis
    { get { return new Vector3d(0, 1, 0); } }

    public static Vector3d ZAxis
    { get { return new Vector3d(0, 0, 1); } }

    public double X { get { return val.X; } }
    public double Y { get { return val.Y; } }
    public double Z { get { return val.Z; } }

    public Bentley.Interop.MicroStationDGN.Vector3d AsVector3d { get { return val; } }

    /// <summary>
    /// A point with the vector's components, made by the COM application.
    /// </summary>
    public Bentley.Interop.MicroStationDGN.Point3d AsPoint3d { get { return BentleyInteropClasses.ComApp.Point3dFromVector3d(val); } }

    public Vector3d()
    { val = Null; }

    public Vector3d(double x, double y, double z)
    {
      val = new Bentley.Interop.MicroStationDGN.Vector3d
      {
        X = x,
        Y = y,
        Z = z
      };
    }

    public Vector3d(Bentley.Interop.MicroStationDGN.Vector3d vector3d)
    { val = vector3d; }
  }
}
