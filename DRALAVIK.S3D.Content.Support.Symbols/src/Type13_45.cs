/*
 * Gives the shared hanger definition the caption "Type 13..45" only.
 */
namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type13_45 : DralavikHangerComponentSymbolDefinition
    {
        public override string DravarixDralavikTypeCaption => "Type 13..45";
    }
}
