/*
 * Copies the X, Y, Z of a vector or point into a base point that is also exposed as an IOlePoint.
 */
using DRALAVIK.Support.Interface;

namespace DRALAVIK.LICAD.COM.Interop.Classes.Converters
{
    internal class PointX : Support.Classes.Point, DRALAVIK.LICAD.COM.Interop.Interfaces.IOlePoint
    {
        public PointX(IVector v) : base(v.X, v.Y, v.Z)
        {

        }
        public PointX(IPoint p) : base(p.X, p.Y, p.Z)
        {

        }
        /// <summary>
        /// The setters discard assigned values, so coordinates stay as built; the base members stay
        /// reachable through a base-typed reference.
        /// </summary>
        public new double X { get => base.X; set { } }
        public new double Y { get => base.Y; set { } }
        public new double Z { get => base.Z; set { } }
    }
}
