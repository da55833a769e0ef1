using DRALAVIK.Support.Interface;

namespace DRALAVIK.Support.Classes
{
    /// <summary>
    /// A point with an orientation.
    /// </summary>
    public class ConnectionPoint : Point, IConnectionPoint
    {
        public ConnectionPoint(IPoint position, ICoorSys orientation) : base(position)
        {
            Orientation = orientation;
        }

        /// <summary>
        /// The orthonormal right-handed frame from one x direction (a zero one gives the world X axis):
        /// y = Z × x, the world Y axis where x is vertical, and z = x × y (world Z for a horizontal x).
        /// </summary>
        public ConnectionPoint(IPoint position, IVector xDir)
            : this(position, Frame(Unit(xDir)))
        {
        }

        private static ICoorSys Frame(IVector x)
        {
            var y = Vector.ZAxis.Cross(x);
            y = y.Length == 0 ? Vector.YAxis : Unit(y);
            return new CoorSys(x, y, x.Cross(y));
        }

        private static IVector Unit(IVector v) => v.Length == 0 ? Vector.XAxis : new Vector(v.X / v.Length, v.Y / v.Length, v.Z / v.Length);

        public ICoorSys Orientation { get; set; }

        public override string ToString() => "CP{" + base.ToString() + "," + Orientation + "}";
    }
}
