/*
 * Type60 keeps BaseTypeClass behaviour except for the origin, which depends only on the
 * orientation value.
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


namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type60 : BaseTypeClass
    {
        /// <summary>
        /// This is the reverse of Type30: Ori 0 gives Bottom and any other value gives Top. PartNo
        /// is ignored.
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
