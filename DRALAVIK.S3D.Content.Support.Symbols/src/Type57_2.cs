/*
 * Gives the shared hanger definition the caption "Type 57..[2-9]." only.
 */
namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type57_2 : DralavikHangerComponentSymbolDefinition
    {
        public override string DravarixDralavikTypeCaption => "Type 57..[2-9].";
    }
}
