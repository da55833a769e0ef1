/*
 * Copies an OLE vector; a null input leaves the zero vector.
 */
namespace DRALAVIK.Support.OLE
{
	internal class Vector : DRALAVIK.Support.Classes.Vector
	{
		public Vector(DRALAVIK.LICAD.COM.Interop.Interfaces.IOlePoint? oleVector) : base(0, 0, 0)
		{
			if (oleVector != null)
			{
				this.X = oleVector.X;
				this.Y = oleVector.Y;
				this.Z = oleVector.Z;
			}
		}
	}
}
