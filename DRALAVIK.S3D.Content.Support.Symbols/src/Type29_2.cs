/*
 * Gives the shared hanger definition the caption "Type 29..2." only.
 */
namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type29_2 : DralavikHangerComponentSymbolDefinition
	{
		public override string DravarixDralavikTypeCaption => "Type 29..2.";
    }
}
