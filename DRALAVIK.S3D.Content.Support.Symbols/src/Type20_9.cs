/*
 * Caption "Type 20.9.." with the L-based weight calculation.
 */
namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type20_9 : DralavikHangerComponentSymbolDefinitionWeight
    {
        public override string DravarixDralavikTypeCaption => "Type 20.9..";
    }
}
