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
        /// The frame from one x direction: z is the world Z axis and y = z × x.
        /// </summary>
        public ConnectionPoint(IPoint position, IVector xDir)
            : this(position, new CoorSys(xDir, Vector.ZAxis.Cross(xDir), Vector.ZAxis))
        {
        }

        public ICoorSys Orientation { get; set; }

        public override string ToString() => "CP{" + base.ToString() + "," + Orientation + "}";
    }
}
