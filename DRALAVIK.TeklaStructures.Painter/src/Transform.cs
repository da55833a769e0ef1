/*
 * Extension helpers that convert points and vectors between the WPF Media3D, Dravarix geometry and
 * Tekla geometry types. They also move or copy Tekla model objects from the global coordinate
 * system to an anchor's position and orientation, and Move handles a BooleanPart through its
 * father part.
 */
using Dravarix.Habitus.Geometry;
using DRALAVIK.Support.Interface;
using DRALAVIK.TeklaStructures.Utilities;
using System;
using System.Windows.Media.Media3D;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.Operations;
using GeometryObject = Tekla.Structures.Geometry3d.Object;

namespace DRALAVIK.TeklaStructures.Painter
{
    public static class Transform
    {
        /// <summary>
        /// Absolute tolerance: 0.00001 counts as zero, 0.00002 does not.
        /// </summary>
        internal static bool IsZero(this double d) => Math.Abs(d) <= 1e-05;

        internal static void Swap<T>(ref T a, ref T b) => (a, b) = (b, a);

        /// <summary>
        /// Drops the sign and the fraction, e.g. -12.7 becomes 12.
        /// </summary>
        internal static double ToProfile(this double d) => Math.Floor(Math.Abs(d));

        internal static Point2D ToPoint2D(this Point3D p) => new Point2D(p.X, p.Y);

        internal static Point ToTekla(this Point3D p) => new Point(p.X, p.Y, p.Z);

        /// <summary>
        /// A 2D point lands on Z = 0, just as ToPoint2D above drops Z.
        /// </summary>
        internal static Point ToTekla(this Point2D p) => new Point(p.X, p.Y, 0);

        internal static Vector ToTekla(this Vector3D v) => new Vector(v.X, v.Y, v.Z);

        internal static Point3D ToPoint3D(this IPoint p) => new Point3D(p.X, p.Y, p.Z);

        internal static Vector3D ToVector3D(this IVector v) => new Vector3D(v.X, v.Y, v.Z);

        /// <summary>
        /// A BooleanPart is moved by moving its father instead of itself.
        /// </summary>
        public static bool Move(this ModelObject mo, Vector v)
        {
            if (mo is BooleanPart boolean)
            {
                return Operation.MoveObject(boolean.Father, v);
            }

            return Operation.MoveObject(mo, v);
        }

        /// <summary>
        /// The default CoordinateSystem is the global frame, so the object is mapped from the
        /// global axes onto the anchor's position and its X and Y axes. For a BooleanPart the
        /// father moves first, and the boolean itself moves only if that succeeded.
        /// </summary>
        public static bool Move(this ModelObject mo, Anchor anchor)
        {
            var refCoords = new CoordinateSystem();
            var coords = new CoordinateSystem(
                anchor.Position.ToTekla(),
                anchor.Orientation.X.ToTekla(),
                anchor.Orientation.Y.ToTekla());

            if (mo is BooleanPart boolean)
            {
                return Operation.MoveObject(boolean.Father, refCoords, coords) &&
                       Operation.MoveObject(mo, refCoords, coords);
            }

            return Operation.MoveObject(mo, refCoords, coords);
        }

        public static Part Copy(this Part part, Anchor anchor)
        {
            var refCoords = new CoordinateSystem();
            var coords = new CoordinateSystem(
                anchor.Position.ToTekla(),
                anchor.Orientation.X.ToTekla(),
                anchor.Orientation.Y.ToTekla());

            // The source part's Position settings are assigned to the copy after copying.
            if (Operation.CopyObject(part, refCoords, coords) is Part p)
            {
                p.Position = part.Position;
                return p;
            }

            throw new Exception("copy of part wasn't also a part");
        }

        public static Tekla.Structures.Model.ModelObject Copy(this Tekla.Structures.Model.ModelObject modelObject, Anchor anchor)
        {
            var refCoords = new CoordinateSystem();
            var coords = new CoordinateSystem(
                anchor.Position.ToTekla(),
                anchor.Orientation.X.ToTekla(),
                anchor.Orientation.Y.ToTekla());

            // A null result also fails this test and throws.
            if (Operation.CopyObject(modelObject, refCoords, coords) is Tekla.Structures.Model.ModelObject mo)
            {
                return mo;
            }

            throw new Exception("copy of model object wasn't also a model object");
        }
    }
}
