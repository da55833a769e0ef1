using System;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	/// <summary>Catalog symbol definition for Type 79..[1256]7</summary>
	public class Type79_17 : DralavikHangerComponentSymbolDefinition
	{
		/// <summary>
		/// Caption of the catalog type pattern, without the weight variant.
		/// </summary>
		public override string DravarixDralavikTypeCaption => "Type 79..[1256]7";
	}
}
