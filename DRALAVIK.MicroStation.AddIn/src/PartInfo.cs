/*
 * Holds a part number, an optional extension and optional dimensions. ToString builds a key from
 * the part number followed by one suffix for each dimension that has a value.
 */
using System;
using System.Text;

namespace DRALAVIK.MicroStation.AddIn
{
    using DRALAVIK.Utilities;

    class PartInfo
    {
        public String PartNo { get; private set; }
        public String Extension { get; private set; }
        public int? Index { get; set; }
        public double? Edim { get; set; }
        public double? Ldim { get; set; }
        public double? Width { get; set; }
        public double? BlockPos { get; set; }

        public PartInfo(String PartNo)
        {
            this.PartNo = PartNo;
            // With this constructor Extension is empty rather than null.
            this.Extension = String.Empty;
        }

        public PartInfo(String PartNo, String Extension)
        {
            this.PartNo = PartNo;
            this.Extension = Extension;
        }

        /// <summary>
        /// Suffixes always appear in the order E, L, W, BP, I, and Extension is not part of the
        /// key. For example, PartNo "A1" with Edim 50 and Index 2 gives "A1_E50_I2". Doubles are
        /// formatted with the current culture.
        /// </summary>
        public override String ToString()
        {
            var sb = new StringBuilder();
            sb.Append(PartNo ?? "");
            if (Edim != null) sb.Append(String.Format("_E{0}", Edim));
            if (Ldim != null) sb.Append(String.Format("_L{0}", Ldim));
            if (Width != null) sb.Append(String.Format("_W{0}", Width));
            if (BlockPos != null) sb.Append(String.Format("_BP{0}", BlockPos));
            if (Index != null) sb.Append(String.Format("_I{0}", Index));
            return sb.ToString();
        }
    }
}
