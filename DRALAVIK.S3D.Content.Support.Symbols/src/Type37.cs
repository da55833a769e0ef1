/*
 * Type37 keeps BaseTypeClass behaviour except for the origin position, which it fixes regardless
 * of input.
 */
using Dravarix.Dralavik.Constructor.SingleParts;
using Dravarix.Dralavik.Constructor.PartFamilies;
using Dravarix.Dralavik.Constructor.Configuration;
using Dravarix.Dralavik.Constructor.Configuration.ConnectionTypes;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.ReferenceData.Middle;
using Ingr.SP3D.Structure.Middle;
using Ingr.SP3D.Support.Middle;
using Ingr.SP3D.Support.Middle.Geometry;
using System.Linq.Expressions;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type37 : BaseTypeClass
    {
        /// <summary>
        /// Both arguments are ignored, and the result is Bottom for every part and orientation.
        /// </summary>
        public override OriginPositions OriginPosition(string PartNo, int Ori)
        {
            return OriginPositions.Bottom;
        }
    }
}
