/*
 * Caption "Type 29.9[15]5" with the L-based weight calculation.
 */
namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type29_9 : DralavikHangerComponentSymbolDefinitionWeight
    {
        public override string DravarixDralavikTypeCaption => "Type 29.9[15]5";
    }
}
