/*
 * Adapters that turn LICAD OLE connection points into the library's connection point classes. The
 * OLE object itself supplies the position through the Point adapter, and its Orientation supplies
 * the axes through CoorSys. The building variant also carries structure details, beam and
 * connection part type.
 */
using DRALAVIK.Support.Interface;

namespace DRALAVIK.Support.OLE
{
	internal class ConnectionPoint : DRALAVIK.Support.Classes.ConnectionPoint
	{
		public ConnectionPoint(DRALAVIK.LICAD.COM.Interop.Interfaces.IOleConnectionPoint oleConnectionPoint) :
			base(position: new Point(oleConnectionPoint), orientation: new CoorSys(oleConnectionPoint.Orientation))
		{
		}
	}

	internal class BuildingConnectionPoint : DRALAVIK.Support.Classes.BuildingConnectionPoint
	{
		public BuildingConnectionPoint(DRALAVIK.LICAD.COM.Interop.Interfaces.IOleBuildingConnectionPoint oleConnectionPoint) : base(new Point(oleConnectionPoint), new CoorSys(oleConnectionPoint.Orientation),
			oleConnectionPoint.StructureDetails, oleConnectionPoint.Beam, oleConnectionPoint.ConnectionPartType)
		{
		}
	}
}
