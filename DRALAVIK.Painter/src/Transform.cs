/*
 * Extension helpers for tolerant zero checks, swapping values, and converting interface points and
 * vectors into Media3D types.
 */
using System;
using System.Windows.Media.Media3D;

using Dravarix.Habitus.Geometry;

using DRALAVIK.Support.Interface;

namespace DRALAVIK.Painter
{
  public static class Transform
  {
    internal static bool IsZero(this double d)
    {
      // The tolerance is absolute and inclusive, so 0.00001 and -0.000009 both count as zero.
      return Math.Abs(d) <= 0.00001;
    }

    internal static void Swap<T>(ref T a, ref T b)
    {
      T c = a;
      a = b;
      b = c;
    }

    internal static double ToProfile(this double d)
    {
      // Drops both sign and fraction: -3.7 gives 3.
      return Math.Floor(Math.Abs(d));
    }

    internal static Point2D ToPoint2D(this Point3D p)
    {
      // Z is discarded, projecting onto the XY plane.
      return new Point2D(p.X, p.Y);
    }

    internal static Point3D ToPoint3D(this IPoint p)
    {
      return new Point3D(p.X, p.Y, p.Z);
    }

    internal static Vector3D ToVector3D(this IVector v)
    {
      return new Vector3D(v.X, v.Y, v.Z);
    }
  }
}
