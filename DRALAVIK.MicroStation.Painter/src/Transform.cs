/*
 * Extension methods that convert points and vectors between the WPF Media3D types, the support
 * interface types and MicroStation interop structs, and that turn an Orientation into an interop
 * matrix or transform. ToTransform3d and TransformBy both build on ToMatrix3d, which reads
 * BentleyInteropClasses.ComApp, so the MicroStation interop application must be available before
 * any orientation is converted. The two Move overloads chain, the Point3D one handing its
 * coordinates to the numeric one. Small numeric helpers for the tolerance test, swapping and
 * profile rounding sit alongside.
 */
using System;
using System.Windows.Media.Media3D;
using DRALAVIK.Support.Interface;
using Dravarix.Habitus.Geometry;

namespace DRALAVIK.MicroStation.Painter {
    public static class Transform {

        /// <summary>
        /// An absolute tolerance: 0.000004 counts as zero, 0.00002 doesn't.
        /// </summary>
        internal static bool IsZero(this double d) {
            return Math.Abs(d) <= 0.00001;
        }

        /// <summary>
        /// Both arguments are passed by ref, so they must be assignable variables of the same type.
        /// </summary>
        internal static void Swap<T>(ref T a, ref T b) {
            T tmp = a;
            a = b;
            b = tmp;
        }

        /// <summary>
        /// Drops the sign and the fraction: -12.7 gives 12.
        /// </summary>
        internal static double ToProfile(this double d) {
            return Math.Floor(Math.Abs(d));
        }

        /// <summary>
        /// Drops Z: (1,2,3) gives (1,2).
        /// </summary>
        internal static Point2D ToPoint2D(this Point3D p) {
            return new Point2D(p.X, p.Y);
        }

        internal static Point3D ToPoint3D(this IPoint p) {
            return new Point3D(p.X, p.Y, p.Z);
        }

        internal static Vector3D ToVector3D(this IVector v) {
            return new Vector3D(v.X, v.Y, v.Z);
        }

        public static Bentley.Interop.MicroStationDGN.Point3d ToPoint3d(this Point3D point3D) {
            // The interop struct is declared without an initialiser; all three fields are assigned
            // before it is returned, which satisfies definite assignment.
            Bentley.Interop.MicroStationDGN.Point3d result;
            result.X = point3D.X;
            result.Y = point3D.Y;
            result.Z = point3D.Z;
            return result;
        }

        public static Bentley.Interop.MicroStationDGN.Point3d ToPoint3d(this Vector3D v) {
            Bentley.Interop.MicroStationDGN.Point3d result;
            result.X = v.X;
            result.Y = v.Y;
            result.Z = v.Z;
            return result;
        }

        public static Bentley.Interop.MicroStationDGN.Vector3d ToVector3d(this Vector3D v3D) {
            Bentley.Interop.MicroStationDGN.Vector3d result;
            result.X = v3D.X;
            result.Y = v3D.Y;
            result.Z = v3D.Z;
            return result;
        }

        /// <summary>
        /// The orientation axes X, Y and Z become the matrix columns.
        /// </summary>
        internal static Bentley.Interop.MicroStationDGN.Matrix3d ToMatrix3d(this Orientation orientation) {
            Bentley.Interop.MicroStationDGN.Matrix3d result = BentleyInteropClasses.ComApp.Matrix3dFromPoint3dColumns(orientation.X.ToPoint3d(), orientation.Y.ToPoint3d(), orientation.Z.ToPoint3d());
            return result;
        }

        internal static Bentley.Interop.MicroStationDGN.Transform3d ToTransform3d(this Orientation orientation) {
            // The transform has no translation part, so callers rotate about the origin and then
            // move the element separately.
            Bentley.Interop.MicroStationDGN.Transform3d result = BentleyInteropClasses.ComApp.Transform3dFromMatrix3d(orientation.ToMatrix3d());
            return result;
        }

        /// <summary>
        /// Applies the rotation and the translation by the offset in one transform.
        /// </summary>
        internal static void TransformBy(this Bentley.Interop.MicroStationDGN.Element element, Orientation orientation, Point3D Offest) {
            // The matrix rotates the element and the offset is then added as the translation, so
            // the offset itself is not rotated.
            Bentley.Interop.MicroStationDGN.Transform3d transform = BentleyInteropClasses.ComApp.Transform3dFromMatrix3dPoint3d(orientation.ToMatrix3d(), Offest.ToPoint3d());
            element.Transform(ref transform);
        }

        /// <summary>
        /// Translates by pt taken as an offset vector; it does not move the element to that point.
        /// </summary>
        internal static void Move(this Bentley.Interop.MicroStationDGN.Element element, Point3D pt) {
            element.Move(pt.X, pt.Y, pt.Z);
        }

        /// <summary>
        /// Shifts the element by (x, y, z) relative to where it is now.
        /// </summary>
        internal static void Move(this Bentley.Interop.MicroStationDGN.Element entity, double x, double y, double z) {
            Bentley.Interop.MicroStationDGN.Point3d pos;
            pos.X = x;
            pos.Y = y;
            pos.Z = z;
            entity.Move(pos);
        }
    }
}
