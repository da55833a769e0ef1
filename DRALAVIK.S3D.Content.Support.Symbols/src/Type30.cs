/*
 * Type30 puts its origin at Top when Ori is 0 and at Bottom for every other value, negatives
 * included.
 */
using Ingr.SP3D.Common.Middle;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type30 : BaseTypeClass
    {
        public override OriginPositions OriginPosition(string PartNo, int Ori)
        {
            if (Ori == 0)
                return OriginPositions.Top;
            else
                return OriginPositions.Bottom;
        }
    }
}
