/*
 * Holds a 3D point whose coordinates are set only by its constructors or by subclasses; the copy
 * constructor takes any IPoint, and Origin is one shared instance.
 */
using DRALAVIK.Support.Interface;
using System.Globalization;

namespace DRALAVIK.Support.Classes
{
    public class Point : IPoint
    {
        public static Point Origin { get; private set; } = new Point(0, 0, 0);

        public double X { get; protected set; }

        public double Y { get; protected set; }

        public double Z { get; protected set; }

        public Point(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Point(IPoint p)
        {
            X = p.X;
            Y = p.Y;
            Z = p.Z;
        }

        /// <summary>
        /// Prints with two decimals and a dot regardless of culture: (1.5, -2, 0) gives
        /// P(1.50,-2.00,0.00).
        /// </summary>
        public override string ToString() => "P(" + X.ToString("0.00", CultureInfo.InvariantCulture) + "," + Y.ToString("0.00", CultureInfo.InvariantCulture) + "," + Z.ToString("0.00", CultureInfo.InvariantCulture) + ")";
    }
}
