/*
 * Extension methods that convert WPF Media3D points, vectors and matrices and the Orientation type
 * into AutoCAD geometry types, and that move or rotate AutoCAD entities in place. Each move or
 * rotation builds an AutoCAD transformation matrix and applies it with TransformBy, changing the
 * entity itself, so the entity must be open for write. Rotations turn about a world axis through
 * the origin, with angles in radians.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using Dravarix.Habitus.Geometry;
using AutoCad = Autodesk.AutoCAD.Geometry;
using AutoCad2 = Autodesk.AutoCAD.DatabaseServices;



namespace DRALAVIK.AutoCAD3D.Plugin
{
    public static class Transform
    {
        /// <summary>
        /// Tolerance test for near-zero values: 0.000005 counts as zero, while 0.00002 does not.
        /// </summary>
        static internal bool IsZero(this double d)
        {
            return Math.Abs(d) <= 0.00001;
        }

        /// <summary>
        /// Displaces every entity in the sequence by the same vector, one entity after another.
        /// </summary>
        static internal void Move(this System.Collections.Generic.IEnumerable<AutoCad2.Entity> items,
                          double x, double y, double z)
        {
            foreach (var entity in items) { entity.Move(x, y, z); }
        }

        static internal void Move(this AutoCad2.Entity entity, double x, double y, double z)
        {
            entity.TransformBy(AutoCad.Matrix3d.Displacement(new AutoCad.Vector3d(x, y, z)));
        }

        static internal void Move(this AutoCad2.Entity entity, AutoCad.Vector3d vector)
        {
            entity.TransformBy(AutoCad.Matrix3d.Displacement(vector));
        }

        /// <summary>
        /// The point's coordinates are used as a displacement, so an entity at (1,0,0) moved by
        /// (2,3,0) ends up at (3,3,0).
        /// </summary>
        static internal void Move(this AutoCad2.Entity entity, Point3D pos)
        {
            entity.Move(pos.X, pos.Y, pos.Z);
        }

        static internal void Move(this AutoCad2.Entity entity, Vector3D vector)
        {
            entity.Move(vector.X, vector.Y, vector.Z);
        }

        static internal void RotateAboutX(this System.Collections.Generic.IEnumerable<AutoCad2.Entity> items, double angle)
        {
            foreach (var entity in items) { entity.RotateAboutX(angle); }
        }

        static internal void RotateAboutX(this AutoCad2.Entity entity, double angle)
        {
            // Always turns about the world X axis through the origin; to turn an entity about its
            // own centre it must first be moved to the origin and moved back afterwards.
            entity.TransformBy(AutoCad.Matrix3d.Rotation(angle, AutoCad.Vector3d.XAxis, AutoCad.Point3d.Origin));
        }

        static internal void RotateObjectsAboutY(this System.Collections.Generic.IEnumerable<AutoCad2.Entity> items, double angle)
        {
            foreach (var entity in items) { entity.RotateAboutY(angle); }
        }

        static internal void RotateAboutY(this AutoCad2.Entity entity, double angle)
        {
            entity.TransformBy(AutoCad.Matrix3d.Rotation(angle, AutoCad.Vector3d.YAxis, AutoCad.Point3d.Origin));
        }

        static internal void RotateObjectsAboutZ(this System.Collections.Generic.IEnumerable<AutoCad2.Entity> items, double angle)
        {
            foreach (var entity in items) { entity.RotateAboutZ(angle); }
        }

        static internal void RotateAboutZ(this AutoCad2.Entity entity, double angle)
        {
            entity.TransformBy(AutoCad.Matrix3d.Rotation(angle, AutoCad.Vector3d.ZAxis, AutoCad.Point3d.Origin));
        }

        static internal void RotateAboutAxis(this AutoCad2.Entity entity, Vector3D axis, double angle)
        {
            // The axis is taken as passing through the world origin, in the same way as the
            // fixed-axis rotations above.
            entity.TransformBy(AutoCad.Matrix3d.Rotation(angle, axis.ToVector3d(), AutoCad.Point3d.Origin));
        }

        static internal void TransformBy(this AutoCad2.Entity entity, Orientation orientation)
        {
           entity.TransformBy(orientation.ToMatrix3d());
        }

        #region Convert to AutoCad point or vector
        /// <summary>
        /// WPF matrices act on row vectors and keep the translation in the bottom row, while
        /// AutoCAD matrices act on column vectors with the translation in the fourth column, so the
        /// elements have to be transposed or the translation would be lost.
        /// </summary>
        static internal AutoCad.Matrix3d ToMatrix3d(this Matrix3D m)
        {
            // Copies the 16 elements transposed from WPF storage order, with OffsetX, OffsetY and
            // OffsetZ as the last values of the first three rows.
            double[] d = { m.M11, m.M21, m.M31, m.OffsetX,
                         m.M12, m.M22, m.M32, m.OffsetY,
                         m.M13, m.M23, m.M33, m.OffsetZ,
                         m.M14, m.M24, m.M34, m.M44 };
            return new AutoCad.Matrix3d(d);
        }

        static internal AutoCad.Matrix3d ToMatrix3d(this Orientation o)
        {
            // The X, Y and Z axes of the orientation become the first three columns, so the matrix
            // maps the world X axis onto o.X, and so on, with no translation.
            double[] d = { o.X.X, o.Y.X, o.Z.X, 0,
                         o.X.Y, o.Y.Y, o.Z.Y, 0,
                         o.X.Z, o.Y.Z, o.Z.Z, 0,
                         0,     0,     0,     1 };
            return new AutoCad.Matrix3d(d);
        }

        static internal AutoCad.Point3d ToPoint3d(this Point3D p)
        {
            return new AutoCad.Point3d(p.X, p.Y, p.Z);
        }

        /// <summary>
        /// Reads a point as a vector from the origin to that point.
        /// </summary>
        static internal AutoCad.Vector3d ToVector3d(this Point3D p)
        {
            return new AutoCad.Vector3d(p.X, p.Y, p.Z);
        }
        static internal AutoCad.Vector3d ToVector3d(this Vector3D v)
        {
            return new AutoCad.Vector3d(v.X, v.Y, v.Z);
        }
        /// <summary>
        /// Drops Z, so any height of the point is lost.
        /// </summary>
        static internal AutoCad.Point2d ToPoint2d(this AutoCad.Point3d p)
        {
            return new AutoCad.Point2d(p.X, p.Y);
        }
        /// <summary>
        /// A 2D point is placed on the Z = 0 plane.
        /// </summary>
        static internal AutoCad.Point3d ToPoint3d(this Point2D p)
        {
            return new AutoCad.Point3d(p.X, p.Y, 0);
        }
        static internal Point3D ToPoint3D(this AutoCad.Point3d p)
        {
            return new Point3D(p.X, p.Y, p.Z);
        }
        #endregion
    }
}
