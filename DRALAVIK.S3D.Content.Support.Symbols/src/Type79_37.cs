using System;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	/// <summary>Catalog symbol definition for Type 79..[38]7</summary>
	public class Type79_37 : DralavikHangerComponentSymbolDefinitionWeight
	{
		/// <summary>
		/// The caption matches the catalog type pattern; this type takes weight.
		/// </summary>
		public override string DravarixDralavikTypeCaption => "Type 79..[38]7";
	}
}
