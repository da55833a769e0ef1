/*
 * Implements the geometry interfaces on top of the deserialized Xml* objects, copying values out
 * of the matching Xml class. Construction cascades: Pipe passes its Position to ConnectionPoint,
 * which goes first through Point and then builds a CoorSys from three Vectors. Point, Vector and
 * CoorSys reject a null source with ArgumentNullException, while CoorSys replaces a missing axis
 * with a zero vector.
 */
using DRALAVIK.Support.Interface;
using System;

namespace DRALAVIK.TeklaStructures.Utilities
{
    #region Xml Serialize

    class Vector : IVector
    {
        public double X { get; private set; }

        public double Y { get; private set; }

        public double Z { get; private set; }

        /// <summary>
        /// Euclidean length; for example, (3, 4, 0) gives 5.
        /// </summary>
        public double Length
        {
            get { return Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        /// <summary>
        /// Cross product this × v; for example, (1, 0, 0) × (0, 1, 0) gives (0, 0, 1). The result
        /// is wrapped in an XmlVector because Vector's only constructor takes one.
        /// </summary>
        public IVector Cross(IVector v)
        {
            return new Vector(new XmlVector(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X));
        }

        internal Vector(XmlVector v)
        {
            if (v == null)
            {
                throw new ArgumentNullException(nameof(v));
            }

            X = v.X;
            Y = v.Y;
            Z = v.Z;
        }

        public override string ToString()
        {
            return $"V({X};{Y};{Z})";
        }
    }

    class Point : IPoint
    {
        public double X { get; private set; }

        public double Y { get; private set; }

        public double Z { get; private set; }

        internal Point(XmlPoint p)
        {
            if (p == null)
            {
                throw new ArgumentNullException(nameof(p));
            }

            X = p.X;
            Y = p.Y;
            Z = p.Z;
        }

        public override string ToString()
        {
            return $"P({X};{Y};{Z})";
        }
    }

    class CoorSys : ICoorSys
    {
        public IVector xDir { get; private set; }

        public IVector yDir { get; private set; }

        public IVector zDir { get; private set; }

        internal CoorSys(XmlCoorSys cs)
        {
            if (cs == null)
            {
                throw new ArgumentNullException(nameof(cs));
            }

            xDir = new Vector(cs.XDir ?? new XmlVector());
            yDir = new Vector(cs.YDir ?? new XmlVector());
            zDir = new Vector(cs.ZDir ?? new XmlVector());
        }
    }

    class ConnectionPoint : Point, IConnectionPoint
    {
        public ICoorSys Orientation { get; private set; }

        /// <summary>
        /// The base Point constructor runs first, so a null cp is rejected there, under the
        /// parameter name p, before this check.
        /// </summary>
        internal ConnectionPoint(XmlConnectionPoint cp) : base(cp)
        {
            if (cp == null)
            {
                throw new ArgumentNullException(nameof(cp));
            }

            Orientation = new CoorSys(cp.Orientation);
        }
    }

    class Pipe : ConnectionPoint, IPipe
    {
        public double Diameter { get; set; }

        public int Temperature { get; set; }

        public int Insulation { get; set; }

        public IVector Movement { get; set; }

        public double Load { get; set; }

        public bool IsHotLoad { get; set; }

        public double Zangle { get; private set; }

        /// <summary>
        /// p.Position is read before the body runs, so a null p throws NullReferenceException. A
        /// Movement element missing from the XML makes Vector throw ArgumentNullException.
        /// </summary>
        internal Pipe(XmlPipe p) : base(p.Position)
        {
            Diameter = p.Diameter;
            Temperature = p.Temperature;
            Insulation = p.Insulation;
            Movement = new Vector(p.Movement);
            Load = p.Load;
            IsHotLoad = p.IsHotLoad;
            Zangle = p.Zangle;
        }

        public override string ToString()
        {
            // Doubled braces give literal braces; for example, a diameter of 114.3 prints as Pipe
            // {OD=114.3}.
            return $"Pipe {{OD={Diameter}}}";
        }
    }
}
#endregion
