/*
 * Builds a library coordinate system from the three axis vectors of an OLE coordinate system.
 */
using DRALAVIK.Support.Interface;

namespace DRALAVIK.Support.OLE
{
	internal class CoorSys : DRALAVIK.Support.Classes.CoorSys
	{
		public CoorSys(DRALAVIK.LICAD.COM.Interop.Interfaces.IOleCoorSys oleCoorSys) :
			base(xDir: new Vector(oleCoorSys.xDir), yDir: new Vector(oleCoorSys.yDir), zDir: new Vector(oleCoorSys.zDir))
		{
		}
	}
}
