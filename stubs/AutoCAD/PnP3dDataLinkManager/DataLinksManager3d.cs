// Stand-in for Plant 3D's API (Autodesk.ProcessPower.PnP3dDataLinks): only the members this product calls.
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.PnP3dDataLinks
{
    /// <summary>The 3-D view on a piping project's data links.</summary>
    public class DataLinksManager3d
    {
        public DataLinksManager3d(DataLinksManager dataLinksManager) { DataLinksManager = dataLinksManager; }
        public DataLinksManager DataLinksManager { get; }
    }
}
