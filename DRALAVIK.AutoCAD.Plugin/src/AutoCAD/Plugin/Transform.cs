/*
 * Extension methods that convert between WPF Media3D types, the project's point, vector and
 * orientation interfaces, and AutoCAD geometry types, and that move or rotate AutoCAD entities in
 * place. Each move and rotate overload builds an AutoCAD Matrix3d, either a displacement or a
 * rotation about the world origin, and hands it to Entity.TransformBy. The collection overloads
 * apply that to one entity at a time. The converters copy coordinates component by component so
 * WPF or interface values can feed those matrices. An Orientation becomes a rotation-only matrix
 * whose columns are its axes, and a matrix can be applied back to an Orientation through its X and
 * Y axes.
 */
using System.Windows.Media.Media3D;

using Autodesk.AutoCAD.Geometry;

using Dravarix.Habitus.Geometry;

namespace DRALAVIK.AutoCAD.Plugin;

internal static class Transform
{
    /// <summary>
    /// The tolerance is absolute and inclusive, not scaled to the value's size: 0.00001 counts as
    /// zero, 0.000011 does not.
    /// </summary>
    internal static bool IsZero(this double d)
    {
        const double ZeroTolerance = 1E-5;
        return Math.Abs(d) <= ZeroTolerance;
    }

    #region Move

    /// <summary>
    /// Entities are transformed one after another, so if a later TransformBy throws, the earlier
    /// entities stay moved.
    /// </summary>
    internal static void Move(this IEnumerable<Autodesk.AutoCAD.DatabaseServices.Entity> items, double x, double y, double z)
    {
        foreach (Autodesk.AutoCAD.DatabaseServices.Entity entity in items) Move(entity, x, y, z);
    }

    internal static void Move(this Autodesk.AutoCAD.DatabaseServices.Entity entity, double x, double y, double z)
    {
        entity.TransformBy(Matrix3d.Displacement(new(x, y, z)));
    }

    internal static void Move(this Autodesk.AutoCAD.DatabaseServices.Entity entity, Vector3d vector)
    {
        entity.TransformBy(Matrix3d.Displacement(vector));
    }

    /// <summary>
    /// The point is used as a displacement from the origin, not a target position: passing (2, 3,
    /// 0) shifts the entity 2 along X and 3 along Y wherever it currently sits.
    /// </summary>
    internal static void Move(this Autodesk.AutoCAD.DatabaseServices.Entity entity, Point3D pos)
    {
        Move(entity, pos.X, pos.Y, pos.Z);
    }

    internal static void Move(this Autodesk.AutoCAD.DatabaseServices.Entity entity, Vector3D vector)
    {
        Move(entity, vector.X, vector.Y, vector.Z);
    }

    #endregion

    #region RotateObjects

    internal static void RotateAboutX(this IEnumerable<Autodesk.AutoCAD.DatabaseServices.Entity> items, double angle)
    {
        foreach (Autodesk.AutoCAD.DatabaseServices.Entity entity in items) RotateAboutX(entity, angle);
    }

    /// <summary>
    /// The angle is in radians, as Matrix3d.Rotation expects. The axis passes through the world
    /// origin, not the entity's own centre, so an entity away from the origin also travels around
    /// it.
    /// </summary>
    internal static void RotateAboutX(this Autodesk.AutoCAD.DatabaseServices.Entity entity, double angle)
    {
        entity.TransformBy(Matrix3d.Rotation(angle, new(1, 0, 0), Point3d.Origin));
    }

    internal static void RotateObjectsAboutY(this IEnumerable<Autodesk.AutoCAD.DatabaseServices.Entity> items, double angle)
    {
        foreach (Autodesk.AutoCAD.DatabaseServices.Entity entity in items) RotateAboutY(entity, angle);
    }

    internal static void RotateAboutY(this Autodesk.AutoCAD.DatabaseServices.Entity entity, double angle)
    {
        entity.TransformBy(Matrix3d.Rotation(angle, new(0, 1, 0), Point3d.Origin));
    }

    internal static void RotateObjectsAboutZ(this IEnumerable<Autodesk.AutoCAD.DatabaseServices.Entity> items, double angle)
    {
        foreach (Autodesk.AutoCAD.DatabaseServices.Entity entity in items) RotateAboutZ(entity, angle);
    }

    internal static void RotateAboutZ(this Autodesk.AutoCAD.DatabaseServices.Entity entity, double angle)
    {
        entity.TransformBy(Matrix3d.Rotation(angle, new(0, 0, 1), Point3d.Origin));
    }

    /// <summary>
    /// The axis runs through the world origin, like the fixed-axis rotations above.
    /// </summary>
    internal static void RotateAboutAxis(this Autodesk.AutoCAD.DatabaseServices.Entity entity, Vector3D axis, double angle)
    {
        entity.TransformBy(Matrix3d.Rotation(angle, ToVector3d(axis), Point3d.Origin));
    }

    #endregion

    /// <summary>
    /// Applies the orientation as a pure rotation about the origin; the matrix from ToMatrix3d has
    /// no translation.
    /// </summary>
    internal static void TransformBy(this Autodesk.AutoCAD.DatabaseServices.Entity entity, Orientation orientation)
    {
        entity.TransformBy(ToMatrix3d(orientation));
    }

    internal static Orientation TransformBy(this Orientation orientation, Matrix3d m)
    {
        // Only X and Y are transformed, as direction vectors, so any displacement in m has no
        // effect. The Z axis is not transformed; the result is rebuilt from the new X and Y by
        // FromXAndAdjustedY.
        Orientation  o = Orientation.FromXAndAdjustedY(ToVector3d(orientation.X).TransformBy(m).ToVector3D(), ToVector3d(orientation.Y).TransformBy(m).ToVector3D());

        return o;
    }

    internal static Matrix3d ToMatrix3d(this Matrix3D m)
    {
        // WPF keeps translation in the bottom row (OffsetX, OffsetY, OffsetZ) because it
        // multiplies row vectors. The array is copied transposed, so the translation lands
        // in the last column, not the last row.
        double[] md = new double[]
        {
            m.M11, m.M21, m.M31, m.OffsetX,
            m.M12, m.M22, m.M32, m.OffsetY,
            m.M13, m.M23, m.M33, m.OffsetZ,
            m.M14, m.M24, m.M34, m.M44
        };
        // Matrix3d reads the 16 values row by row. A WPF OffsetX of 5 sits at index 3, which is
        // row 0, column 3, so the origin maps to x = 5.
        Matrix3d result = new(md);
        return result;
    }

    internal static Matrix3d ToMatrix3d(this Orientation o)
    {
        // The orientation's axes become the matrix columns, so world X (1,0,0) maps to o.X. For
        // example, o.X = (0,1,0), o.Y = (-1,0,0) and o.Z = (0,0,1) give a 90° turn about Z.
        double[] d = new double[]
        {
            o.X.X, o.Y.X, o.Z.X, 0,
            o.X.Y, o.Y.Y, o.Z.Y, 0,
            o.X.Z, o.Y.Z, o.Z.Z, 0,
            0, 0, 0, 1
        };
        Matrix3d result = new(d);
        return result;
    }

    internal static Point3d ToPoint3d(this Point3D p)
    {
        return new(p.X, p.Y, p.Z);
    }

    internal static Vector3d ToVector3d(this Point3D p)
    {
        return new(p.X, p.Y, p.Z);
    }

    internal static Vector3d ToVector3d(this Vector3D v)
    {
        return new(v.X, v.Y, v.Z);
    }

    internal static Vector3d ToVector3d(this DRALAVIK.Support.Interface.IVector v)
    {
        return new(v.X, v.Y, v.Z);
    }

    internal static Vector3D ToVector3D(this DRALAVIK.Support.Interface.IVector v)
    {
        return new(v.X, v.Y, v.Z);
    }

    internal static Vector3D ToVector3D(this Vector3d v)
    {
        return new(v.X, v.Y, v.Z);
    }

    /// <summary>
    /// Z is dropped, not projected along any direction.
    /// </summary>
    internal static Point2d ToPoint2d(this Point3d p)
    {
        return new(p.X, p.Y);
    }

    /// <summary>
    /// The new point lies in the z = 0 plane.
    /// </summary>
    internal static Point3d ToPoint3d(this Point2D p)
    {
        return new(p.X, p.Y, 0);
    }

    internal static Point3D ToPoint3D(this Point3d p)
    {
        return new(p.X, p.Y, p.Z);
    }

    internal static Point3d ToPoint3d(this Vector3d v)
    {
        return new(v.X, v.Y, v.Z);
    }

    internal static Point3D ToPoint3D(this Vector3d v)
    {
        return new(v.X, v.Y, v.Z);
    }

    internal static Vector3d ToVector3d(this DRALAVIK.Support.Interface.IPoint p)
    {
        return new(p.X, p.Y, p.Z);
    }

    internal static Point3d ToPoint3d(this DRALAVIK.Support.Interface.IPoint p)
    {
        return new(p.X, p.Y, p.Z);
    }

    /// <summary>
    /// The point is treated as a vector from the origin, so scaling (2, 4, 6) by 0.5 gives (1, 2,
    /// 3).
    /// </summary>
    internal static Vector3d MultiplyBy(this DRALAVIK.Support.Interface.IPoint p, double scaleFactor)
    {
        return p.ToVector3d().MultiplyBy(scaleFactor);
    }

    internal static Vector3d MultiplyBy(this Point3D p, double scaleFactor)
    {
        return p.ToVector3d().MultiplyBy(scaleFactor);
    }

    /// <summary>
    /// Scales about the world origin, so every coordinate is multiplied by the factor.
    /// </summary>
    internal static Point3D Scale(this Point3D p, double scaleFactor)
    {
        return p.ToVector3d().MultiplyBy(scaleFactor).ToPoint3D();
    }

    internal static Point3D Scale(this DRALAVIK.Support.Interface.IPoint p, double scaleFactor)
    {
        return p.ToVector3d().MultiplyBy(scaleFactor).ToPoint3D();
    }
}
