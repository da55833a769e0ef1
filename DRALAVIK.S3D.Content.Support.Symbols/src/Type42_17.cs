/*
 * Type42_17 binds the caption "Type 42..17" to the shared hanger component symbol definition and
 * replaces only its origin choice.
 */
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.ReferenceData.Middle;
using Ingr.SP3D.Structure.Middle;
using Ingr.SP3D.Support.Middle;
using Ingr.SP3D.Support.Middle.Geometry;
using Dravarix.Dralavik.Constructor.Configuration;
using Dravarix.Dralavik.Constructor.SingleParts;
using Dravarix.Dralavik.Constructor.PartFamilies;
using Dravarix.Dralavik.Constructor.Configuration.ConnectionTypes;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type42_17 : DralavikHangerComponentSymbolDefinition
    {
        public override string DravarixDralavikTypeCaption => "Type 42..17";

        /// <summary>
        /// Both arguments are ignored, so the origin is Bottom for every part and orientation.
        /// </summary>
        public override OriginPositions OriginPosition(string PartNo, int Ori)
        {
            return OriginPositions.Bottom;
        }
    }
}
