/*
 * Computes the frames that place constructions and the solid each part is drawn as. Constructor
 * hands SupportAnchor and PartAnchor to Construction as lambdas, so they run on the first read of
 * Anchor. A support sits at its pipe point with Z along its zDirection and X along the pipe, and a
 * part sits at its Position, turned by its Ori and Rot90 flags.
 */
using System.Windows.Media.Media3D;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Model.Primitives;
using DRALAVIK.Support.Interface;

namespace Dravarix.Dralavik.Constructor
{
    /// <summary>The frames and solids of the constructions (Media3D kept out of Constructor, so the catalogue loads without it).</summary>
    internal static class Placement
    {
        internal static void Cylinder(IPainter3D painter, double height, double diameter)
            => painter.AddCylinder(new CylinderData(new Point3D(0, 0, 0), Orientation.Identity, height, diameter));

        internal static Anchor Origin() => new Anchor(new Point3D(0, 0, 0), Orientation.Identity);

        internal static Anchor SupportAnchor(ISupport support)
        {
            var pipe = support.Pipe;
            var z = support.zDirection == null || support.zDirection.Length == 0 ? new Vector3D(0, 0, 1) : ToVector3D(support.zDirection);
            var x = pipe?.Orientation?.xDir == null ? new Vector3D(1, 0, 0) : ToVector3D(pipe.Orientation.xDir);
            // If z and x are parallel, FromZAndAdjustedX would project x to zero. For example,
            // z=(0,0,1) with a pipe x of (0,0,2) switches x to (1,0,0).
            if (Vector3D.CrossProduct(z, x).Length == 0)   // pipe along z: x along another world axis
                x = Vector3D.CrossProduct(z, new Vector3D(1, 0, 0)).Length == 0 ? new Vector3D(0, 1, 0) : new Vector3D(1, 0, 0);
            var position = pipe == null ? new Point3D(0, 0, 0) : new Point3D(pipe.X, pipe.Y, pipe.Z);
            return new Anchor(position, Orientation.FromZAndAdjustedX(z, x));
        }

        /// <summary>Ori 1 turns the part 180° about X, then Rot90 1 turns it 90° about Z.</summary>
        internal static Anchor PartAnchor(IPart part)
        {
            var position = part.Position == null ? new Point3D(0, 0, 0) : new Point3D(part.Position.X, part.Position.Y, part.Position.Z);
            Vector3D x = new Vector3D(1, 0, 0), y = new Vector3D(0, 1, 0);
            if (part.Ori == 1)
                y = -y;
            if (part.Rot90 == 1)
            {
                // (a,b,c) becomes (-b,a,c), a 90° turn about Z. With Ori 1, x=(1,0,0) becomes
                // (0,1,0) and y=(0,-1,0) becomes (1,0,0), so Z = x × y = (0,0,-1).
                x = new Vector3D(-x.Y, x.X, x.Z);
                y = new Vector3D(-y.Y, y.X, y.Z);
            }
            return new Anchor(position, Orientation.FromXAndAdjustedY(x, y));
        }

        private static Vector3D ToVector3D(IVector v) => new Vector3D(v.X, v.Y, v.Z);
    }
}
