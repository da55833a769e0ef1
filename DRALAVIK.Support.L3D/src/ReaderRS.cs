using System.Collections.Generic;
using System.Linq;
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.Support.L3D
{
    /// <summary>
    /// Hauptklasse für den L3Dreader
    /// </summary>
    internal class ReaderRS : Reader
    {

        public ReaderRS(L3DFile file) : base(file)
        {
            // Both handlers run in subscription order after the scan, so the catalogue kind is set
            // before the E-dimension correction changes the parts.
            this.ScanPostProcessing += this.SetCatalogKindFromPartNo;
            this.ScanPostProcessing += this.CorrectEDimAndHeightKonf29;
        }

        protected override void ProcessSingleLine(string line, string tag, string value)
        {
            base.ProcessSingleLine(line, tag, value);
        }
            
        /// <summary>
        /// some items in RRS file are wrong (possibly from ancient L3D catalogs)
        /// therefor we should be able to distinguish between RN an RS catalog
        /// </summary>
        /// <param name="support"></param>
        private void SetCatalogKindFromPartNo(DRALAVIK.Support.Classes.Support support)
        {
            // Empty means no part matched a known prefix; the loop stops at the first part that
            // yields a kind.
            support.CatalogKind = "";
            IEnumerable<IPartInternal>lParts = support.PartList.Cast<IPartInternal>();
            foreach (IPartInternal lPart in lParts)
            {
                // Part numbers must have at least five characters (six for prefix 39), or the
                // index lookups throw.
                switch (lPart.PartNo.Substring(0, 1))
                {
                    case "1":
                    case "2":
                    case "6":
                        // The fifth character splits the catalogues: "12340" gives RS, "12350"
                        // gives RN.
                        if (lPart.PartNo[4] < '5') support.CatalogKind = "RS";
                        else support.CatalogKind = "RN";
                        break;
                    case "4":
                        if (lPart.PartNo[4] < '6') support.CatalogKind = "RS";
                        else support.CatalogKind = "RN";
                        break;
                    // Prefix 5 always belongs to RS, whatever the digits.
                    case "5":
                        support.CatalogKind = "RS";
                        break;
                    default:
                        // Other first digits are decided by the two-character prefix; an unlisted
                        // prefix leaves the kind empty and the next part is tried.
                        switch (lPart.PartNo.Substring(0, 2))
                        {
                            case "30" or "31" or "32" or "33" or "35" or "36" or "37" or "72" or "73" or "74" or "75" or "76" or "78" or "79":
                                if (lPart.PartNo[4] < '5') support.CatalogKind = "RS";
                                else support.CatalogKind = "RN";
                                break;
                            case "39":
                                // For prefix 39 the sixth character decides, not the fifth.
                                if (lPart.PartNo[5] < '5') support.CatalogKind = "RS";
                                else support.CatalogKind = "RN";
                                break;
                            case "71":
                                if (lPart.PartNo[4] < '8') support.CatalogKind = "RS";
                                else support.CatalogKind = "RN";
                                break;
                            case "77":
                                if (lPart.PartNo[4] < '6') support.CatalogKind = "RS";
                                else support.CatalogKind = "RN";
                                break;
                        }

                        break;
                }

                // The first part that yields a kind decides for the whole support.
                if (!support.CatalogKind.Equals("")) break;
            }
        }

        /// <summary>
        /// some Konf29 items (mostly RS and RN 29, RSA and RNA 29) we have wrong sign'd E-Dimension which results in a wrong Support height (the only one we know of)
        /// so we fix these errors here
        /// (applies to all, no matter whether they are produced from L3D or L3S file).
        /// </summary>
        /// <param name="support"></param>
        private void CorrectEDimAndHeightKonf29(DRALAVIK.Support.Classes.Support support)
        {
            double lHeight = 0.0;
            foreach (IPartInternal lPart in support.PartList.Cast<IPartInternal>())
            {
                // Parts starting with "29" must carry a negative E-dimension; a positive one is
                // negated, for example 120 becomes -120.
                if (lPart.PartNo.StartsWith("29") && lPart.E_Dim > 0)
                {
                    ((Part)lPart).E_Dim = -lPart.E_Dim;
                }
                // Height is the sum of all E-dimensions after correction, for example -120 + 40 =
                // -80.
                lHeight += lPart.E_Dim;
            }
            // Only an already negative height that differs from the sum is replaced; positive
            // heights are kept.
            if ((support.Height < 0) && (support.Height != lHeight))
            {
                // Convert.ToInt32 rounds to the nearest integer, ties to even, so -80.5 becomes
                // -80.
                support.Height = System.Convert.ToInt32(lHeight);
            }
        }

    }
}
