/*
 * Gives the shared hanger definition the caption "Type 19..[3478][67]" only.
 */
namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type19_37 : DralavikHangerComponentSymbolDefinition
    {
        public override string DravarixDralavikTypeCaption => "Type 19..[3478][67]";
    }
}
