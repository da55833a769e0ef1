/*
 * Gives the shared hanger definition the caption "Type 20.[23].." only.
 */
namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type20_2 : DralavikHangerComponentSymbolDefinition
	{
		public override string DravarixDralavikTypeCaption => "Type 20.[23]..";
	}
}
