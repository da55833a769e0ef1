using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.Support.L3D
{
    /// <summary>
    /// Hilfklasse für Pipeobjekt mit verschiedenen Properties zur Getrenntenberechnung der x,y,zAngle
    /// </summary>
    internal class Pipe : DRALAVIK.Support.Classes.Pipe
    {
        internal Pipe(double diameter, Point center, CoorSys ori)
            : base(diameter, center, ori)
        {
        }

        /// <summary>
        /// Drehung in Grad um die X-Achse
        /// </summary>
        internal double Xangle
        {
            get; set;
        }
        /// <summary>
        /// Drehung in Grad um die Y-Achse
        /// </summary>
        internal double Yangle { get; set; }
        /// <summary>
        /// Drehung in Grad um die Z-Achse
        /// </summary>
        internal new double Zangle
        {
            get
            {
                return base.Zangle;
            }
            set
            {
                // Setting the angle rebuilds the whole orientation; only the getter reads the base
                // angle.
                var lRadians = value.DegreeToRadian();
                var lCosA = System.Math.Cos(lRadians);
                var lSinA = System.Math.Sin(lRadians);
                // The pipe direction lies in the XY plane at the given angle from the X axis.
                var lDirection = new Vector(lCosA, lSinA, 0);
                var lWorldDirection = Vector.ZAxis;
                // The second axis is Z cross direction, perpendicular to both, so the frame stays
                // right-handed with Z up.
                var lUp = lWorldDirection.Cross(lDirection);
                base.Orientation = new CoorSys(lDirection, lUp, lWorldDirection);
            }
        }
        internal void SetPosition(double x, double y, double z)
        {
            base.X = x;
            base.Y = y;
            base.Z = z;
        }

    }
}
