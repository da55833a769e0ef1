using System.Windows.Media.Media3D;

namespace Dravarix.Habitus.Geometry
{
    /// <summary>Three unit axes, mutually perpendicular and right-handed (X × Y = Z).</summary>
    public readonly struct Orientation
    {
        private Orientation(Vector3D x, Vector3D y, Vector3D z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Vector3D X { get; }
        public Vector3D Y { get; }
        public Vector3D Z { get; }

        /// <summary>The world axes.</summary>
        public static Orientation Identity => new Orientation(new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), new Vector3D(0, 0, 1));

        /// <summary>Axes in rows, no offset: RotationMatrix.Transform(v) = v.X·X + v.Y·Y + v.Z·Z.</summary>
        public Matrix3D RotationMatrix => new Matrix3D(X.X, X.Y, X.Z, 0, Y.X, Y.Y, Y.Z, 0, Z.X, Z.Y, Z.Z, 0, 0, 0, 0, 1);

        /// <summary>X along x; Y is the part of y perpendicular to X; Z = X × Y.</summary>
        public static Orientation FromXAndAdjustedY(Vector3D x, Vector3D y)
        {
            var ax = x.Normalized();
            var ay = Perpendicular(y, ax);
            return new Orientation(ax, ay, Vector3D.CrossProduct(ax, ay));
        }

        /// <summary>Z along z; Y is the part of y perpendicular to Z; X = Y × Z.</summary>
        public static Orientation FromZAndAdjustedY(Vector3D z, Vector3D y)
        {
            var az = z.Normalized();
            var ay = Perpendicular(y, az);
            return new Orientation(Vector3D.CrossProduct(ay, az), ay, az);
        }

        /// <summary>Z along z; X is the part of x perpendicular to Z; Y = Z × X.</summary>
        public static Orientation FromZAndAdjustedX(Vector3D z, Vector3D x)
        {
            var az = z.Normalized();
            var ax = Perpendicular(x, az);
            return new Orientation(ax, Vector3D.CrossProduct(az, ax), az);
        }

        /// <summary>The axes of a frame given in this frame, expressed in the outer one.</summary>
        public Orientation Turn(Orientation local)
        {
            var m = RotationMatrix;
            return new Orientation(m.Transform(local.X), m.Transform(local.Y), m.Transform(local.Z));
        }

        private static Vector3D Perpendicular(Vector3D v, Vector3D unit) => (v - Vector3D.DotProduct(v, unit) * unit).Normalized();

        public override string ToString() => $"X{X} Y{Y} Z{Z}";
    }
}
