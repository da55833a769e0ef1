/*
 * Holds one pipe support: its part list, pipe, loads, movements and catalog settings, and offers
 * post-processing steps over the parts. PostFix normalises Width and DB_Width per catalog, then
 * applies regex rules built in the constructor that read numbers from each part's dimension text
 * into parameters and properties. Those numbers pass through Millimeter, which depends on
 * PrintUnitsAreSI; that property decides once, on first read, whether the printed units are metric
 * and caches the answer, so PartList should be complete before it is first read. AddMissingNuts,
 * for the RS and RS_EN catalogs below a threshold LicadVersionNumber, appends hexagonal-nut parts
 * cloned from rod parts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.Support.Classes
{
    [Serializable]
    public class Support : ISupport
    {
        /// <summary>
        /// Set once PrintUnitsAreSI has scanned the parts; after that the cached value below is
        /// returned, and later changes to PartList are not seen.
        /// </summary>
        private bool _PrintUnitsAreSI_Executed=false;
        /// <summary>
        /// Result of that scan; stays true when no part allows a comparison.
        /// </summary>
        private bool _PrintUnitsAreSI=true;
        public int ConfigurationNumber { get; set; }
        public List<double> InternalHeights { get; set; }
        public List<IPart> PartList { get; set; }

        /// <summary>
        /// Rules applied by EvaluateAdditionalParamsForParts, filled by InitializeModificationList
        /// from the constructor.
        /// </summary>
        private readonly List<PartPropertyModification> PartPropertyModificationList =
            new List<PartPropertyModification>();
        public string LicadDrwNo { get; set; }
        public string HangerMarkNo { get; set; }
        public double HotLoad { get; set; }
        public bool InputLoadIsHotLoad { get; set; }
        public IPipe Pipe { get; set; }
        public double ColdLoad { get; set; }
        public double HydroLoad { get; set; }
        public int Height { get; set; }
        public string CustomerDrawingNumber { get; set; }
        public double Movement3D { get; set; }
        public double PresetPosition { get; set; }
        public double SpringRate { get; set; }
        public int RevisionNumber { get; set; }
        public double Width { get; set; }
        public double WidthDB { get; set; }
        public List<IConnectionPoint> BuildingConnectionPoints { get; set; }

        public string CatalogKind { get; set; }
        public string Catalog { get; set; }

        public Version LicadVersionNumber { get; set; }
        public int ForceDeviation { get; set; }
        public double WorkingRange { get; set; }

        public double DYN_LOAD_Hnormal { get; set; }
        public double DYN_LOAD_Hemergency { get; set; }
        public double DYN_LOAD_Hfaulted { get; set; }
        public double DYN_WEG_POS { get; set; }
        public double DYN_WEG_NEG { get; set; }
        public double DYN_WEG_HOR { get; set; }
        public double DYN_WEG_LAT { get; set; }
        public double DYN_TRAVEL { get; set; }
        public double PresetLoad { get; set; }
        public double InputLoad { get; set; }
        public double DYN_BLOCKPOS { get; set; }
        public IVector zDirection { get; set; }
        public long ProjectID { get; set; }
        public string ProjectDatabase { get; set; }

        /// <summary>
        /// AddMissingNuts adds nuts only when LicadVersionNumber is below these thresholds. The
        /// constructor does not set LicadVersionNumber, so it must be assigned before
        /// AddMissingNuts runs for RS or RS_EN, because the comparison reads its fields.
        /// </summary>
        private static readonly Version version_RS_hasNuts = new Version(9999);
        private static readonly Version version_RS_EN_hasNuts = new Version(9999);

        /// <summary>
        /// Starts with empty lists, a pipe at the origin, catalog "2020" and the Z axis as
        /// zDirection; loads, widths and LicadVersionNumber keep their defaults.
        /// </summary>
        public Support()
        {
            InternalHeights = new List<double>();
            PartList = new List<IPart>();
            Pipe = new Pipe( 0, Point.Origin, new CoorSys());
            BuildingConnectionPoints = new List<IConnectionPoint>();
            zDirection = Vector.ZAxis;
            CatalogKind = "";
            Catalog = "2020";
            InitializeModificationList();
        }

        /// <summary>
        /// Gives text such as Support{Catalog=2020,"H12",Parts=3,...}, ending with the pipe's own
        /// text.
        /// </summary>
        public override string ToString() =>
            $"Support{{Catalog={Catalog},\"{HangerMarkNo}\",Parts={PartList.Count},{Pipe}}}";

        /// <summary>
        /// Other catalogs are left untouched, and repeated calls add nothing because AddNuts guards
        /// itself.
        /// </summary>
        public void AddMissingNuts()
        {
            switch (Catalog)
            {
                case "RS":
                    if(LicadVersionNumber<version_RS_hasNuts)
                        AddNuts();
                    break;
                case "RS_EN":
                    if (LicadVersionNumber < version_RS_EN_hasNuts)
                        AddNuts();
                    break;
            }

        }

        /// <summary>
        /// Guards AddNuts so that each Support gains its nuts at most once.
        /// </summary>
        private bool NutsAdded;

        /// <summary>
        /// Every part must be an IPart2 with a part number of at least four characters, or the cast
        /// and the Substring calls throw.
        /// </summary>
        private void AddNuts()
        {
            if (NutsAdded) return;
            NutsAdded = true;
            IPart2 lastPart = null;
            IPart2 newPart1 = null;
            IPart2 newPart2 = null;
            var nutsToAdd = new List<IPart>();
            // Finds the last part whose number starts with 25 or 74 (newPart1) and the part just
            // before it (newPart2), which is null when that part comes first.
            foreach (IPart2 p in PartList.Cast<IPart2>())
            {
                var pno = p.PartNo.Substring(0, 2);
                if (pno.Equals("25") || pno.Equals("74"))
                {
                    newPart2 = lastPart;
                    newPart1 = p;
                }
                lastPart = p;
            }

            // Iterates a snapshot because the body may append a clone to PartList, which would
            // otherwise break the enumeration.
            foreach (IPart2 p in PartList.Cast<IPart2>().ToList())
            {
                var pno = p.PartNo.Substring(0, 2);
                // Parts numbered 67 with '1' as the fourth character get no nuts.
                if (pno.Equals("67") && p.PartNo.Substring(3,1).Equals("1"))
                {
                    // do nothing
                }
                else
                {
                    // Rods numbered 65, 66 or 67 get a nut at the rod's own position.
                    if (pno.Equals("65") || pno.Equals("66") || pno.Equals("67"))
                    {
                        var nut1 = CloneRodAsNut(p, false);
                        nutsToAdd.Add(nut1);
                    }
                    // Rods numbered 66 or 67 also get a second nut, raised by the rod length, so
                    // there is a nut at each end.
                    if (pno.Equals("66") || pno.Equals("67"))
                    {
                        var nut2 = CloneRodAsNut(p, true);
                        nutsToAdd.Add(nut2);

                        // When this rod sits directly before the last 25/74 part, whatever is the
                        // last entry of PartList at that moment is cloned and appended.
                        if (newPart1 != null && p.Equals(newPart2))
                        {
                            if (PartList.FindLast(x => true) is Part lastp) {
                                var clonedpart=(Part) lastp.Clone();
                                PartList.Add(clonedpart);
                            }
                        }
                    }
                       
                }

                //dont clone newly added nuts!!!
            }

            // Nuts are appended only after the loop, so none of them is treated as a rod.
            PartList.AddRange(nutsToAdd);
        }

        /// <summary>
        /// Returns null when the part is not a Part; otherwise it returns a clone renamed as a nut,
        /// with an empty dimension, zero length and a localised description.
        /// </summary>
        private static Part CloneRodAsNut(IPart2 part, bool AdjustZPos)
        {
            var p = part as Part;
            Part nut = null;
            if (p is { })
            {
                nut = p.Clone();
            }
            if (nut is { })
            {
                string pn;
                // Builds a six-character number: rod 6620.. gives 6320 then 632068, rod 6612..
                // gives 6319 then 631968, and a 'D' third character ends in 9, so 66D0.. gives
                // 63D069.
                if (nut.PartNo.Substring(3, 1).Equals("0")) pn = "63" + nut.PartNo.Substring(2, 2);
                // because we have only 4 characters as position information;
                // copy second position character to last, insert '9' as second precision digit
                else pn = "63" + nut.PartNo.Substring(2, 1) + "9";
                pn += "6";
                if (nut.PartNo.Substring(2, 1).Equals("D"))
                    pn += "9";
                else
                    pn += "8";
                nut.PartNo = pn;
                nut.OrderPartNo = pn;
                nut.Dimension = string.Empty;
                // Parent.Name is the neutral language, so de-DE or de-AT give the German text; a
                // culture that is neutral "de" itself has the invariant parent and gets English.
                if (CultureInfo.CurrentCulture.Parent.Name.Equals("de"))
                    nut.Description = "Sechskantmutter";
                else
                    nut.Description = "Hexagonal nut";
                // The Z shift reads Length before the next step sets it to zero; swapping the two
                // would leave the nut at the rod start.
                if (AdjustZPos)
                    nut.Position = new Point(nut?.Position?.X ?? 0.0, nut?.Position?.Y ?? 0.0, (nut?.Position?.Z ?? 0.0) + (nut?.Length ?? 0.0));
                if (nut!=null)
                    nut.Length = 0.0;
            }

            return nut;
        }

        /// <summary>
        /// Converts dimension text to millimetres using the current culture. Unparsable text gives
        /// NaN. In inch mode the value is multiplied by 25.4 and rounded to Inch_Digits places;
        /// AlwaysInMM skips this conversion. For example, "2.5" in inch mode gives 63.5, and "63.4"
        /// in SI with 0 digits gives 63.
        /// </summary>
        private double Millimeter(string sValue, bool AlwaysInMM=false , int MM_Digits=0,int Inch_Digits=1)
        {
            // Parsing uses the current culture, so the same text with ',' or '.' can be read
            // differently under German and English cultures.
            if (!double.TryParse(sValue, out double d)) d = double.NaN;
            // Reading PrintUnitsAreSI here may start its one-time scan of PartList.
            d = (PrintUnitsAreSI || AlwaysInMM) ? d : d * 25.4; // 1 inch = 25.4mm
            return Math.Round(d, (PrintUnitsAreSI || AlwaysInMM)? MM_Digits : Inch_Digits);
        }

        /// <summary>
        /// Each rule pairs a part-number pattern with a dimension-text pattern and maps a parameter
        /// name to a capture group and to a Part property. A negative group index keeps the value
        /// in millimetres whatever PrintUnitsAreSI says, and an empty property name sets only the
        /// part parameter. Matching is case-insensitive and unanchored, so a part-number pattern
        /// may match anywhere in PartNo.
        /// </summary>
        private void InitializeModificationList()
        {
            PartPropertyModificationList.Add(new PartPropertyModification(
                "20[0-9]9[0-9]{2}", "(.*)",
                new Dictionary<string, KeyValuePair<int, string>>
                {
                    {"L", new KeyValuePair<int, string>(1, "Length")}
                }));
            // Example: dimension "L = 1250" gives group 2 "1250", stored as parameter L and as
            // Length: 1250 in SI, 31750 in inch mode.
            PartPropertyModificationList.Add(new PartPropertyModification(
                "27[0-9]9[0-9]{2}", "(L *= *)(.*)",
                new Dictionary<string, KeyValuePair<int, string>>
                {
                    {"L", new KeyValuePair<int, string>(2, "Length")}
                }));
            // Takes the number inside parentheses, e.g. "(800)" gives Length 800 in SI.
            PartPropertyModificationList.Add(new PartPropertyModification(
                "4200[0-9]{2}", "[(](.*)[)]",
                new Dictionary<string, KeyValuePair<int, string>>
                {
                    {"L", new KeyValuePair<int, string>(1, "Length")}
                }));
            PartPropertyModificationList.Add(new PartPropertyModification(
                "4[568][0-9T][0-9]{3}", "",
                new Dictionary<string, KeyValuePair<int, string>>
                {
                    {"L", new KeyValuePair<int, string>(2, "Length")}
                }));
            // Text like "S = 30" sets parameter s and Width.
            PartPropertyModificationList.Add(new PartPropertyModification(
                "53[0-9]{2}29", "(S *= *)(.*)",
                new Dictionary<string, KeyValuePair<int, string>>
                {
                    {"s", new KeyValuePair<int, string>(2, "Width")}
                }));
            // Text like "R = 40" sets parameter R and E_Dim.
            PartPropertyModificationList.Add(new PartPropertyModification(
                "54[0-9]{2}[12]9", "(R *= *)(.*)",
                new Dictionary<string, KeyValuePair<int, string>>
                {
                    {"R", new KeyValuePair<int, string>(2, "E_Dim")}
                }));
            PartPropertyModificationList.Add(new PartPropertyModification(
                "58[0-9]{3}[123456]", "(L *= *)(.*)",
                new Dictionary<string, KeyValuePair<int, string>>
                {
                    {"L", new KeyValuePair<int, string>(2, "Length")}
                }));
            // signumV5 makes the b group index negative, so the width stays in millimetres even in
            // inch mode; e.g. "b = 50; L = 400" gives Width 50 and, in SI, Length 400.
            const int signumV5 = -1;
            PartPropertyModificationList.Add(new PartPropertyModification(
                "76[CD1-2]1[125][67]", "(b *= *)([^;]*)(; *L *= *)(.*)",
                new Dictionary<string, KeyValuePair<int, string>>
                {
                    {"b", new KeyValuePair<int, string>(signumV5 * 2, "Width")},
                    {"L", new KeyValuePair<int, string>(4, "Length")}
                }));
            // "100x250" gives b/Width 100 and L/Length 250; group 1 stops at the first x.
            PartPropertyModificationList.Add(new PartPropertyModification(
                "76[24]2[125]8", "([^x]*)x(.*)",
                new Dictionary<string, KeyValuePair<int, string>>
                {
                    {"b", new KeyValuePair<int, string>(1, "Width")},
                    {"L", new KeyValuePair<int, string>(2, "Length")}
                }));
            // In "120; Z = 150" the text before the semicolon sets only parameter L, with no
            // property, while Z sets parameter Z and Length.
            PartPropertyModificationList.Add(new PartPropertyModification(
                "79[0-9]{2}[1256]5", "([^;]*);( *Z *= *)(.*)",
                new Dictionary<string, KeyValuePair<int, string>>
                {
                    {"L", new KeyValuePair<int, string>(1, "")},
                    {"Z", new KeyValuePair<int, string>(3, "Length")}
                }));
        }

        /// <summary>
        /// Does nothing unless PartNo matches the part pattern and Dimension matches the dimension
        /// pattern. Each mapped group that matched is trimmed and converted by Millimeter, and NaN
        /// results are skipped. A number goes to the part's parameter when ParameterNames contains
        /// the key, and through reflection to the named Part property; a name not found on Part is
        /// ignored, and a property that is found must accept a double.
        /// </summary>
        private void EvaluateParamsForPart(Part part,string PartNoSearchPattern, string DimSearchPattern, Dictionary<string, KeyValuePair<int, string>> ParamsAndProps)
        {
            if (Regex.Match(part.PartNo, PartNoSearchPattern, RegexOptions.IgnoreCase).Success)
            {
                var m = Regex.Match(part.Dimension, DimSearchPattern, RegexOptions.IgnoreCase);
                if (m.Success)
                {
                  
                    Type tp = typeof(Part);
                    foreach (var KV in ParamsAndProps)
                    {
                        // A negative index means AlwaysInMM, with the group taken from its
                        // absolute value.
                        var ListMathsInInch = KV.Value.Key < 0;
                        var ListIndex = Math.Abs(KV.Value.Key);
                        if (!m.Groups[ListIndex].Success) continue;
                        var sValue = m.Groups[ListIndex].Value.Trim();
                        var dValue = Millimeter(sValue, ListMathsInInch, 0, 1);
                        if (!double.IsNaN(dValue))
                        {
                            if (part.ParameterNames.Contains<string>(KV.Key))
                            {
                                part[KV.Key] = dValue;
                            }

                            if (!string.IsNullOrEmpty(KV.Value.Value))
                            {
                                var pi=tp?.GetProperty(KV.Value.Value);
                                pi?.SetValue(part, dValue, null);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Applies every rule, in list order, to every Part in PartList, so when two rules set the
        /// same property the later one wins; entries that are not Part are skipped.
        /// </summary>
        private void EvaluateAdditionalParamsForParts()
        {
            foreach (var p in PartList)
            {
                if (p is Part part)
                {
                    foreach (var ppm in PartPropertyModificationList)
                    {
                        EvaluateParamsForPart(part, ppm.PartNoSerachPattern,ppm.DimTextSerachPattern,ppm.ParmsAndProps);
                    }
                }

            }
        }
        /// <summary>
        /// decimal seperator
        /// </summary>
        private static string DecimalSeparatorMod(string s)
        {
            // Maps both ',' and '.' to the culture's separator, so "12.5" becomes "12,5" under
            // German and either form parses; thousands separators are changed the same way.
            string res = s.Replace(",", Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            res = res.Replace(".", Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            return res;
        }
        /// <summary>
        /// Scans PartList in order and stops at the first part that allows a comparison; every part
        /// must be an IPartInternal. The scan runs once, and later reads return the cached result.
        /// </summary>
        public bool PrintUnitsAreSI
        {
            get
            {
                if (!_PrintUnitsAreSI_Executed)
                {
                    _PrintUnitsAreSI_Executed = true;
                    foreach (IPartInternal p in PartList.Cast<IPartInternal>())
                    {
                        // First check: a 4, a digit, then a two-character size code, plus
                        // dimension text with D. The code divided by 2.54 is compared with the D
                        // value, and a gap above 1 means SI: code 60 with "D60.3" gives 23.6 −
                        // 60.3, so SI; code 60 with "D24" gives a gap of 0.4, so inch. Text that
                        // fails to parse counts as 0.
                        var match = Regex.Match(p.PartNo, @"4[0-9]([T0-9][0-9])", RegexOptions.IgnoreCase);
                        if (match.Success)
                        {
                            var slc = match.Groups[1].Value;
                            slc = DecimalSeparatorMod(slc); // because of reading problem

                            // A part with no D in its dimension still goes on to the second check.
                            var dimMatch = Regex.Match(p.Dimension, @"D(.*)", RegexOptions.IgnoreCase);
                            if (dimMatch.Success)
                            {
                                double.TryParse(slc, out var dslc);
                                var sd = dimMatch.Groups[1].Value;
                                double.TryParse(sd, out var dsd);
                                var dif = (dslc / 2.54) - dsd;
                                _PrintUnitsAreSI = Math.Abs(dif) > 1;
                                break;
                            }
                        }

                        // Second check: rods numbered 66/67 with a value in parentheses, compared
                        // with E_Dim divided by 25.4. E_Dim 50.8 with "(2)" gives a gap of 0, so
                        // inch; with "(50.8)" the gap is 48.8, so SI.
                        match = Regex.Match(p.PartNo, @"6[67]([D2-9][2-70])", RegexOptions.IgnoreCase);
                        if (match.Success)
                        {
                            var dimMatch = Regex.Match(p.Dimension, @"[(](.*)[)]", RegexOptions.IgnoreCase);
                            if (dimMatch.Success)
                            {
                                var sd = dimMatch.Groups[1].Value;
                                sd = DecimalSeparatorMod(sd); // because of reading problem
                                double.TryParse(sd, out var dsd);
                                var dif = (p.E_Dim / 25.4) - dsd;
                                _PrintUnitsAreSI = Math.Abs(dif) > 1;
                                break;
                            }
                        }
                    }
                }

                return _PrintUnitsAreSI;
            }
        }

        /// <summary>
        /// Vertical when any part number starts with one of VerticalPipeClampTypes, otherwise
        /// horizontal; each PartNo needs at least two characters.
        /// </summary>
        public SupportAlignments Alignment
        {
            get
            {
                var firstmodulepart = PartList.FirstOrDefault(p => VerticalPipeClampTypes.Contains(p.PartNo.Substring(0, 2)));

                var alignment = firstmodulepart == null
                    ? SupportAlignments.Horizontal
                    : SupportAlignments.Vertical;

                return alignment;
            }
        }

        /// <summary>
        /// first two digits of the part numbers of vertical pipe clamps
        /// </summary>
        private static readonly string[] VerticalPipeClampTypes = { "34", "45", "46", "48" };
        /// <summary>
        /// Normalises each part's Width and DB_Width by catalog, then runs the dimension-text
        /// rules, so values parsed from dimension text override the widths set here. Catalogs other
        /// than RS, RS_EN, 2010 and 2020 skip the width step.
        /// </summary>
        public void PostFix()
        {
            switch (Catalog)
            {
                case "RS":
                    // RS: parts that need a width take the support's Width and WidthDB; all others
                    // get NaN in both.
                    foreach (var p in PartList)
                    {
                        if (p is Part part)
                        {
                            if (part.NeedsWidth)
                            {
                                part.Width = Width;
                                part.DB_Width = WidthDB;
                            }
                            else
                            {
                                part.Width = double.NaN;
                                part.DB_Width = double.NaN;
                            }
                        }
                    }
                    break;
                case "RS_EN":
                case "2010":
                case "2020":
                    foreach (var p in PartList)
                    {
                        if (p is Part part)
                        {
                            if (part.NeedsWidth)
                            {
                                var pno2 = p.PartNo == null || p.PartNo.Length < 2 ? "" : p.PartNo.Substring(0, 2);
                                var pno4 = p.PartNo == null || p.PartNo.Length < 4 ? "" : p.PartNo.Substring(0, 4);
                                // Parts numbered 4900 keep their Width and copy it into DB_Width
                                // when DB_Width is NaN or below 0.1.
                                if ("4900" == pno4 ) //4900 lateral restraint
                                {
                                    if (double.IsNaN(part.DB_Width) || part.DB_Width < 0.1)
                                    {
                                        part.DB_Width = part.Width;
                                    }
                                }
                                else if(pno2.Equals("78")||pno2.Equals("76")) // applied to 782x, 784x, 787x, 788x, 766x, 762x
                                {
                                    //width and DB width may be swapped or missing in the catalog data
                                    var wst = double.IsNaN(part.Width)||part.Width<1;
                                    var wdb = double.IsNaN(part.DB_Width) ||part.DB_Width<1;

                                    // Fills a missing value from the other: Width 0 with DB_Width
                                    // 120 gives Width 120. Parts numbered 76 never take DB_Width
                                    // from Width.
                                    if (!double.IsNaN(part.DB_Width) && part.DB_Width > 1 && wst) 
                                    {
                                        //if width from Database is available and the width out of RS2020 not, use Widthfrom DB
                                        part.Width = part.DB_Width;
                                    }
                                    else if (!pno2.Equals("76") && !double.IsNaN(part.Width) && part.Width > 1 && wdb)
                                    {
                                        //if width from Database is not available and the width out of RS2020 is, take it from RS2020
                                        part.DB_Width = part.Width;
                                        
                                    }

                                    // Anything still below 1 in magnitude becomes NaN, so a zero
                                    // is not kept as a width.
                                    if (Math.Abs(part.Width)<1)
                                        part.Width = double.NaN;
                                    
                                    if (Math.Abs(part.DB_Width)<1)
                                        part.DB_Width = double.NaN;


                                }
                                else if (double.IsNaN(part.DB_Width) || part.DB_Width < 0.1)
                                    {
                                        // DB_Width takes the part's own Width if it is above 1,
                                        // else the support's WidthDB; only then is Width replaced
                                        // by the support's Width. Parts that already have a
                                        // DB_Width keep both values.
                                        part.DB_Width = part.Width>1? part.Width:WidthDB;
                                        part.Width = Width;

                                    }
                            }
                            else
                            {
                                // Parts without a width get NaN in both, but in RS_EN a part
                                // numbered 40 whose characters 7 to 9 read -GS or -GW keeps its
                                // previous Width.
                                var w = part.Width;
                                part.Width = double.NaN;
                                part.DB_Width = double.NaN;
                                if (Catalog == "RS_EN")
                                {
                                    if (part.PartNo.Substring(0, 2).Equals("40"))
                                    {
                                        if (part.PartNo.Length >= 9)
                                        {
                                            string PosDigit = part.PartNo.Substring(6, 3).ToUpperInvariant();
                                            if (PosDigit.Equals("-GS") || PosDigit.Equals("-GW"))
                                                part.Width = w;
                                        }
                                    }
                                }
                            }
                        }
                      
                    }
                    break;
            }

            // Runs last and for every catalog, including those skipped above.
            EvaluateAdditionalParamsForParts();
        }
    }
}
