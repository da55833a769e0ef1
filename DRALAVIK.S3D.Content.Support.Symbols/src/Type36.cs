/*
 * Type36 always places its origin at Bottom, whatever part number or orientation is passed.
 */
using Ingr.SP3D.Common.Middle;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type36 : BaseTypeClass
    {
        public override OriginPositions OriginPosition(string PartNo, int Ori)
        {
            return OriginPositions.Bottom;
        }
    }
}
