using System;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	/// <summary>Catalog symbol definition for Type 79..[1256][35]</summary>
	public class Type79_15 : DralavikHangerComponentSymbolDefinition
	{
		/// <summary>
		/// Caption of the catalog type pattern, without the weight variant.
		/// </summary>
		public override string DravarixDralavikTypeCaption => "Type 79..[1256][35]";
	}
}
