/*
 * Type35 keeps BaseTypeClass behaviour except for the origin, which depends only on the
 * orientation value and never on the part number.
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
	public class Type35 : BaseTypeClass
    {
        /// <summary>
        /// Ori 0 gives Top. Every other value, including negative numbers, gives Bottom.
        /// </summary>
        public override OriginPositions OriginPosition(string PartNo, int Ori)
        {
            if (Ori == 0)
                return OriginPositions.Top;
            else
                return OriginPositions.Bottom;
        }
    }
}
