/*
 * Converts points, vectors and matrices between the WPF Media3D types, the Habitus geometry types
 * and the Teigha types, and moves and rotates drawing entities. Each Move and Rotate overload
 * builds a Teigha Matrix3d and passes it to Entity.TransformBy. That matrix is either a
 * displacement or a rotation about a world axis through the origin. The collection overloads apply
 * the same transform to each item. The conversions copy X, Y and Z unchanged, except the 2D ones,
 * so any unit scaling is left to the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Dravarix.Habitus.Geometry;
using DRALAVIK.Support.Interface;
using Point2D = Dravarix.Habitus.Geometry.Point2D;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Vector3d = Teigha.Geometry.Vector3d;

namespace DRALAVIK.BricsCAD.Plugin
{
	internal static class Transform
	{
		#region Misc

		/// <summary>
		/// The tolerance is absolute and inclusive: 1e-05 counts as zero but 1.1e-05 does not,
		/// whatever the size of the values around it.
		/// </summary>
		internal static bool IsZero(this double d)
		{
			return Math.Abs(d) <= 1e-05;
		}
		#endregion

		#region Move

		internal static void Move(this IEnumerable<Entity> items, double x, double y, double z)
		{
			foreach (var item in items) Move(item, x, y, z);
		}
		internal static void Move(this Entity entity, double x, double y, double z)
		{
			entity.TransformBy(Matrix3d.Displacement(new Vector3d(x, y, z)));
		}
		internal static void Move(this Entity entity, Vector3d vector)
		{
			entity.TransformBy(Matrix3d.Displacement(vector));
		}
		/// <summary>
		/// The point's coordinates are used as a displacement from the origin. A point (10, 0, 5)
		/// shifts the entity by that amount; it does not place the entity at that point.
		/// </summary>
		internal static void Move(this Entity entity, Point3D pos)
		{
			entity.Move(pos.X, pos.Y, pos.Z);
		}
		internal static void Move(this Entity entity, Vector3D vector)
		{
			entity.Move(vector.X, vector.Y, vector.Z);
		}

		#endregion

		#region Rotate

		#region 3D Vector

		/// <summary>
		/// Angles go straight into Matrix3d.Rotation, which takes radians. The axis always passes
		/// through the world origin, so an entity away from the origin swings around it instead of
		/// turning in place.
		/// </summary>
		internal static void RotateAboutX(this IEnumerable<Entity> items, double angle)
		{
			foreach (var item in items) RotateAboutX(item, angle);
		}
		internal static void RotateAboutX(this Entity entity, double angle)
		{
			entity.TransformBy(Matrix3d.Rotation(angle, Vector3d.XAxis, Point3d.Origin));
		}
		internal static void RotateObjectsAboutY(this IEnumerable<Entity> items, double angle)
		{
			foreach (var item in items) RotateAboutY(item, angle);
		}
		internal static void RotateAboutY(this Entity entity, double angle)
		{
			entity.TransformBy(Matrix3d.Rotation(angle, Vector3d.YAxis, Point3d.Origin));
		}
		internal static void RotateObjectsAboutZ(this IEnumerable<Entity> items, double angle)
		{
			foreach (var item in items) RotateAboutZ(item, angle);
		}
		internal static void RotateAboutZ(this Entity entity, double angle)
		{
			entity.TransformBy(Matrix3d.Rotation(angle, Vector3d.ZAxis, Point3d.Origin));
		}
		/// <summary>
		/// The axis direction comes from the Media3D vector, but the axis still passes through the
		/// origin.
		/// </summary>
		internal static void RotateAboutAxis(this Entity entity, Vector3D axis, double angle)
		{
			entity.TransformBy(Matrix3d.Rotation(angle, axis.ToVector3d(), Point3d.Origin));
		}
		#endregion

		#region Teigha-Vector3dEx, Orientation

		internal static void TransformBy(this Entity entity, Orientation orientation)
		{
			entity.TransformBy(orientation.ToMatrix3d());
		}

		/// <summary>
		/// Only the X and Y axes go through the matrix, and Vector3d.TransformBy drops its
		/// translation, so a pure displacement leaves the orientation as it was. The result is
		/// rebuilt from the two transformed axes by FromXAndAdjustedY, not by transforming Z.
		/// </summary>
		internal static Orientation TransformBy(this Orientation orientation, Matrix3d m)
		{
			var rotated = Orientation.FromXAndAdjustedY(ToVector3D(orientation.X.ToVector3d().TransformBy(m)), ToVector3D(orientation.Y.ToVector3d().TransformBy(m)));
			return rotated;
		}

		#endregion 3D Vector

		#region Matrix

		/// <summary>
		/// The Media3D projection terms M14, M24, M34 and M44 end up in the Teigha bottom row.
		/// Example: OffsetX = 5 with no rotation gives a fourth column of (5, 0, 0, 1), a
		/// displacement of 5 along X.
		/// </summary>
		internal static Matrix3d ToMatrix3d(this Matrix3D m)
		{
			// Media3D keeps the translation in OffsetX/Y/Z in the bottom row, and the array is
			// laid out transposed, so the translation ends up in the last column of the
			// Teigha matrix.
			var items = new[] { m.M11, m.M21, m.M31, m.OffsetX, m.M12, m.M22, m.M32, m.OffsetY, m.M13, m.M23, m.M33, m.OffsetZ, m.M14, m.M24, m.M34, m.M44 };
			var result = new Matrix3d(items);
			return result;
		}

		/// <summary>
		/// The orientation's X, Y and Z vectors become the matrix columns, with no translation.
		/// Example: X = (0,1,0), Y = (-1,0,0) and Z = (0,0,1) map (1,0,0) to (0,1,0), a 90 degree
		/// turn about Z.
		/// </summary>
		internal static Matrix3d ToMatrix3d(this Orientation o)
		{
			var items = new[] { o.X.X, o.Y.X, o.Z.X, 0, o.X.Y, o.Y.Y, o.Z.Y, 0, o.X.Z, o.Y.Z, o.Z.Z, 0, 0, 0, 0, 1.0 };
			var result = new Matrix3d(items);
			return result;
		}

		#endregion
		#endregion

		#region Point2d

		/// <summary>
		/// Z is dropped; the reverse conversion from a Point2D puts the point at Z = 0.
		/// </summary>
		internal static Point2d ToPoint2d(this Point3d p)
		{
			return new Point2d(p.X, p.Y);
		}
		internal static Point3d ToPoint3d(this Point2D p) { return new Point3d(p.X, p.Y, 0.0); }

		#endregion

		#region Point3D

		internal static Point3d ToPoint3d(this Point3D p)
		{
			return new Point3d(p.X, p.Y, p.Z);
		}
		internal static Point3D ToPoint3D(this Point3d p)
		{
			return new Point3D(p.X, p.Y, p.Z);
		}
		internal static Point3d ToPoint3d(this Vector3d v)
		{
			return new Point3d(v.X, v.Y, v.Z);
		}
		internal static Point3D ToPoint3D(this Vector3d v)
		{
			return new Point3D(v.X, v.Y, v.Z);
		}
		#endregion

		#region Vector3d

		internal static Vector3d ToVector3d(this Point3D p)
		{
			return new Vector3d(p.X, p.Y, p.Z);
		}
		internal static Vector3d ToVector3d(this Vector3D v)
		{
			return new Vector3d(v.X, v.Y, v.Z);
		}
		internal static Vector3d ToVector3d(this IVector v)
		{
			return new Vector3d(v.X, v.Y, v.Z);
		}
		#endregion

		#region Vector3D

		internal static Vector3D ToVector3D(this IVector v)
		{
			return new Vector3D(v.X, v.Y, v.Z);
		}
		internal static Vector3D ToVector3D(this Vector3d v)
		{
			return new Vector3D(v.X, v.Y, v.Z);
		}
		#endregion

		#region IPoint

		internal static Vector3d ToVector3d(this IPoint p)
		{
			return new Vector3d(p.X, p.Y, p.Z);;
		}
		internal static Point3d ToPoint3d(this IPoint p)
		{
			return new Point3d(p.X, p.Y, p.Z);
		}
		#endregion

		#region Scale

		/// <summary>
		/// Scaling is about the origin, one coordinate at a time: (1, 2, 3) by 2 gives (2, 4, 6).
		/// The Scale overloads return the same numbers as a Point3D.
		/// </summary>
		internal static Vector3d MultiplyBy(this IPoint p, double scaleFactor)
		{
			return p.ToVector3d().MultiplyBy(scaleFactor);
		}
		internal static Vector3d MultiplyBy(this Point3D p, double scaleFactor)
		{
			return p.ToVector3d().MultiplyBy(scaleFactor);
		}
		internal static Point3D Scale(this Point3D p, double scaleFactor)
		{
			return p.ToVector3d().MultiplyBy(scaleFactor).ToPoint3D();
		}
		internal static Point3D Scale(this IPoint p, double scaleFactor)
		{
			return p.ToVector3d().MultiplyBy(scaleFactor).ToPoint3D();
		}
		#endregion
	}
}
