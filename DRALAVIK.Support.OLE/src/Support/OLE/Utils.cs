/*
 * Extension methods that copy library geometry into OLE server objects. AddPoint picks the OLE
 * class by connection point kind, copies position and orientation, and appends the result to the
 * collection. The Assign overloads copy coordinates one axis at a time.
 */
using DRALAVIK.LICAD.COM.Interop.Classes;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.Support.OLE
{
	internal static class Utils
	{
		public static void AddPoint(this OleConnectionPointCollection Collection, IConnectionPoint CP)
		{
			OleConnectionPoint oleCP;
			// Building points keep their structure details, beam and connection part type; other
			// points only get geometry.
			if (CP is IBuildingConnectionPoint bCP)
			{
				oleCP = new DRALAVIK.LICAD.COM.Interop.Classes.OleBuildingConnectionPoint(Collection.OleServer)
				{
					StructureDetails = bCP.StructureDetails,
					Beam = bCP.Beam,
					ConnectionPartType = bCP.ConnectionPartType
				};
			}
			else
			{
				oleCP = new DRALAVIK.LICAD.COM.Interop.Classes.OleConnectionPoint(Collection.OleServer);
			}
			oleCP.Assign(CP);
			(oleCP.Orientation as OleCoorSys).Assign(CP.Orientation);
			Collection.AddPoint(oleCP);
		}
		public static void Assign(this OlePoint me, IPoint that)
		{
			me.X = that.X;
			me.Y = that.Y;
			me.Z = that.Z;
		}
		public static void Assign(this OlePoint me, IVector that)
		{
			me.X = that.X;
			me.Y = that.Y;
			me.Z = that.Z;
		}
		public static void Assign(this OleCoorSys me, ICoorSys that)
		{
			(me.xDir as OlePoint).Assign(that.xDir);
			(me.yDir as OlePoint).Assign(that.yDir);
			(me.zDir as OlePoint).Assign(that.zDir);
		}
	}
}
