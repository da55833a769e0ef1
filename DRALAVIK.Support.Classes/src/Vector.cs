/*
 * Represents a 3D vector built from components, by copying another vector, or as the difference
 * from one point to another. It offers a cross product, a length and a copy with a new Z. These
 * operations return new vectors and leave this one unchanged, and the static axes and Null are
 * shared instances.
 */
using DRALAVIK.Support.Interface;
using System;
using System.Globalization;

namespace DRALAVIK.Support.Classes
{
    public class Vector : IVector
    {
        public static IVector Null { get; private set; }  = new Vector(0, 0, 0 );
        public static IVector XAxis { get; private set; } = new Vector(1, 0, 0 );
        public static IVector YAxis { get; private set; } = new Vector(0, 1, 0 );
        public static IVector ZAxis { get; private set; } = new Vector(0, 0, 1 );

        public double X { get; protected set; }

        public double Y { get; protected set; }

        public double Z { get; protected set; }


        public Vector(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }


        public Vector(IVector v)
        {
            X = v.X;
            Y = v.Y;
            Z = v.Z;

        }


        /// <summary>
        /// Points from pFrom to pTo: from (1,1,0) to (4,5,0) gives (3,4,0).
        /// </summary>
        public Vector(IPoint pFrom, IPoint pTo)
        {
            X = pTo.X - pFrom.X;
            Y = pTo.Y - pFrom.Y;
            Z = pTo.Z - pFrom.Z;

        }


        /// <summary>
        /// Right-handed cross product: XAxis.Cross(YAxis) gives (0,0,1).
        /// </summary>
        public IVector Cross(IVector b)
        {
            var a = this as IVector;
            return new Vector(a.Y * b.Z - a.Z * b.Y,
                                          a.Z * b.X - a.X * b.Z,
                                          a.X * b.Y - a.Y * b.X);
        }


        public double Length
        {
            get
            {
                var v = this as IVector;
                // Euclidean length: (3,4,0) gives 5.
                return Math.Sqrt(v.X * v.X + v.Y * v.Y + v.Z * v.Z);
            }
        }

        public Vector SetZ(double z) => new Vector(X, Y, z);

        public override string ToString() => "V(" + X.ToString("0.00", CultureInfo.InvariantCulture) + "," + Y.ToString("0.00", CultureInfo.InvariantCulture) + "," + Z.ToString("0.00", CultureInfo.InvariantCulture) + ")";
    }
}
