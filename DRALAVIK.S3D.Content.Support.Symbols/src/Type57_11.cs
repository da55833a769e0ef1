/*
 * Gives the shared hanger definition the caption "Type 57..11" only.
 */
namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type57_11 : DralavikHangerComponentSymbolDefinition
    {
        public override string DravarixDralavikTypeCaption => "Type 57..11";
    }
}
