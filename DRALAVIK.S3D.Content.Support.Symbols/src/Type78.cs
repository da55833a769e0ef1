/*
 * Makes the Type78 symbol's origin Bottom for every part number and orientation.
 */
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Model.Catalogs;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type78 : BaseTypeClass
	{

		public override DralavikHangerComponentSymbolDefinition.OriginPositions OriginPosition(string PartNo, int Ori)
		{
			// Unlike Type79_34, there is no part-number or orientation check here.
			return DralavikHangerComponentSymbolDefinition.OriginPositions.Bottom;
		}

	}
} 
