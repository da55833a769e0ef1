/*
 * Caption "Type 27.9.." with the L-based weight calculation.
 */
namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type27_9 : DralavikHangerComponentSymbolDefinitionWeight
    {
        public override string DravarixDralavikTypeCaption => "Type 27.9..";
    }
}
