/*
 * Binds the caption "Type 11 with support brackets (type 71)" to the shared hanger component
 * symbol definition and adds no other behaviour.
 */
using Dravarix.Dralavik.Constructor.SingleParts;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.ReferenceData.Middle;
using Ingr.SP3D.Structure.Middle;
using Ingr.SP3D.Support.Middle;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
    public sealed class Type11wB : DralavikHangerComponentSymbolDefinition
    {
        public override string DravarixDralavikTypeCaption => "Type 11 with support brackets (type 71)";
    }
}
