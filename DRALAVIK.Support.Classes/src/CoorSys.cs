/*
 * Holds the three axis vectors of an orientation. The default constructor gives the world axes,
 * and the copy constructor builds a new Vector from each axis. The axes are stored as given,
 * without being normalised.
 */
using DRALAVIK.Support.Interface;

namespace DRALAVIK.Support.Classes
{
    /// <summary>
    /// Three axes of an orientation; the default is the world frame.
    /// </summary>
    public class CoorSys : ICoorSys
    {
        public IVector xDir { get; }

        public IVector yDir { get; }

        public IVector zDir { get; }

        public CoorSys() : this(Vector.XAxis, Vector.YAxis, Vector.ZAxis)
        {
        }

        public CoorSys(ICoorSys c) : this(new Vector(c.xDir), new Vector(c.yDir), new Vector(c.zDir))
        {
        }

        public CoorSys(IVector xDir, IVector yDir, IVector zDir)
        {
            this.xDir = xDir;
            this.yDir = yDir;
            this.zDir = zDir;
        }

        public override string ToString() => "CS(" + xDir + "," + yDir + "," + zDir + ")";
    }
}
