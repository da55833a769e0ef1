/*
 * Type45 moves ports 2 and 3 sideways by half of input L and changes the x and z directions of
 * port 1. All other ports and directions come from BaseTypeClass. Width is read from L on the
 * first call and kept in a field, so the other port calls reuse that first value.
 */
using Dravarix.Dralavik.Constructor.SingleParts;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.ReferenceData.Middle;
using Ingr.SP3D.Structure.Middle;
using Ingr.SP3D.Support.Middle;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
    public class Type45 : BaseTypeClass
    {
        private double? width;
        private double? E;

        protected override Position GetPortOrigin(int PortIdx)
        {
            // Only the first call reads input L. Later calls on the same instance keep that value
            // even if L changes.
            width = width ?? ValueOfInput("L");
            // E is reset to 0 on every call, so the Z offset of ports 2 and 3 is always 0.
            E = 0;

            switch (PortIdx)
            {
                // Port 2 sits at +width/2 on Y. For example, L=200 gives (0, 100, 0).
                case 2:
                    //width/2 Und - E
                    return new Position(0, (width / 2).Value, (-E).Value);

                // Port 3 mirrors port 2. With L=200 it is at (0, -100, 0).
                case 3:
                    //- width/2 und - E
                    return new Position(0, ((-width) / 2).Value, (-E).Value);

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
        /// Port 1 points its z axis down, unlike Type46 and Type48, which point it up.
        /// </summary>
        protected override Vector GetPortzDir(int PortIdx)
        {
            if (PortIdx == 1)
                return new Vector(0, 0, -1);
            else
                return base.GetPortzDir(PortIdx);
        }

    }
}
