/*
 * Gives the shared hanger definition the caption "Type 19..[12][67]" only.
 */
namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type19_17 : DralavikHangerComponentSymbolDefinition
    {
        public override string DravarixDralavikTypeCaption => "Type 19..[12][67]";
    }
}
