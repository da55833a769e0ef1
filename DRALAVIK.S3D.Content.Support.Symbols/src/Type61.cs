/*
 * Type61 keeps BaseTypeClass behaviour except for the origin position, which is chosen from the
 * orientation alone.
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
using Ingr.SP3D.Common.Middle.Services;
using System.Linq.Expressions;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type61 : BaseTypeClass
    {
        /// <summary>
        /// Ori 0 gives Bottom and every other value, negatives included, gives Top, the same rule
        /// as Type60.
        /// </summary>
        public override OriginPositions OriginPosition(string PartNo, int Ori)
        {
            if (Ori == 0)
                return OriginPositions.Bottom;
            else
                return OriginPositions.Top;
        }
    }
}
