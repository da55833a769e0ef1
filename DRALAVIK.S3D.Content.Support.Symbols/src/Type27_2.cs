/*
 * Gives the shared hanger definition the caption "Type 27.2.." only.
 */
namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type27_2 : DralavikHangerComponentSymbolDefinition
	{
		public override string DravarixDralavikTypeCaption => "Type 27.2..";
	}
}
