/*
 * Type46 places ports 2 and 3 at plus and minus half of input L on Y and gives port 1 fixed x and
 * z directions. Other ports use BaseTypeClass. Width is cached after the first read of L.
 */
using Dravarix.Dralavik.Constructor.SingleParts;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.ReferenceData.Middle;
using Ingr.SP3D.Structure.Middle;
using Ingr.SP3D.Support.Middle;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
    public sealed class Type46 : BaseTypeClass, ICustomHgrBOMDescription
    {
        private double? width;
        private double? EK;

        protected override Position GetPortOrigin(int PortIdx)
        {
            // L is read once and then reused for all later port calls on this instance.
            width = width ?? ValueOfInput("L");
            // EK is reset to 0 on each call, so the height of ports 2 and 3 is always 0.
            EK = 0;

            switch (PortIdx)
            {
                case 2:
                    // With L=300, port 2 is at (0, 150, 0) and port 3 at (0, -150, 0).
                    return new Position(0, width.Value / 2, EK.Value);

                case 3:
                    return new Position(0, (-width).Value / 2, EK.Value);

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

        /// <summary>
        /// Port 1 has its z axis along +Z. All other ports defer to the base class.
        /// </summary>
        protected override Vector GetPortzDir(int PortIdx)
        {
            if (PortIdx == 1)
                return new Vector(0, 0, 1);
            else
                return base.GetPortzDir(PortIdx);
        }
    }
}
