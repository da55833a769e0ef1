/*
 * Copies an OLE pipe into a library Pipe. Position and orientation come from the pipe object, and
 * temperature and insulation are stored as integers.
 */
using DRALAVIK.Support.Interface;

namespace DRALAVIK.Support.OLE
{
	internal class Pipe : DRALAVIK.Support.Classes.Pipe
	{
		/// <summary>
		/// The base receives diameter 0; the real diameter is set right after.
		/// </summary>
		public Pipe(DRALAVIK.LICAD.COM.Interop.Interfaces.IOlePipe olePipe): base(diameter: 0, position: new Point(olePipe), orientation: new CoorSys(olePipe.Orientation))
		{
			Diameter = olePipe.Diameter;
			Temperature = System.Convert.ToInt32(olePipe.Temperature);
			Insulation = System.Convert.ToInt32(olePipe.Insulation);
			Movement = new Vector(olePipe.Movement);
			Load = olePipe.Load;
			IsHotLoad = olePipe.IsHotLoad;
		}
	}
}
