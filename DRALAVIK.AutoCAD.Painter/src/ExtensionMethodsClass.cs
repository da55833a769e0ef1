/*
 * Wraps the lower-case addEntity and run calls of the HLR collector and engine as PascalCase
 * extension methods; Flat2D.MakeFlat uses both, adding one entity and then running.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.HLR;
using Autodesk.AutoCAD.Runtime;

namespace DRALAVIK.AutoCAD.Painter
{
    internal static class ExtensionMethodsClass
    {
        internal static void AddEntity( this AcMgHlrCollector collector, Entity entity )
        {
            collector.addEntity( entity );
        }
        internal static int Run( this AcMgHlrEngine engine, AcMgHlrCollector collector )
        {
            return engine.run( collector );
        }
    }
}
