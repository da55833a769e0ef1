/*
 * Type48 uses the same port scheme as Type46: ports 2 and 3 at plus and minus half of input L on
 * Y, and port 1 with x along +X and z along +Z. It also fixes its origin at Bottom. Input L is
 * read once and cached in WIDTH for all later port calls.
 */
using Dravarix.Dralavik.Constructor.SingleParts;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.ReferenceData.Middle;
using Ingr.SP3D.Structure.Middle;
using Ingr.SP3D.Support.Middle;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
    public class Type48 : BaseTypeClass
    {
        private double? WIDTH;
        private double? ER;

        protected override Position GetPortOrigin(int PortIdx)
        {
            // WIDTH is filled from L only while it is still null, so a later change to L is not
            // seen by this instance.
            WIDTH = WIDTH ?? ValueOfInput("L");
            // ER is always 0, so ports 2 and 3 lie at height 0. For example, L=120 gives y = 60
            // and y = -60.
            ER = 0;

            switch (PortIdx)
            {
                case 2:
                    return new Position(0, WIDTH.Value / 2, ER.Value);

                case 3:
                    return new Position(0, (-WIDTH).Value / 2, ER.Value);

                default:
                    return base.GetPortOrigin(PortIdx);
            }
        }

        protected override Vector GetPortxDir(int PortIdx)
        {
            if (PortIdx == 1)
                return new Vector(1, 0, 0);
            else
                return base.GetPortxDir(PortIdx);
        }

        protected override Vector GetPortzDir(int PortIdx)
        {
            if (PortIdx == 1)
                return new Vector(0, 0, 1);
            else
                return base.GetPortzDir(PortIdx);
        }

        /// <summary>
        /// PartNo and Ori are ignored, and the result is always Bottom.
        /// </summary>
        public override OriginPositions OriginPosition(string PartNo, int Ori)
        {
            return OriginPositions.Bottom;
        }
    }
}
