/*
 * Subclass of the Plant 3D Support type that adds only a parameterless constructor.
 */
using Autodesk.AutoCAD.Geometry;

namespace DRALAVIK.AutoCAD.Plugin.SupportClasses
{
    public class DRALAVIK_Support : Autodesk.ProcessPower.PnP3dObjects.Support
    {

        public DRALAVIK_Support() : base()
        {
        }
    }
}
