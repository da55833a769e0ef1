namespace DRALAVIK.Support.OLE
{
	internal class Vector : DRALAVIK.Support.Classes.Vector
	{
		/// <summary>
		/// A null server vector leaves a zero vector instead of throwing.
		/// </summary>
		public Vector(DRALAVIK.LICAD.COM.Interop.Interfaces.IOlePoint? oleVector) : base(X: 0, Y: 0, Z: 0)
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
