/*
 * Copies the X, Y and Z of an OLE point into a library Point.
 */
namespace DRALAVIK.Support.OLE
{
	internal class Point : DRALAVIK.Support.Classes.Point
	{
		public Point(DRALAVIK.LICAD.COM.Interop.Interfaces.IOlePoint olePoint) : base(0, 0, 0)
		{
			this.X = olePoint.X;
			this.Y = olePoint.Y;
			this.Z = olePoint.Z;
		}
	}
}
