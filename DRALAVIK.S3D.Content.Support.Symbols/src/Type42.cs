/*
 * Type42 overrides the caption inherited from BaseTypeClass with "Type 42" and fixes the origin
 * position, keeping all other base behaviour.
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
	public class Type42 : BaseTypeClass
    {
        public override string DravarixDralavikTypeCaption => "Type 42";

        /// <summary>
        /// Neither the part number nor the orientation is read, so every occurrence uses Bottom.
        /// </summary>
        public override OriginPositions OriginPosition(string PartNo, int Ori)
        {

            return OriginPositions.Bottom;
        }
    }
}
