using System;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	/// <summary>Catalog symbol definition for Type 79..[1256]9</summary>
	public class Type79_19 : DralavikHangerComponentSymbolDefinitionWeight
	{
		/// <summary>
		/// The caption matches the catalog type pattern; this type takes weight.
		/// </summary>
		public override string DravarixDralavikTypeCaption => "Type 79..[1256]9";
	}
}
