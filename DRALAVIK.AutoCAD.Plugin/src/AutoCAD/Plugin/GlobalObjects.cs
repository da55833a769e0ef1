/*
 * Process-wide selected pipe and support ids, both reset to ObjectId.Null before each L3D import.
 */
using Autodesk.AutoCAD.DatabaseServices;


using ADDB = Autodesk.AutoCAD.DatabaseServices;

namespace DRALAVIK.AutoCAD.Plugin
{
    internal static class GlobalObjects
    {
        public static ObjectId SelectedPipeOid = ObjectId.Null;
        public static ObjectId SelectedSupportOid = ObjectId.Null;

    }
}
