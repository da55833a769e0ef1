// Stand-in for Plant 3D's API (Autodesk.ProcessPower.P3dProjectParts): only the members this product calls.
using Autodesk.ProcessPower.PnP3dDataLinks;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.P3dProjectParts
{
    public class PipingProject : Project
    {
        public PipingProject() : base("Piping") { DataLinksManager3d = new DataLinksManager3d(DataLinksManager); }
        public DataLinksManager3d DataLinksManager3d { get; }
    }
}
