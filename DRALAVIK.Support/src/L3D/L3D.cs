/*
 * Turns the text lines of an L3D file into a support object holding its header values, pipe data
 * and an ordered parts list. Scan resets all state, then feeds each line to ProcessLine, a small
 * state machine. Marker lines switch it between single-line tags, a global-info block and a
 * parts-list block. In the parts list, the first line fixes column positions that later rows are
 * cut by, and the support's properties gather the results. Once every line is read, subscribed
 * post-processing handlers adjust the support, and Report checks and logs it; ReaderRS adds two
 * such handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.Support.L3D
{
    /// <summary>
    /// Parses one L3DFile into a Support; the fields below are per-scan working state and are
    /// rebuilt by every Scan call, so one reader can be scanned again.
    /// </summary>
    internal class Reader : IReader
    {

        /// <summary>
        /// One parts-list column: its heading text, its position among the headings and the
        /// character span its values occupy in each data row.
        /// </summary>
        protected struct PartHeader
        {
            public int HeaderIndex;
            public string Heading;
            public int StartIdx;
            public int EndIdx;
        }

        /// <summary>
        /// Part details from a tag 014/410 row, stored in dicPartInfo and copied onto parts for
        /// files older than L3D 10.0, whose rows do not carry these columns.
        /// </summary>
        protected struct PartInfo
        {
            public int no;
            public string material;
            public double weight;
            public int qty;
            public string orderpartno;
            public string dimension;
            public string description;
        }

        public event Interface.EventHint Hint;
        public event Interface.EventLog Log;
        /// <summary>
        /// Raised once per Scan after the last line and before Report, with the filled support, so
        /// handlers can correct it before it is checked and logged.
        /// </summary>
        public event EventScanPostProcessing ScanPostProcessing;

        /// <summary>
        /// Columns in heading order; dicPartHeader maps a heading to its index here. A null
        /// dicPartHeader means the parts-list header line has not been seen yet in this scan.
        /// </summary>
        protected List<PartHeader> listPartHeader = null;
        protected Dictionary<string, int> dicPartHeader = null;
        /// <summary>
        /// Keyed by each space-separated token of a tag 012/400 line, valued with the token's order
        /// of arrival.
        /// </summary>
        protected Dictionary<string, int> dicHeader400 = null;
        /// <summary>
        /// Keyed by order part number as shortened in the 014/410 case, so ProcessPartsList can
        /// look parts up by their Type.
        /// </summary>
        protected Dictionary<string, PartInfo> dicPartInfo = null;

        /// <summary>
        /// Column shift for the 10.3.79 hanger-rack case; set to 2 while reading Qty and reset to 0
        /// at the start of every parts-list row.
        /// </summary>
        private int MoveOffset = 0;

        protected L3DFile file;
        protected Support support;

        /// <summary>
        /// Reader state
        /// </summary>
        protected enum State
        {

            /// <summary>
            /// Idle: scan of a single maskfile not started
            /// </summary>
            Idle,
            /// <summary>
            /// SingleLine state
            /// </summary>
            SingleLine,
            /// <summary>
            /// GlobalInfo state
            /// </summary>
            GlobalInfo,
            /// <summary>
            /// PartsList state
            /// </summary>
            PartsList
        }

        /// <summary>
        /// File reading state
        /// </summary>
        protected State state;

        /// <summary>
        /// File versions compared with file.L3D: from 10.0 the parts list is read by column
        /// positions, and from 10.3 it also has a WidthDB column.
        /// </summary>
        static readonly DRALAVIK.Support.Classes.Version version_10_0 = new DRALAVIK.Support.Classes.Version(10, 0);
        static readonly DRALAVIK.Support.Classes.Version version_10_3 = new DRALAVIK.Support.Classes.Version(10, 3);

        /// <summary>
        /// Initializes reader with and L3D object containing lines to read
        /// </summary>
        /// <param name="file"><see cref="L3DFile"/></param>
        public Reader(L3DFile file)
        {
            this.file = file;

            // A support built here is replaced at the start of every Scan, so anything set on it
            // before scanning is dropped.
            support = new Support(file.LICAD_VERSION, file.LICAD);
            state = State.Idle;
        }

        /// <summary>
        /// Implementation of the <see cref="IReader.Scan"/> method
        /// </summary>
        /// <returns>scan result</returns>
        public Interface.ISupport Scan()
        {
            // A new support per scan keeps the parts from one Scan out of the next.
            this.support = new Support(file.LICAD_VERSION, file.LICAD);
            this.state = State.SingleLine;

            // Nulling the column map makes the first row after a partslist start marker be read as
            // the header line again.
            listPartHeader = null;
            dicPartHeader = null;
            dicHeader400 = new Dictionary<string, int>();
            dicPartInfo = new Dictionary<string, PartInfo>();

            Log?.Invoke("====================================================================================================================");
            Log?.Invoke("== Scanning L3D file : '" + file.Filename + "'" );
            Log?.Invoke("====================================================================================================================");
            // Lines go through in file order; the state machine and the parts-list swaps both
            // depend on that order.
            foreach (string line in file.Content)
            {
                Log?.Invoke("Input line : '" + line + "'");
                ProcessLine(line);
            }

            // Handlers run before Report, so a correction they make shows up in the logged data.
            ScanPostProcessing?.Invoke(support);

            // Report throws when no parts were read, so Scan returns only a support with at least
            // one part.
            Report();

            Log?.Invoke("====================================================================================================================");
            Log?.Invoke("==                                             End of L3D scanning                                                ==");
            Log?.Invoke("====================================================================================================================");

            return support;
        }

        /// <summary>
        /// Read on every access from the current culture's formatting of 1.3, so a culture change
        /// takes effect at once.
        /// </summary>
        static char DecimalSeparator => GetDecimalSeparator();

        /// <summary>
        /// The other of '.' and ','; for example ',' when the culture writes 1,3.
        /// </summary>
        static char NotDecimalSeparator => DecimalSeparator == '.' ? ',' : '.';

        static char GetDecimalSeparator()
        {
            double testdouble = 1.3; // en France : 1,3
            string s = Convert.ToString(testdouble);
            // Index 1 is the character between the 1 and the 3 in the formatted text.
            return s[1];
        }

        #region conversion fct

        /// <summary>
        /// Drops the first character of an already trimmed tag value and trims again, so "xAB "
        /// gives "AB". An empty value makes Substring throw.
        /// </summary>
        static string ExtractL3DStringValue(string value)
        {
            value = value.Substring(1, value.Length - 1); //starts one char later
            return value.Trim();
        }



        /// <summary>
        /// Unlike ToInt this neither logs nor wraps a failure, so a bad value reaches the caller as
        /// the FormatException from Convert.
        /// </summary>
        static int ExtractL3DIntValue(string value)
        {
            return Convert.ToInt32(value);
        }

        double ExtractL3DDoubleValue(string value)
        {
            return ToDouble(value);
        }

        /// <summary>
        /// Converts a potentially decimal notation string to double
        /// </summary>
        /// <param name="s">string to convert</param>
        /// <returns>converted value</returns>
        private double ToDouble(string s)
        {
            try
            {
                // Replaces the other separator with the culture's one before parsing. Under a ','
                // culture "12.5" becomes "12,5" and parses as 12.5; under a '.' culture "12,5"
                // becomes "12.5".
                s = s.Replace(NotDecimalSeparator, DecimalSeparator);
                return Convert.ToDouble(s);

            }
            catch (Exception e)
            {
                string errMessage = $"cannot convert string \"{s}\" to double (decimal separator is '{DecimalSeparator}')";
                Log?.Invoke("ERROR: " + errMessage);
                // The error is logged first and then rethrown with the original exception inside,
                // so one bad number stops the whole scan.
                throw new Exception(errMessage, e);
            }
        }

        /// <summary>
        /// Converts a string with an integer value to int
        /// </summary>
        /// <param name="s">string to convert</param>
        /// <returns>converted value</returns>
        private int ToInt(string s)
        {
            try
            {
                // Convert.ToInt32 with the current culture; text like "1.0" does not parse and
                // ends up in the catch below.
                return Convert.ToInt32(s);
            }
            catch (Exception e)
            {
                string errMessage = $"cannot convert string \"{s}\" to integer";
                Log?.Invoke("ERROR: " + errMessage);
                throw new Exception(errMessage, e);
            }
        }
        #endregion

        #region getPart<Type> - fct
        /// <summary>
        /// Returns the text of one column of a parts-list row. From L3D 10.0 it slices the row at
        /// the span stored for head and leaves line unchanged. Older files have no column layout,
        /// so it takes the next whitespace-delimited token and removes it from line, which makes
        /// the order of calls the column order.
        /// </summary>
        private string GetPartString(ref string line, string head, string OrderPartNo = "")
        {
            if (version_10_0 <= file.L3D)
            {
                if (dicPartHeader?.ContainsKey(head) ?? false)
                {
                    PartHeader? d = listPartHeader?[dicPartHeader[head]];
                    int startIdx = d?.StartIdx ?? default;
                    int endIdx = d?.EndIdx ?? default;
                    if (10 == file.LICAD.major && 3 == file.LICAD.minor && 79 == file.LICAD.build && OrderPartNo.StartsWith("63") && OrderPartNo.Contains("-HD"))
                    { // version 10.3.79 introduced a bug : the "63...-HD" hanger rack is described one char later!
                        // If the Qty slice is not an integer, the row is taken as shifted. Qty is
                        // read before Weight, Material, Description and Dimension, so the offset
                        // is in place for those reads as well.
                        if (head.Equals("Qty") && !int.TryParse(line.Substring(startIdx, Math.Min(endIdx, line.Length) - startIdx).Trim(), out _))
                        {
                            MoveOffset = 2;
                        }
                        // Only these five columns move. Type, No, Typ and the geometry columns are
                        // still cut at their header positions.
                        if (head.Equals("Qty") || head.Equals("Weight") || head.Equals("Material") || head.Equals("Description") || head.Equals("Dimension"))
                        {
                            startIdx += MoveOffset;
                            endIdx += MoveOffset;
                        }
                    }
                    // EndIdx is clipped to the row length, so a row shorter than the header still
                    // yields its last column. For example, StartIdx 4, EndIdx 9 and the row "12
                    // 2010  1" give "2010".
                    return line.Substring(startIdx, Math.Min(endIdx, line.Length) - startIdx).Trim();
                }
                return "";
            }
            else
            { //prior to version 10.0
                // Example: line "2010 1 0" returns "2010" and leaves line as "1 0" for the next
                // call.
                line = line.Trim();
                int pos = line.IndexOf(" ", StringComparison.OrdinalIgnoreCase);
                if (0 <= pos)
                {
                    string ret = line.Substring(0, pos);
                    line = line.Substring(pos, line.Length - pos).Trim();
                    return ret;
                }
                else
                {
                    // With no space left the whole remainder is returned and line stays as it is,
                    // so any further call returns the same token again.
                    return line;
                }
            }
        }

        private double GetPartDouble(ref string line, string head, string OrderPartNo = "")
        {
            return ToDouble(GetPartString(ref line, head, OrderPartNo));
        }

        /// <summary>
        /// Same column rules as GetPartString; an empty or non-numeric slice throws from ToInt
        /// after logging.
        /// </summary>
        private int GetPartInt(ref string line, string head, string OrderPartNo = "")
        {
            return ToInt(GetPartString(ref line, head, OrderPartNo));
        }
        #endregion

        /// <summary>
        /// Processes a line of data
        /// </summary>
        /// <param name="value">string to store one L3D line</param>
        protected void ProcessLine(string line)
        {
            // Blank or whitespace-only lines are skipped in every state and never reach a handler.
            if (string.IsNullOrEmpty(line.Trim()))
            {
                return;
            }

            // Each marker is matched case-insensitively at line start, and block starts are
            // allowed only from SingleLine. So blocks cannot nest, and an end marker without its
            // matching start throws.
            if (line.StartsWith("$*         partslist start", StringComparison.OrdinalIgnoreCase))
            {
                if (state != State.SingleLine)
                {
                    throw new Exception("partslist start not expected");
                }
                state = State.PartsList;
                return;
            }

            if (line.StartsWith("$*         partslist end", StringComparison.OrdinalIgnoreCase))
            {
                if (state != State.PartsList)
                {
                    throw new Exception("partslist end not expected");
                }
                state = State.SingleLine;
                return;
            }

            if (line.StartsWith("$*         global info start", StringComparison.OrdinalIgnoreCase))
            {
                if (state != State.SingleLine)
                {
                    throw new Exception("global info start not expected");
                }
                state = State.GlobalInfo;
                return;
            }

            if (line.StartsWith("$*         global info end", StringComparison.OrdinalIgnoreCase))
            {
                if (state != State.GlobalInfo)
                {
                    throw new Exception("global info end not expected");
                }
                state = State.SingleLine;
                return;
            }

            // Idle has no case, so lines are dropped while the reader is idle. Scan always sets
            // SingleLine before the first line.
            switch (state)
            {
                case State.SingleLine: ProcessSingleLine(line); break;
                case State.GlobalInfo: ProcessGlobalInfo(line); break;
                case State.PartsList: ProcessPartsList(line); break;
            }
        }

        /// <summary>
        /// Processes a single data line of the L3D (starts with '$*     xxx:')
        /// </summary>
        /// <param name="value">string to store the not interpreted L3D single line </param>
        protected void ProcessSingleLine(string line)
        {
            // check if minimalistic format ok
            if (10 <= line.Length && line.Substring(0, 7).Equals("$*     ", StringComparison.OrdinalIgnoreCase))
            {
                // Columns 7 to 9 hold the tag. The length check of 10 guarantees those three
                // characters exist.
                string tag = line.Substring(7, 3);
                int pos = line.IndexOf(":", StringComparison.OrdinalIgnoreCase);
                // The value is everything after the first colon, trimmed. Without a colon, pos is
                // -1 and the whole line is used; "$*     003: A12" gives tag "003" and value
                // "A12".
                string value = line.Substring(pos + 1, line.Length - (pos + 1)).Trim();

                ProcessSingleLine(line, tag, value);
            }
        }

        /// <summary>
        /// Processes a single line of information from L3D
        /// </summary>
        /// <param name="value">L3D singleline data</param>
        protected virtual void ProcessSingleLine(string line, string tag, string value)
        {
            // Each known tag writes one support property. Several tags write the same property, so
            // the last such tag in the file wins. Unknown tags are ignored.
            switch (tag)
            {
                case "002": support.LicadDrwNo = ExtractL3DStringValue(value); break;

                case "003": support.HangerMarkNo = ExtractL3DStringValue(value); break;

                case "004": support.CustomerDrawingNumber = ExtractL3DStringValue(value); break;

                case "005": break;

                case "006": support.HotLoad = ExtractL3DDoubleValue(value); break;

                case "007": support.SpringRate = ExtractL3DDoubleValue(value); break;

                // Movement is rebuilt with one component replaced, so tags 008, 009 and 010 can
                // come in any order and keep each other's values.
                case "008": support.Pipe.Movement = new DRALAVIK.Support.Classes.Vector(ExtractL3DDoubleValue(value), support.Pipe.Movement.Y, support.Pipe.Movement.Z); break;

                case "009": support.Pipe.Movement = new DRALAVIK.Support.Classes.Vector(support.Pipe.Movement.X, ExtractL3DDoubleValue(value), support.Pipe.Movement.Z); break;

                case "010": support.Pipe.Movement = new DRALAVIK.Support.Classes.Vector(support.Pipe.Movement.X, support.Pipe.Movement.Y, ExtractL3DDoubleValue(value)); break;

                case "011": support.PresetPosition = ExtractL3DDoubleValue(value); break;

                // Tags 090, 104 and 205 also set ConfigurationNumber to 100, 200 and 300;
                // whichever of them comes last decides it.
                case "090": support.InputLoad = ExtractL3DDoubleValue(value); support.ConfigurationNumber = 100; break;

                case "091": support.HotLoad = ExtractL3DDoubleValue(value); break;

                case "092": support.ColdLoad = ExtractL3DDoubleValue(value); break;

                case "093": support.PresetLoad = ExtractL3DDoubleValue(value); break;

                case "094": support.HydroLoad = ExtractL3DDoubleValue(value); break;

                case "104": support.InputLoad = ExtractL3DDoubleValue(value); support.ConfigurationNumber = 200; break;

                case "105": support.ColdLoad = ExtractL3DDoubleValue(value); break;

                case "106": support.HotLoad = ExtractL3DDoubleValue(value); break;

                case "107": support.SpringRate = ExtractL3DDoubleValue(value); break;

                case "108": support.Pipe.Movement = new DRALAVIK.Support.Classes.Vector(ExtractL3DDoubleValue(value), support.Pipe.Movement.Y, support.Pipe.Movement.Z); break;

                case "109": support.Pipe.Movement = new DRALAVIK.Support.Classes.Vector(support.Pipe.Movement.X, ExtractL3DDoubleValue(value), support.Pipe.Movement.Z); break;

                case "110": support.Pipe.Movement = new DRALAVIK.Support.Classes.Vector(support.Pipe.Movement.X, support.Pipe.Movement.Y, ExtractL3DDoubleValue(value)); break;

                case "111": support.PresetPosition = ExtractL3DDoubleValue(value); break;

                case "112": support.Pipe.Diameter = ExtractL3DDoubleValue(value); break;

                case "113": support.Pipe.Insulation = ExtractL3DIntValue(value); break;

                case "114": support.Pipe.Temperature = ExtractL3DIntValue(value); break;

                case "115": support.WorkingRange = ExtractL3DDoubleValue(value); break;

                case "116": support.ForceDeviation = ExtractL3DIntValue(value); break;

                case "117": support.PresetLoad = ExtractL3DDoubleValue(value); break;

                case "205": support.DYN_LOAD_Hnormal = ExtractL3DDoubleValue(value); support.ConfigurationNumber = 300; break;

                case "206": support.DYN_LOAD_Hemergency = ExtractL3DDoubleValue(value); break;

                case "207": support.DYN_LOAD_Hfaulted = ExtractL3DDoubleValue(value); break;

                case "208": support.DYN_WEG_POS = ExtractL3DDoubleValue(value); break;

                case "209": support.DYN_WEG_NEG = ExtractL3DDoubleValue(value); break;

                case "212": support.Pipe.Diameter = ExtractL3DDoubleValue(value); break;

                case "213": support.Pipe.Insulation = ExtractL3DIntValue(value); break;

                case "214": support.Pipe.Temperature = ExtractL3DIntValue(value); break;

                case "215": support.WorkingRange = ExtractL3DDoubleValue(value); break;

                case "216": support.PresetPosition = ExtractL3DDoubleValue(value); break;

                case "012":
                case "400": // parteslist headers
                    // Splits the whole line, prefix included. "$*     400: No Type" stores "$*"→0,
                    // "400:"→1, "No"→2 and "Type"→3.
                    string[] headers = line.Split(' ');
                    foreach (string header in headers)
                    {
                        if (!header.Equals(""))
                        {
                            // Dictionary.Add throws on a repeated token, so the same word twice on
                            // such a line aborts the scan.
                            dicHeader400?.Add(header, dicHeader400.Count);
                        }
                    }
                    break;

                case "013":
                case "401": // parteslist data
                    break;

                case "014":
                case "410": // part info
                    // Fields are '|'-separated: number, order part number, description, dimension,
                    // quantity, weight and material. A missing or unparsable field falls back to 0
                    // or "" in its own catch instead of failing the row.
                    string[] tokens = line.Split('|');
                    PartInfo partInfo;
                    try
                    {
                        string s = tokens[0].Trim();
                        int len = s.Length;
                        int start = len - 2;
                        // The part number is the last two characters of the first field; "$*
                        // 410: 07" gives 7.
                        partInfo.no = Convert.ToInt32(s.Substring(start, len - start));
                    }
                    catch
                    { partInfo.no = 0; }
                    try { partInfo.orderpartno = tokens[1].Trim(); }
                    catch { partInfo.orderpartno = ""; }
                    try { partInfo.description = tokens[2].Trim(); }
                    catch { partInfo.description = ""; }
                    try { partInfo.dimension = tokens[3].Trim(); }
                    catch { partInfo.dimension = ""; }
                    try { partInfo.qty = Convert.ToInt32(tokens[4].Trim()); }
                    catch { partInfo.qty = 0; }
                    // Weight is parsed invariantly after turning ',' into '.', so "1,25" and
                    // "1.25" both give 1.25 whatever the culture.
                    try { partInfo.weight = System.Double.Parse(tokens[5].Trim().Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture); }
                    catch { partInfo.weight = 0; }
                    try { partInfo.material = tokens[6].Trim(); }
                    catch { partInfo.material = ""; }
                    // The key keeps the full order part number only when the text after its sixth
                    // character is exactly "-IP". "391234-IP" stays whole, while "301234" or
                    // "301234-XX" become "301234".
                    string k = partInfo.orderpartno;
                    if (!k.Substring(6, k.Length - 6).Equals("-IP"))
                    {
                        k = k.Substring(0, 6);
                    }
                    if (dicPartInfo != null)
                    {
                        // The first row for a key wins and later rows with the same key are not
                        // stored. They must still carry the same material, or the scan throws.
                        if (!dicPartInfo.ContainsKey(k))
                        {
                            dicPartInfo.Add(k, partInfo);
                        }
                        if (!dicPartInfo[k].material.Equals(partInfo.material))
                        {
                            throw new Exception("two identical parts differ in material");
                        }
                    }
                    break;
                case "Cat":
                    if (line.StartsWith("$*     Catalogue#:"))
                    {
                        // The value after "Catalogue#:" is an integer id mapped to a catalog kind.
                        // ReaderRS later replaces this kind from the part numbers.
                        support.CatalogKind = LICAD.Versions.CatalogKindFromId(Convert.ToInt32(value));
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Processes a GlobalInfo line of the L3D
        /// </summary>
        /// <param name="line">string to store one L3D GlobalInfo data line</param>
        protected void ProcessGlobalInfo(string line)
        {
            // The column-title line of the block is skipped; every other line is taken as values.
            if (line.StartsWith("Height ", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // Nine whitespace-separated values are expected: height, width and WidthDB as
            // integers, then X, X angle, Y, Y angle, Z and Z angle. Fewer values throw from the
            // array index.
            string[] values = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            support.Height = ToInt(values[0]);
            support.Width = ToInt(values[1]);
            support.WidthDB = ToInt(values[2]);

            // The cast holds because Support's constructor installs this file's Pipe subclass; the
            // same cast is made in Report.
            Pipe wp = (Pipe)support.Pipe;
            double x = ToDouble(values[3]);
            wp.Xangle = ToDouble(values[4]);
            double y = ToDouble(values[5]);
            wp.Yangle = ToDouble(values[6]);
            double z = ToDouble(values[7]);
            // Setting Zangle also rebuilds the pipe's orientation; see Pipe.Zangle.
            wp.Zangle = ToDouble(values[8]);

            wp.SetPosition(x, y, z);

            // The changed pipe is written back through the Support.Pipe setter.
            support.Pipe = wp;
        }

        /// <summary>
        /// Processes a parts list line of the L3D
        /// </summary>
        /// <param name="line">string to store one L3D partslist data line</param>
        protected void ProcessPartsList(string line)
        {
            // The first row of the first parts-list block is the header line. It is consumed here
            // and yields no part; the header stays in force for any later block in the same scan.
            if (dicPartHeader == null)
            {
                ScanPartHeader(line); return;
            }
            // Resets the hanger-rack shift so a shifted row does not affect the next one.
            MoveOffset = 0;
            Part part = new Part();

            // For pre-10.0 files these reads consume the row's tokens left to right, so their
            // order must match the file's columns.
            part.Type = GetPartString(ref line, "Type", "");
            part.Ori = GetPartInt(ref line, "Ori", "");
            part.Rot90 = GetPartInt(ref line, "Rot90", "");
            part.Ori_Bottom = GetPartInt(ref line, "Ori_Bottom", "");
            part.E_Dim = GetPartDouble(ref line, "E_DIM", "");
            part.PipeDiameter = GetPartDouble(ref line, "Pipe", "");
            part.Width = GetPartDouble(ref line, "Width", "");

            double xCoor = GetPartDouble(ref line, "X-Value", "");
            double yCoor = GetPartDouble(ref line, "Y-Value", "");
            double zCoor = GetPartDouble(ref line, "Z-Value", "");

            part.Position = new DRALAVIK.Support.Classes.Point(xCoor, yCoor, zCoor);

            part.Offset3DFromPipeCenter = null;

            part.TopCon = GetPartInt(ref line, "Top-Con", "");

            // From 10.0 the row carries its own part details. Older files take them from the
            // 014/410 rows kept in dicPartInfo, matched on part.Type; a part without a match keeps
            // the defaults.
            if (version_10_0 <= file.L3D)
            {
                part.No = GetPartInt(ref line, "No", "");
                // Typ must be read before Qty and the later fields, because its setter fills
                // OrderPartNo, which the 10.3.79 hanger-rack check in GetPartString examines.
                part.Typ = GetPartString(ref line, "Typ", "");
                part.Qty = GetPartInt(ref line, "Qty", part.OrderPartNo);
                part.Weight = GetPartDouble(ref line, "Weight", part.OrderPartNo);
                part.Material = GetPartString(ref line, "Material", part.OrderPartNo);
                part.Description = GetPartString(ref line, "Description", part.OrderPartNo);
                part.Dimension = GetPartString(ref line, "Dimension", part.OrderPartNo);
            }
            else
            {
                if ( dicPartInfo?.ContainsKey(part.Type) ?? false )
                {
                    part.No = dicPartInfo[part.Type].no;
                    part.Typ = dicPartInfo[part.Type].orderpartno;
                    part.Qty = dicPartInfo[part.Type].qty;
                    part.Material = dicPartInfo[part.Type].material;
                    part.Description = dicPartInfo[part.Type].description;
                    part.Dimension = dicPartInfo[part.Type].dimension;
                }
            }
            if (version_10_3 <= file.L3D)
            {
                part.DB_Width = GetPartDouble(ref line, "WidthDB", "");
            }
            else
            {
                // NaN marks files without a WidthDB column; Report logs it as such.
                part.DB_Width = double.NaN;
            }

            // Every part starts with BotCon 1; the rules below clear it for specific neighbours.
            part.BotCon = 1;

            // The part is appended first, so the checks below can inspect it together with the one
            // before it.
            List<IPart> parts = support.PartList;
            parts.Add(part);

            //** swap the sliding plate and the assigned connection dummy part. This is necessary in order
            //** that the connection dummies are assigned properly to the correct components.
            if (part.Type.Substring(0, 2) == "20" & part.Type.Substring(3, 1) == "9")       //   verify that part is a dummy part
            {
                // The swap happens only when a dummy (fourth character "9") follows a part of the
                // same "20" family that is not a dummy.
                Part previous = (Part)parts[parts.Count - 2];
                if (previous.PartNo.Substring(0, 2) == "20" & previous.PartNo.Substring(3, 1) != "9")
                {
                    SwapLastParts(ref parts);
                }
            }

            // A "33" part right after a "30" part gets BotCon 0.
            if (parts[parts.Count - 1].PartNo.Substring(0, 2) == "33" &&
                     parts[parts.Count - 2].PartNo.Substring(0, 2) == "30")
            {

                Part part33 = (Part)parts[parts.Count - 1];
                part33.BotCon = 0;
                parts[parts.Count - 1] = part33;
            }
            // Two consecutive "27" parts swap places and positions. Unlike SwapLastParts, their
            // Ori values stay as they are.
            if (parts[parts.Count - 1].PartNo.Substring(0, 2) == "27" &&
                     parts[parts.Count - 2].PartNo.Substring(0, 2) == "27")
            {

                Part part27a = (Part)parts[parts.Count - 1];    // the sliding plate
                Part part27b = (Part)parts[parts.Count - 2];    // the dummy plate for avoding high reaction loads
                // Example: 27b at Z 50 and 27a at Z 80 with E_Dim 10 end as 27a at Z 50 and 27b at
                // Z 60, with 27a now first.
                part27a.PositionZ = part27b.Position.Z;
                part27b.PositionZ = part27a.Position.Z + part27a.E_Dim;
                part27a.BotCon = 0;
                parts[parts.Count - 2] = part27a;
                parts[parts.Count - 1] = part27b;
            }

            // The list is written back through the PartList setter after the swaps.
            support.PartList = parts;
        }


        /// <summary>
        /// scans and memorizes partslist header infos positions and names
        /// </summary>
        /// <param name="DataLine">the partslist header line with the names after $*     400:</param>
        protected void ScanPartHeader(string DataLine)
        {
            // Called once per parts-list section start. Column spans come from where each heading
            // begins in the header line, so data rows must line up under the headings.
            listPartHeader = new List<PartHeader>();
            dicPartHeader = new Dictionary<string, int>();
            // Each run of non-blank characters is one heading, so headings such as "X-Value" and
            // "Top-Con" stay whole.
            string strPattern = @"\b(\S+)\b";
            System.Text.RegularExpressions.MatchCollection headings = System.Text.RegularExpressions.Regex.Matches(DataLine, strPattern, System.Text.RegularExpressions.RegexOptions.Compiled);
            for (int i = 0; i <= headings.Count - 1; i++)
            {
                PartHeader part;
                part = default(PartHeader);
                string h = headings[i].Value;
                part.Heading = h;
                // Example: headings "No", "Type" and "Qty" starting at 0, 4 and 10 on a
                // 13-character line get spans 0–3, 4–9 and 10–13.
                part.StartIdx = headings[i].Index;
                if (i < headings.Count - 1)
                {
                    part.EndIdx = headings[i + 1].Index - 1;
                }
                else
                {
                    // The last column runs to the end of the header line; GetPartString clips this
                    // to each row's length.
                    part.EndIdx = DataLine.Length;
                }
                part.HeaderIndex = i;
                listPartHeader.Add(part);
                // A repeated heading makes Dictionary.Add throw.
                dicPartHeader.Add(h, i);
            }
        }


        #region reporting

        /// <summary>
        /// Report scan results in case of error
        /// </summary>
        protected void Report()
        {
            // The hint is raised before the exception, so a subscriber learns the reason even if
            // the caller catches the exception.
            if (support.PartList.Count < 1)
            {
                Hint?.Invoke(Interface.Hint.StopNoPartsFound);
                throw new Exception("No parts found: aborting");
            }

            Pipe pipe = (Pipe)support.Pipe;

            // The table is built only when a log handler is attached.
            if (Log != null)
            {

                Log?.Invoke("");
                Log?.Invoke("***************************************************************************************************************************");
                Log?.Invoke("");
                Log?.Invoke("Support data");
                Log?.Invoke("============");
                Log?.Invoke("");
                Log?.Invoke("Catalog       : " + support.Catalog);
                Log?.Invoke("CatalogKind   : " + support.CatalogKind);
                Log?.Invoke("");
                Log?.Invoke("");
                Log?.Invoke("Height        : " + support.Height.ToString());
                Log?.Invoke("Width         : " + support.Width.ToString());
                Log?.Invoke("WidthDB       : " + support.WidthDB.ToString());
                Log?.Invoke("Xcoor         : " + support.Pipe.X.ToString());
                Log?.Invoke("Xangle        : " + pipe.Xangle.ToString());
                Log?.Invoke("Ycoor         : " + support.Pipe.Y.ToString());
                Log?.Invoke("Yangle        : " + pipe.Yangle.ToString());
                Log?.Invoke("Zcoor         : " + support.Pipe.Z.ToString());
                Log?.Invoke("Zangle        : " + pipe.Zangle.ToString());
                Log?.Invoke("HangerMarkNo  : " + support.HangerMarkNo);
                Log?.Invoke("LICAD drw n°  : " + support.LicadDrwNo);

                Log?.Invoke("");
                Log?.Invoke("Alignment     : " + support.Alignment.ToString());

                Log?.Invoke("====================================================================================================================================================================================================================");
                Log?.Invoke("==                                                                                               part list                                                                                                        ==");
                Log?.Invoke("====================================================================================================================================================================================================================");

                // Fixed widths keep the heading row and every part row in aligned columns;
                // negative widths left-align the text fields.
                string strFormat = "{0,4} {1,-12} {2,-16} {3,3} {4,5} {5,10} {6,8} {7,5} {8,9} {9,9} {10,9} {11,9} {12,9} {13,6} {14,-20} {15,3} {16,12} {17,-30} {18,-30}";
                Log?.Invoke(string.Format(strFormat, "No", "PartNumber", "OrderPartNo", "Ori", "Rot90", "Ori_Bottom", "Edim", "Pipe", "Width", "WidthDB", "Xoff", "Yoff", "Zoff", "TopCon", "Material", "Qty", "Weight", "Description", "Dimension"));

                // Cast to Part because No, Qty and the other columns exist only on this file's
                // Part class.
                foreach (Part p in support.PartList.Cast<Part>())
                {
                    Log?.Invoke(string.Format(strFormat,
                                p.No, p.PartNo, p.OrderPartNo, p.Ori, p.Rot90, p.Ori_Bottom, p.E_Dim, p.PipeDiameter, p.Width, p.DB_Width,
                                p.Position.X, p.Position.Y, p.Position.Z, p.TopCon, p.Material, p.Qty, p.Weight, p.Description, p.Dimension
                                ));
                }
            }
        }
        #endregion

        /// <summary>
        /// Swaps the last two parts in the list. Their Z positions are restacked so the part moved
        /// down starts where the lower one was, and the other part sits on top of it.
        /// </summary>
        protected static void SwapLastParts(ref List<IPart> parts)
        {
            // swap two lastly entered parts in order that the high supporting structure comes after the sliding plate
            // you won't find this type description neither in L3D nor in LSW maskfiles. But you find a hint
            // in the parameter structure 29. This structure defines two parts: a dummy structure (type 27) with
            // elevation = 0 and the sliding plate (type 27) with a possible insulation shimm.

            Part partHi = (Part)(parts[parts.Count - 1]);
            Part partLo = (Part)(parts[parts.Count - 2]);

            // -Ori + 1 maps 0 to 1 and 1 to 0.
            partHi.Ori = -partHi.Ori + 1;
            // The upper part now takes the lower part's old Z. The next assignment reads this new
            // value.
            partHi.PositionZ = partLo.Position.Z;

            partLo.Ori = -partLo.Ori + 1;
            // Example: lower part at Z 100, upper at Z 150 with E_Dim 20; afterwards the upper
            // part is at Z 100 and the lower one at Z 120 with BotCon 0.
            partLo.PositionZ = partHi.Position.Z + partHi.E_Dim;
            partLo.BotCon = 0;

            // The former upper part takes the second-to-last slot and the former lower part
            // becomes last.
            parts[parts.Count - 2] = partHi;
            parts[parts.Count - 1] = partLo;
        }
    }

    /// <summary>
    /// Reader with two post-scan corrections: catalog kind from part numbers, then the signs of
    /// E_Dim values and the height.
    /// </summary>
    internal class ReaderRS : Reader
    {
        public ReaderRS(L3DFile file) : base(file)
        {
            // Handlers run in subscription order, so E_Dim is corrected after the catalog kind is
            // set.
            this.ScanPostProcessing += SetCatalogKindFromPartNo;
            this.ScanPostProcessing += CorrectEDimAndHeightKonf29;
        }

        /// <summary>
        /// Keeps the base tag handling as it is.
        /// </summary>
        protected override void ProcessSingleLine(string line, string tag, string value)
        {
            base.ProcessSingleLine(line, tag, value);
        }

        /// <summary>
        /// Sets CatalogKind to "RS" or "RN" from the first part whose number prefix is listed.
        /// Parts with unlisted prefixes are skipped, and if no part matches the kind is left as "".
        /// </summary>
        private void SetCatalogKindFromPartNo(DRALAVIK.Support.Classes.Support support)
        {
            // Clearing first discards the kind set from a Catalogue# tag, and lets the empty check
            // below stop the loop at the first decisive part.
            support.CatalogKind = "";
            List<IPart> pList = support.PartList;
            foreach (DRALAVIK.Support.Classes.IPartInternal part in pList.Cast<DRALAVIK.Support.Classes.IPartInternal>())
            {

                switch (part.PartNo.Substring(0, 1))
                {
                    case "1":
                    case "2":
                    case "6":
                        // Digit characters compare in numeric order. For example "2012600" has '6'
                        // at index 4, which is not below '5', so the kind is "RN".
                        if (part.PartNo[4] < '5')
                        {
                            support.CatalogKind = "RS";
                        }
                        else
                        {
                            support.CatalogKind = "RN";
                        }
                        break;
                    case "4":
                        if (part.PartNo[4] < '6')
                        {
                            support.CatalogKind = "RS";
                        }
                        else
                        {
                            support.CatalogKind = "RN";
                        }
                        break;
                    case "5":
                        support.CatalogKind = "RS";
                        break;
                    default:
                        // The two-character prefixes differ in which index is checked and where
                        // the limit lies: index 5 for "39", limit '8' for "71" and '6' for "77".
                        // An unlisted prefix leaves the kind "".
                        switch (part.PartNo.Substring(0, 2))
                        {
                            case "30":
                            case "31":
                            case "32":
                            case "33":
                            case "35":
                            case "36":
                            case "37":
                            case "72":
                            case "73":
                            case "74":
                            case "75":
                            case "76":
                            case "78":
                            case "79":
                                if (part.PartNo[4] < '5')
                                    support.CatalogKind = "RS";
                                else
                                    support.CatalogKind = "RN";
                                break;
                            case "39":
                                if (part.PartNo[5] < '5')
                                    support.CatalogKind = "RS";
                                else
                                    support.CatalogKind = "RN";
                                break;
                            case "71":
                                if (part.PartNo[4] < '8')
                                    support.CatalogKind = "RS";
                                else
                                    support.CatalogKind = "RN";
                                break;
                            case "77":
                                if (part.PartNo[4] < '6')
                                    support.CatalogKind = "RS";
                                else
                                    support.CatalogKind = "RN";
                                break;
                        }
                        break;
                }

                // The first part that yields a kind ends the search; the parts after it are not
                // examined.
                if (!support.CatalogKind.Equals(""))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Makes the E_Dim of every "29" part negative and sums all E_Dim values. A negative
        /// support height that differs from that sum is replaced by it.
        /// </summary>
        private void CorrectEDimAndHeightKonf29(DRALAVIK.Support.Classes.Support support)
        {
            double totE_dim = 0;
            foreach (DRALAVIK.Support.Classes.IPartInternal part in support.PartList.Cast<DRALAVIK.Support.Classes.IPartInternal>())
            {
                // Only positive values are negated, so an E_Dim that is already negative or 0
                // stays as it is.
                if (part.PartNo.StartsWith("29") && part.E_Dim > 0d)
                {
                    Part p = (Part)part;
                    p.E_Dim = -p.E_Dim;
                }
                // Part is a class, so this read sees the value just negated. For example, E_Dims
                // -200 and a "29" part's 40 sum to -240.
                totE_dim += part.E_Dim;
            }

            // A height of 0 or more is left alone; only a negative height that differs from the
            // sum, such as -230 against -240, is replaced.
            if (support.Height < 0 && support.Height != totE_dim)
            {
                // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                // number.
                support.Height = System.Convert.ToInt32(totE_dim);
            }
        }
    }

    /// <summary>
    /// Converts angles between degrees and radians.
    /// </summary>
    internal static class NumericExtensions
    {
        /// <summary>
        /// Converts angle from DEGREE to RADIAN
        /// </summary>
        /// <param name="angle"> Angle in DEGREE</param>
        /// <returns>Angle in RADIAN</returns>
        public static double DegreeToRadian(this double angle)
        {
            // Example: 180 gives π and 90 gives π/2.
            return Math.PI / 180.0 * angle;
        }

        /// <summary>
        /// Converts angle from RADIAN to DEGREE
        /// </summary>
        /// <param name="angle"> Angle in RADIAN</param>
        /// <returns>Angle in DEGREE</returns>
        public static double RadianToDegree(this double angle)
        {
            // Inverse of DegreeToRadian: π gives 180.
            return angle / (Math.PI / 180.0);
        }
    }

    /// <summary>
    /// Pipe that also keeps the angles read from the global-info block; Zangle additionally sets
    /// the orientation.
    /// </summary>
    internal class Pipe : DRALAVIK.Support.Classes.Pipe
    {
        internal Pipe(double diameter, DRALAVIK.Support.Classes.Point center, DRALAVIK.Support.Classes.CoorSys ori) : base(diameter, center, ori)
        {
        }

        /// <summary>
        /// Only stored and logged; unlike Zangle, setting it changes no orientation.
        /// </summary>
        internal double Xangle { get; set; }
        internal double Yangle { get; set; }
        /// <summary>
        /// Hides the base Zangle. Reading returns the base value, while writing a value in degrees
        /// replaces Orientation with a frame rotated about the global Z axis.
        /// </summary>
        internal new double Zangle
        {
            get { return base.Zangle; }

            set
            {

                // Degrees to radians, then the unit vector at that angle in the XY plane; 90 gives
                // roughly (0, 1, 0).
                double z = NumericExtensions.DegreeToRadian(value);
                double x = Math.Cos(z);
                double y = Math.Sin(z);

                DRALAVIK.Support.Classes.Vector vx = new DRALAVIK.Support.Classes.Vector(x, y, 0);
                DRALAVIK.Support.Interface.IVector vz = DRALAVIK.Support.Classes.Vector.ZAxis;
                // The Y axis is derived from Z and X, so the three axes stay perpendicular for any
                // angle.
                DRALAVIK.Support.Interface.IVector vy = vz.Cross(vx);
                this.Orientation = new DRALAVIK.Support.Classes.CoorSys(vx, vy, vz);
            }
        }

        /// <summary>
        /// Sets the three coordinates in one call.
        /// </summary>
        internal void SetPosition(double x, double y, double z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }
    }

    /// <summary>
    /// Part with parsing helpers: Type and Typ route values into PartNo and OrderPartNo, and
    /// PositionZ changes only the height of Position.
    /// </summary>
    internal class Part : DRALAVIK.Support.Classes.Part, DRALAVIK.Support.Classes.IPartInternal
    {
        /// <summary>
        /// Sets Part.Type as alias of Part.PartNo
        /// </summary>
        internal string Type
        {
            get
            {
                return _type;
            }
            // Setting Type also sets PartNo, so the swap and catalog rules, which read PartNo, see
            // the row's type.
            set
            {
                this.PartNo = value;
                _type = value;
            }
        }

        private string _type = "";

        /// <summary>
        /// Write-only. An empty value changes nothing; any other value sets OrderPartNo, and a
        /// value starting with "39" also replaces PartNo.
        /// </summary>
        internal string Typ
        {

            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    this.OrderPartNo = value;
                    // For "39" parts the full order number, such as "391234-IP", becomes the part
                    // number in place of the Type value.
                    if (value.Substring(0, 2).Equals("39"))
                    { // 39.....-IP
                        this.PartNo = value;
                    }
                }
            }
        }

        /// <summary>
        /// Filled from a parts-list column or from dicPartInfo; Report logs it.
        /// </summary>
        internal int Qty { get; set; }


        public Part() : base() { }

        internal double PositionZ
        {
            set
            {
                // Replaces Position with a new point that keeps X and Y, so callers can move a
                // part vertically only.
                this.Position = new DRALAVIK.Support.Classes.Point(this.Position.X, this.Position.Y, value);
            }
            get
            {
                return this.Position.Z;
            }
        }

    }

    /// <summary>
    /// Support whose pipe is this file's Pipe subclass, which the Pipe casts in Reader rely on.
    /// </summary>
    internal class Support : DRALAVIK.Support.Classes.Support
    {
        internal Support() : base()
        {
            // Starts with diameter 0 at the origin; global-info and single-line tags fill in the
            // real values later.
            this.Pipe = new Pipe(0, DRALAVIK.Support.Classes.Point.Origin, new DRALAVIK.Support.Classes.CoorSys());
        }
        internal Support(string lVersion, DRALAVIK.Support.Classes.Version licadVersion) : this()
        {
            // The catalog name is looked up from the file's version string, and the LICAD version
            // is kept for the 10.3.79 check.
            this.Catalog = LICAD.Versions.CatalogName4Licad(lVersion);
            this.LicadVersionNumber = licadVersion;
        }
    }

}
