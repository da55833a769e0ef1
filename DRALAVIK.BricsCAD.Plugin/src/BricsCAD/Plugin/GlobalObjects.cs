/*
 * Process-wide holders for the selected pipe and support ids, ObjectId.Null until set.
 */
using Teigha.DatabaseServices;

namespace DRALAVIK.BricsCAD.Plugin
{
	internal static class GlobalObjects
	{
		public static ObjectId SelectedPipeOid = ObjectId.Null;
		public static ObjectId SelectedSupportOid = ObjectId.Null;
	}
}
