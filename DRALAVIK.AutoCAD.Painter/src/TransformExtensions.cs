/*
 * Extension methods that move and rotate AutoCAD entities in place, and convert between AutoCAD
 * geometry types and the WPF Media3D and Habitus types. Every transform builds a Matrix3d and
 * applies it with Entity.TransformBy, so the entity itself changes. The collection overloads apply
 * the same transform to each item in turn. Rotations turn about world axes through the origin, not
 * about the entity's own position.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using System.Collections.Generic;
using System.Windows.Media.Media3D;

using I = Dravarix.Habitus;

namespace DRALAVIK.AutoCAD.Painter
{
    public static class Transform
    {
        #region *** extensions ***
        /// <summary>
        /// Tolerance test with a fixed bound of 1e-5: 0.00001 counts as zero, 0.00002 does not.
        /// </summary>
        internal static bool IsZero(this double d)
        {
            const double precision = 1e-5;
            return System.Math.Abs(d) <= precision;
        }
        internal static void Move(this IEnumerable<Entity> items, in double x, in double y, in double z)
        {
            foreach (var item in items)
            {
                item.Move(x, y, z);
            }
        }
        /// <summary>
        /// Displaces by (x, y, z); e.g. Move(1, 0, 0) shifts the entity one unit along world X.
        /// </summary>
        internal static void Move(this Entity entity, in double x, in double y, in double z)
        {
            entity.TransformBy(Matrix3d.Displacement(new Vector3d(x, y, z)));
        }
        internal static void Move(this Entity entity, in Vector3d vector)
        {
            entity.TransformBy(Matrix3d.Displacement(vector));
        }
        /// <summary>
        /// Treats the WPF point as an offset from the origin, not as a destination.
        /// </summary>
        internal static void Move(this Entity entity, in Point3D pos)
        {
            Move(entity, pos.X, pos.Y, pos.Z);
        }
        internal static void Move(this Entity entity, in Vector3D vector)
        {
            Move(entity, vector.X, vector.Y, vector.Z);
        }
        internal static void RotateAboutX(this IEnumerable<Entity> items, in double angle)
        {
            foreach(var item in items)
            {
                item.RotateAboutX(angle);
            }
        }
        /// <summary>
        /// Angle is in radians, as Matrix3d.Rotation expects; a positive angle turns
        /// counterclockwise when looking from +X toward the origin.
        /// </summary>
        internal static void RotateAboutX(this Entity entity, in double angle)
        {
            entity.TransformBy(Matrix3d.Rotation(angle, Vector3d.XAxis, Point3d.Origin));
        }
        internal static void RotateObjectsAboutY(this IEnumerable<Entity> items, in double angle)
        {
            foreach (var item in items)
            {
                item.RotateAboutY(angle);
            }
        }
        internal static void RotateAboutY(this Entity entity, in double angle)
        {
            entity.TransformBy(Matrix3d.Rotation(angle, Vector3d.YAxis, Point3d.Origin));
        }
        internal static void RotateObjectsAboutZ(this IEnumerable<Entity> items, in double angle)
        {
            foreach (var item in items)
            {
                item.RotateAboutZ(angle);
            }
        }
        internal static void RotateAboutZ(this Entity entity, in double angle)
        {
            entity.TransformBy(Matrix3d.Rotation(angle, Vector3d.ZAxis, Point3d.Origin));
        }
        /// <summary>
        /// The axis passes through the world origin.
        /// </summary>
        internal static void RotateAboutAxis(this Entity entity, in Vector3D axis, in double angle)
        {
            entity.TransformBy(Matrix3d.Rotation(angle, axis.ToVector3d(), Point3d.Origin));
        }
        internal static void TransformBy(this Entity entity, in I.Geometry.Orientation orientation)
        {
            entity.TransformBy(orientation.ToMatrix3d());
        }

        // *** convert ***
        internal static Matrix3d ToMatrix3d(in this Matrix3D m)
        {
            // WPF Matrix3D uses row vectors with the translation in OffsetX/Y/Z, while AutoCAD's
            // Matrix3d takes 16 values row by row for column vectors, so the matrix is transposed.
            // A WPF OffsetX of 5 lands in row 0, column 3, the AutoCAD translation slot.
            double[] apMat = new double[]{
                m.M11, m.M21, m.M31, m.OffsetX,
                m.M12, m.M22, m.M32, m.OffsetY,
                m.M13, m.M23, m.M33, m.OffsetZ,
                m.M14, m.M24, m.M34, m.M44
            };
            Matrix3d ac3dMat = new Matrix3d( apMat );
            return ac3dMat;
        }
        internal static Matrix3d ToMatrix3d(in this I.Geometry.Orientation o)
        {
            // Puts the orientation's X, Y and Z vectors into the first three columns with no
            // translation, so the matrix turns the world axes onto them.
            double[] apMat = new double[]{
                o.X.X, o.Y.X, o.Z.X, 0.0,
                o.X.Y, o.Y.Y, o.Z.Y, 0.0,
                o.X.Z, o.Y.Z, o.Z.Z, 0.0,
                0.0,   0.0,   0.0,   1.0
            };
            Matrix3d ac3dMat = new Matrix3d( apMat );
            return ac3dMat;
        }
        internal static Point3d ToPoint3d(in this Point3D p)
        {
            return new Point3d(p.X, p.Y, p.Z);
        }
        internal static Vector3d ToVector3d(in this Point3D p)
        {
            return new Vector3d(p.X, p.Y, p.Z);
        }
        internal static Vector3d ToVector3d(in this Vector3D v)
        {
            return new Vector3d(v.X, v.Y, v.Z);
        }
        /// <summary>
        /// Drops Z.
        /// </summary>
        internal static Point2d ToPoint2d(in this Point3d p)
        {
            return new Point2d(p.X, p.Y);
        }
        /// <summary>
        /// Places the 2D point on the Z = 0 plane.
        /// </summary>
        internal static Point3d ToPoint3d(in this I.Geometry.Point2D p)
        {
            return new Point3d(p.X, p.Y, 0.0);
        }
        internal static Point3D ToPoint3D(in this Point3d p)
        {
            return new Point3D(p.X, p.Y, p.Z);
        }
        #endregion
    }
}
// https://adndevblog.typepad.com/autocad/2013/08/convert-an-autocad-matrix3d-via-in-memory-enumeration.html
