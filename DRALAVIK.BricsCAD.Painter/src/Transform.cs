using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Bricscad.ApplicationServices;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using TransformationMatrix = System.Windows.Media.Media3D.Matrix3D;
using TeighaMatrixmd = Teigha.Geometry.Matrix3d;

namespace DRALAVIK.BricsCAD.Painter
{
  /// <summary>
  /// Different transformation methods for moving, rotating, scaling and mirroring graphics
  /// </summary>
  /// <remarks>
  /// as always the nightmare of having different point types
  /// - Habitus ISOCS Point3D double precision
  /// - o AVEVA Point4d for transformations
  /// - o Media3D Matrices
  /// - Media3D Point3D
  /// - o Habitus GDC's point3d converter
  /// - Media3D Vector3D
  /// - BCAD Point2d, 3D and Vector -> what a relief
  /// </remarks>
  public static class Transform
  {
    /// <summary>
    /// determines wether a floating point number is *equal* to zero
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    internal static bool IsZero(this double d)
    {
      // Inclusive tolerance of 1e-5, so 0.00001 counts as zero and 0.000011 does not.
      return Math.Abs(d) <= 0.00001d;
    }

    /// <summary>
    /// Every entity is moved in place by the same offset.
    /// </summary>
    internal static void Move(this IEnumerable<Entity> items, double x, double y, double z)
    {
      foreach (Entity entity in items)
      {
        Move(entity, x, y, z);
      }
    }

    internal static void Move(this Entity entity, double x, double y, double z)
    {
      // must be a transformation matrix because TransformBy(Matrix3d) accepts no displacement matrix
      entity.TransformBy(TeighaMatrixmd.Displacement(new Vector3d(x, y, z)));
    }

    internal static void Move(this Entity entity, Vector3d vector)
    {
      // must be a transformation matrix because TransformBy(Matrix3d) accepts no displacement matrix
      entity.TransformBy(TeighaMatrixmd.Displacement(vector));
    }

    internal static void Move(this Entity entity, Point3D pos)
    {
      Move(entity, pos.X, pos.Y, pos.Z);
    }

    internal static void Move(this Entity entity, Vector3D vector)
    {
      Move(entity, vector.X, vector.Y, vector.Z);
    }

    internal static void RotateAboutX(this IEnumerable<Entity> items, double angle)
    {
      foreach (Entity entity in items)
      {
        RotateAboutX(entity, angle);
      }
    }

    internal static void RotateAboutX(this Entity entity, double angle)
    {
      // Rotates about the world X axis through the origin, not about the entity's own position.
      // The angle is in radians.
      entity.TransformBy(TeighaMatrixmd.Rotation(angle, Vector3d.XAxis, Point3d.Origin));
    }

    internal static void RotateObjectsAboutY(this IEnumerable<Entity> items, double angle)
    {
      foreach (Entity entity in items)
      {
        RotateAboutY(entity, angle);
      }
    }

    internal static void RotateAboutY(this Entity entity, double angle)
    {
      // Rotates about the world Y axis through the origin. The angle is in radians.
      entity.TransformBy(TeighaMatrixmd.Rotation(angle, Vector3d.YAxis, Point3d.Origin));
    }

    internal static void RotateObjectsAboutZ(this IEnumerable<Entity> items, double angle)
    {
      foreach (Entity entity in items)
      {
        RotateAboutZ(entity, angle);
      }
    }

    internal static void RotateAboutZ(this Entity entity, double angle)
    {
      // Rotates about the world Z axis through the origin. The angle is in radians.
      entity.TransformBy(TeighaMatrixmd.Rotation(angle, Vector3d.ZAxis, Point3d.Origin));
    }

    internal static void RotateAboutAxis(this Entity entity, Vector3D axis, double angle)
    {
      // The axis passes through the world origin.
      entity.TransformBy(TeighaMatrixmd.Rotation(angle, ToVector3d(axis), Point3d.Origin));
    }

    internal static void TransformBy(this Entity entity, Dravarix.Habitus.Geometry.Orientation orientation)
    {
      entity.TransformBy(ToMatrix3d(orientation));
    }

    // helper functions to convert AVEVA / Media3D transformation matrix to Bricscad transformation matrix

    internal static TeighaMatrixmd ToMatrix3d(this TransformationMatrix m)
    {
      // The sixteen values are copied transposed from the order Media3D lists them, OffsetX to OffsetZ
      // standing in for M41 to M43 and ending up in the translation column.
      double[] coefs = new double[]
      {
        m.M11, m.M21, m.M31, m.OffsetX,
        m.M12, m.M22, m.M32, m.OffsetY,
        m.M13, m.M23, m.M33, m.OffsetZ,
        m.M14, m.M24, m.M34, m.M44
      };
      TeighaMatrixmd tm = new TeighaMatrixmd(coefs);
      return tm;
    }

    internal static TeighaMatrixmd ToMatrix3d(this Dravarix.Habitus.Geometry.Orientation o)
    {
      Vector3D x = o.X;
      Vector3D y = o.Y;
      Vector3D z = o.Z;

      // The orientation axes become the columns of a pure rotation with no translation. Example:
      // o.X = (0,1,0) maps world X onto (0,1,0).
      double[] coefs = new double[]
      {
        x.X, y.X, z.X, 0.0,
        x.Y, y.Y, z.Y, 0.0,
        x.Z, y.Z, z.Z, 0.0,
        0.0, 0.0, 0.0, 1.0
      };
      TeighaMatrixmd tm = new TeighaMatrixmd(coefs);
      return tm;
    }

    // helper functions to convert Media3D Point3D to Bricscad.Geometry Point3d

    internal static Point3d ToPoint3d(this Point3D p)
    {
      return new Point3d(p.X, p.Y, p.Z);
    }

    internal static Vector3d ToVector3d(this Point3D p)
    {
      return new Vector3d(p.X, p.Y, p.Z);
    }

    internal static Vector3d ToVector3d(this Vector3D v)
    {
      return new Vector3d(v.X, v.Y, v.Z);
    }

    internal static Point2d ToPoint2d(this Point3d p)
    {
      // Z is dropped.
      return new Point2d(p.X, p.Y);
    }

    internal static Point3d ToPoint3d(this Dravarix.Habitus.Geometry.Point2D p)
    {
      // The 2D point is placed at Z = 0.
      return new Point3d(p.X, p.Y, 0);
    }

    internal static Point3D ToPoint3D(this Point3d p)
    {
      return new Point3D(p.X, p.Y, p.Z);
    }
  }
}
