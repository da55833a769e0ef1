/*
 * Parses the lines of an L3DFile into an L3D Support object with its pipe and part list. Scan
 * resets all per-scan state and feeds each line to ProcessLine, a state machine switched by the
 * "partslist" and "global info" start and end markers. After the loop, Scan raises
 * ScanPostProcessing with the built support and calls Report, which logs a summary and throws when
 * no part was read. Outside the blocks, tagged "$*" records fill single support values and a
 * part-info table. Inside the parts list, the first line defines the column bounds, and each later
 * line becomes one part, cut by column from L3D 10.0 on and by whitespace tokens before that.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using DRALAVIK.LICAD;
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;

using VersionClass = DRALAVIK.Support.Classes.Version;
using PartClass = DRALAVIK.Support.L3D.Part;
using PointClass = DRALAVIK.Support.Classes.Point;
using PipeClass = DRALAVIK.Support.L3D.Pipe;
using VectorClass = DRALAVIK.Support.Classes.Vector;
using SupportClass = DRALAVIK.Support.L3D.Support;

namespace DRALAVIK.Support.L3D
{
    /** \addtogroup LITBL_3DData
    * @{
    */

    internal class Reader : IReader
    {
        public event EventHint? Hint;
        public event EventLog? Log;

        public event EventScanPostProcessing? ScanPostProcessing;

        protected L3DFile file;
        /// <summary>
        /// Replaced at the start of every Scan, so the instance made by the constructor is never
        /// the one returned.
        /// </summary>
        protected SupportClass support;

        /// <summary>
        /// Idle holds only before the first Scan. Scan starts at SingleLine, and the markers move
        /// the state from SingleLine to GlobalInfo or PartsList and back, never directly between
        /// the two blocks.
        /// </summary>
        protected enum State { Idle, SingleLine, GlobalInfo, PartsList }
        protected State state;

        /// <summary>
        /// Column of one parts-list heading. StartIdx is where the heading text starts, and EndIdx
        /// is one before the next heading starts, or the line length for the last heading.
        /// GetPartString uses these as substring bounds in data lines.
        /// </summary>
        protected struct PartHeader
        {
            public int HeaderIndex;
            public string? Heading;
            public int StartIdx;
            public int EndIdx;
        }
        /// <summary>
        /// Both stay null until the first parts-list line arrives. dicPartHeader maps a heading's
        /// text to its index in listPartHeader.
        /// </summary>
        protected List<PartHeader>? listPartHeader = null;
        protected Dictionary<string, int>? dicPartHeader = null;

        /// <summary>
        /// One row of a 014/410 part record. ProcessPartsList uses these rows for L3D versions
        /// below 10.0, where part lines lack these columns.
        /// </summary>
        protected struct PartInfo
        {
            public int no;
            public string? material;
            public double weight;
            public int qty;
            public string? orderpartno;
            public string? dimension;
            public string? description;
        }
        /// <summary>
        /// dicHeader400 numbers each token of a 012/400 header line by order of appearance.
        /// dicPartInfo holds PartInfo rows keyed as built in the 014/410 case.
        /// </summary>
        protected Dictionary<string, int>? dicHeader400 = null;
        protected Dictionary<string, PartInfo>? dicPartInfo = null;

        /// <summary>
        /// Column shift for the remaining fields of the current part line in the special LICAD
        /// build case. ProcessPartsList resets it to 0 for each line, and GetPartString's Qty check
        /// may set it to 2.
        /// </summary>
        private int MoveOffset = 0;


        public Reader(L3DFile file)
        {
            this.file = file;
            support = new SupportClass(file.LICAD_VERSION, file.LICAD);
            state = State.Idle;
        }

        /// <summary>
        /// Scan may be called again; each call starts from a new support, fresh lookup tables and
        /// the SingleLine state. Exceptions from ProcessLine, post-processing or Report leave Scan
        /// without the closing log lines.
        /// </summary>
        public ISupport Scan()
        {
            support = new SupportClass(file.LICAD_VERSION, file.LICAD);
            state = State.SingleLine;
            listPartHeader = null;
            dicPartHeader = null;
            dicHeader400 = new Dictionary<string, int>();
            dicPartInfo = new Dictionary<string, PartInfo>();

            Log?.Invoke("====================================================================================================================");
            Log?.Invoke("== Scanning L3D file : '" + file.Filename + "'");
            Log?.Invoke("====================================================================================================================");

            foreach (string line in file.Content)
            {
                Log?.Invoke("Input line : '" + line + "'");
                ProcessLine(line);
            }

            ScanPostProcessing?.Invoke(support);

            Report();

            Log?.Invoke("====================================================================================================================");
            Log?.Invoke("==                                             End of L3D scanning                                                ==");
            Log?.Invoke("====================================================================================================================");

            return support;
        }

        /// <summary>
        /// Taken from the current culture by formatting 1.3 and reading index 1: "1.3" gives '.',
        /// and "1,3" gives ','. It is recomputed on every access.
        /// </summary>
        static char DecimalSeparator { get => GetDecimalSeparator(); }

        static char NotDecimalSeparator { get => DecimalSeparator == '.' ? ',' : '.'; }

        static char GetDecimalSeparator()
        {
            double a = 1.3;
            string s1 = Convert.ToString(a);
            return s1[1];
        }

        /// <summary>
        /// Drops the first character of the already trimmed value and trims the rest; for example,
        /// "X123 " gives "123".
        /// </summary>
        static string ExtractL3DStringValue(string value)
        {
            return value.Substring(1).Trim();
        }

        /// <summary>
        /// Unlike ToInt, a failed conversion here throws Convert's own exception without logging.
        /// </summary>
        static int ExtractL3DIntValue(string value)
        {
            return Convert.ToInt32(value);
        }

        double ExtractL3DDoubleValue(string value)
        {
            return ToDouble(value);
        }

        double ToDouble(string s) // can also be a .Replace("," => ".")
        {
            try
            {
                s = s.Replace(NotDecimalSeparator, DecimalSeparator);
                return Convert.ToDouble(s);
            }
            catch (Exception e)
            {
                string mesg = $"cannot convert string \"{s}\" to double (decimal separator is '{DecimalSeparator}')";
                Log?.Invoke("ERROR: " + mesg);
                throw new Exception(mesg, e);
            }
        }

        int ToInt(string s)
        {
            try
            {
                return Convert.ToInt32(s);
            }
            catch (Exception e)
            {
                string mesg = "cannot convert string \"" + s + "\" to integer";
                Log?.Invoke("ERROR: " + mesg);
                throw new Exception(mesg, e);
            }
        }

        /// <summary>
        /// Thresholds compared against file.L3D: from 10.0 on, part lines are cut by columns, and
        /// from 10.3 on, a WidthDB column is read.
        /// </summary>
        readonly static VersionClass version_10_0 = new VersionClass(10, 0);
        readonly static VersionClass version_10_3 = new VersionClass(10, 3);

        /// <summary>
        /// From L3D 10.0 on, returns the trimmed text between the heading's column bounds, clipped
        /// at the line end, and leaves line unchanged; a heading missing from the header line gives
        /// "". Before 10.0, head is ignored and the next whitespace token is removed from the front
        /// of line, so callers must request fields in file column order.
        /// </summary>
        string GetPartString(ref string line, string? head, string OrderPartNo = "")
        {
            if (version_10_0 <= file.L3D)
            {
                if (dicPartHeader!.ContainsKey(head!))
                {
                    PartHeader ph = listPartHeader![dicPartHeader[head]];
                    int hstart = ph.StartIdx;
                    int hend = ph.EndIdx;

                    // For this one LICAD build, parts whose order part number starts with "63" and
                    // contains "-HD" may have their later columns shifted. If the Qty column does
                    // not parse as an integer, MoveOffset becomes 2, and Qty, Weight, Material,
                    // Description and Dimension are all read two characters further right for the
                    // rest of this line.
                    if (file.LICAD.major == 10 && file.LICAD.minor == 3 && file.LICAD.build == 79)
                    {
                        if (OrderPartNo.StartsWith("63") && OrderPartNo.Contains("-HD"))
                        {
                            if (head!.Equals("Qty"))
                            {
                                int hlen = Math.Min(hend, line.Length);
                                string s = line.Substring(hstart, hlen - hstart).Trim();

                                if (!int.TryParse(s, out _))
                                {
                                    MoveOffset = 2;
                                }
                            }

                            if (head!.Equals("Qty")
                                || head.Equals("Weight")
                                || head.Equals("Material")
                                || head.Equals("Description")
                                || head.Equals("Dimension")
                                )
                            {
                                hstart += MoveOffset;
                                hend += MoveOffset;
                            }
                        }
                    }

                    // Clips at the line end for short lines; for example, StartIdx 40, EndIdx 47
                    // and line length 44 give Substring(40, 4).
                    int len = Math.Min(hend, line.Length);
                    return line.Substring(hstart, len - hstart).Trim();
                }
                else return "";
            }
            else
            {
                // Pre-10.0 token mode: the line "A 12 3" returns "A" and leaves "12 3" in line.
                // When no space remains, the whole rest is returned and line is left as it is.
                line = line.Trim();
                int n = line.IndexOf(" ", StringComparison.OrdinalIgnoreCase);
                if (0 <= n)
                {
                    string s = line.Substring(0, n);
                    line = line.Substring(n).Trim();
                    return s;
                }
                else
                {
                    return line;
                }
            }
        }

        double GetPartDouble(ref string line, string head, string OrderPartNo = "")
        {
            return ToDouble(GetPartString(ref line, head, OrderPartNo));
        }

        /// <summary>
        /// Goes through ToInt, so a column that is empty or not an integer is logged and throws.
        /// </summary>
        int GetPartInt(ref string line, string head, string OrderPartNo = "")
        {
            return ToInt(GetPartString(ref line, head, OrderPartNo));
        }


        /// <summary>
        /// Blank lines are skipped. The four block markers are checked before dispatch, so marker
        /// lines never reach the record handlers. A marker that arrives in the wrong state throws
        /// and aborts the whole scan of the file.
        /// </summary>
        protected void ProcessLine(string line)
        {
            if (string.IsNullOrEmpty(line.Trim()))
                return;

            if (line.StartsWith("$*         partslist start", StringComparison.OrdinalIgnoreCase))
            {
                if (!(state == State.SingleLine)) throw new Exception("partslist start not expected");
                state = State.PartsList;
            }
            else if (line.StartsWith("$*         partslist end", StringComparison.OrdinalIgnoreCase))
            {
                if (!(state == State.PartsList)) throw new Exception("partslist end not expected");
                state = State.SingleLine;
            }

            else if (line.StartsWith("$*         global info start", StringComparison.OrdinalIgnoreCase))
            {
                if (!(state == State.SingleLine)) throw new Exception("global info start not expected");
                state = State.GlobalInfo;
            }
            else if (line.StartsWith("$*         global info end", StringComparison.OrdinalIgnoreCase))
            {
                if (!(state == State.GlobalInfo)) throw new Exception("global info end not expected");
                state = State.SingleLine;
            }

            else
            {
                switch (state)
                {
                    case State.SingleLine:
                        ProcessSingleLine(line);
                        break;

                    case State.GlobalInfo:
                        ProcessGlobalInfo(line);
                        break;

                    case State.PartsList:
                        ProcessPartsList(line);
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// value is the text after the first colon, trimmed. With no colon, IndexOf gives -1, so
        /// value is the whole trimmed line.
        /// </summary>
        protected void ProcessSingleLine(string line)
        {
            if ((10 <= line.Length) && (line.Substring(0, 7).Equals("$*     ", StringComparison.OrdinalIgnoreCase)))
            {
                string tag = line.Substring(7, 3);
                int idx_dp = line.IndexOf(":", StringComparison.OrdinalIgnoreCase);
                string value = line.Substring(idx_dp + 1).Trim();

                ProcessSingleLine(line, tag, value);
            }
        }

        /// <summary>
        /// Each case sets one support field, and a later record overwrites an earlier one; for
        /// example, 006, 091 and 106 all write HotLoad, so the last of them in the file wins.
        /// ConfigurationNumber is set to 100, 200 or 300 by 090, 104 or 205, so it reflects the
        /// last of those seen.
        /// </summary>
        protected virtual void ProcessSingleLine(string line, string tag, string value)
        {
            switch (tag)
            {
                //RECORD 2 Project number
                case "002":
                    support.LicadDrwNo = ExtractL3DStringValue(value);
                    break;

                //RECORD 3 Hanger mark number
                case "003":
                    support.HangerMarkNo = ExtractL3DStringValue(value);
                    break;

                //RECORD Customer drawing number
                case "004":
                    support.CustomerDrawingNumber = ExtractL3DStringValue(value);
                    break;

                //RECORD 5 DRALAVIK Support Selection Program Version

                //RECORD 6 Hot load H (for CS or VC)
                case "006":
                    support.HotLoad = ExtractL3DDoubleValue(value);
                    break;

                //RECORD 7 Spring rate [N/mm]
                case "007":
                    support.SpringRate = ExtractL3DDoubleValue(value);
                    break;

                //RECORD 8 Movement in x-direction [mm]
                case "008":
                    // Movement is rebuilt with one component replaced, so the X, Y and Z records
                    // can arrive in any order without losing the other components.
                    support.Pipe.Movement = new VectorClass(ExtractL3DDoubleValue(value), support.Pipe.Movement.Y, support.Pipe.Movement.Z);
                    break;

                //RECORD 9 Movement in y-direction [mm]
                case "009":
                    support.Pipe.Movement = new VectorClass(support.Pipe.Movement.X, ExtractL3DDoubleValue(value), support.Pipe.Movement.Z);
                    break;

                //RECORD 10 Movement in z-direction [mm]
                case "010":
                    support.Pipe.Movement = new VectorClass(support.Pipe.Movement.X, support.Pipe.Movement.Y, ExtractL3DDoubleValue(value));
                    break;

                //RECORD 11 Preset (cold)
                case "011":
                    support.PresetPosition = ExtractL3DDoubleValue(value);
                    break;


                //RECORD 90 Load H
                case "090":
                    support.InputLoad = ExtractL3DDoubleValue(value);
                    support.ConfigurationNumber = 100;
                    break;

                //RECORD 91 Hot load H
                case "091":
                    support.HotLoad = ExtractL3DDoubleValue(value);
                    break;

                //RECORD 92 Cold load H
                case "092":
                    support.ColdLoad = ExtractL3DDoubleValue(value);
                    break;

                //RECORD 93 Preset load H
                case "093":
                    support.PresetLoad = ExtractL3DDoubleValue(value);
                    break;

                //RECORD 94 Hydrotest load H
                case "094":
                    support.HydroLoad = ExtractL3DDoubleValue(value);
                    break;


                //RECORD 104 Load H
                case "104":
                    support.InputLoad = ExtractL3DDoubleValue(value);
                    support.ConfigurationNumber = 200;
                    break;

                //RECORD 105 Cold load H
                case "105":
                    support.ColdLoad = ExtractL3DDoubleValue(value);
                    break;

                //RECORD 106 Hot load H
                case "106":
                    support.HotLoad = ExtractL3DDoubleValue(value);
                    break;

                //RECORD 107 Spring rate [N/mm]
                case "107":
                    support.SpringRate = ExtractL3DDoubleValue(value);
                    break;

                //RECORD 108 Movement in x-direction [mm]
                case "108":
                    support.Pipe.Movement = new VectorClass(ExtractL3DDoubleValue(value), support.Pipe.Movement.Y, support.Pipe.Movement.Z);
                    break;

                //RECORD 109 Movement in y-direction [mm]
                case "109":
                    support.Pipe.Movement = new VectorClass(support.Pipe.Movement.X, ExtractL3DDoubleValue(value), support.Pipe.Movement.Z);
                    break;

                //RECORD 110 Movement in z-direction [mm]
                case "110":
                    support.Pipe.Movement = new VectorClass(support.Pipe.Movement.X, support.Pipe.Movement.Y, ExtractL3DDoubleValue(value));
                    break;

                //RECORD 111 Preset (cold)
                case "111":
                    support.PresetPosition = ExtractL3DDoubleValue(value);
                    break;

                //RECORD 112 Pipe diameter mm
                case "112":
                    support.Pipe.Diameter = ExtractL3DDoubleValue(value);
                    break;

                //RECORD 113 Pipe insulation mm
                case "113":
                    support.Pipe.Insulation = ExtractL3DIntValue(value);
                    break;

                //RECORD 114 Pipe temperature °C
                case "114":
                    support.Pipe.Temperature = ExtractL3DIntValue(value);
                    break;

                //RECORD 115 Working range
                case "115":
                    support.WorkingRange = ExtractL3DDoubleValue(value);
                    break;

                //RECORD 116 Force deviation
                case "116":
                    support.ForceDeviation = ExtractL3DIntValue(value);
                    break;

                //RECORD 117 Preset load
                case "117":
                    support.PresetLoad = ExtractL3DDoubleValue(value);
                    break;


                //RECORD 205 Load H (DM112 norm)
                case "205":
                    support.DYN_LOAD_Hnormal = ExtractL3DDoubleValue(value);
                    support.ConfigurationNumber = 300;
                    break;

                //RECORD 206 Load H (DM112 emergency)
                case "206":
                    support.DYN_LOAD_Hemergency = ExtractL3DDoubleValue(value);
                    break;

                //RECORD 207 Load H (DM112 faulted)
                case "207":
                    support.DYN_LOAD_Hfaulted = ExtractL3DDoubleValue(value);
                    break;

                //RECORD 208 Displacement (DM112 positive)
                case "208":
                    support.DYN_WEG_POS = ExtractL3DDoubleValue(value);
                    break;

                //RECORD 209 Displacement	(DM112 negative)
                case "209":
                    support.DYN_WEG_NEG = ExtractL3DDoubleValue(value);
                    break;

                case "212":
                    support.Pipe.Diameter = ExtractL3DDoubleValue(value);
                    break;

                case "213":
                    support.Pipe.Insulation = ExtractL3DIntValue(value);
                    break;

                case "214":
                    support.Pipe.Temperature = ExtractL3DIntValue(value);
                    break;

                case "215":
                    support.WorkingRange = ExtractL3DDoubleValue(value);
                    break;

                case "216":
                    support.PresetPosition = ExtractL3DDoubleValue(value);
                    break;

                case "012":
                case "400":
                    {
                        // Splits the whole line, so the record prefix tokens also become keys.
                        // Empty pieces from repeated spaces are skipped, and a token that repeats
                        // throws from Dictionary.Add.
                        string[] header = line.Split(' ');
                        foreach (string h in header)
                        {
                            if (!h.Equals(""))
                            {
                                dicHeader400!.Add(h, dicHeader400.Count);
                            }
                        }
                    }
                    break;

                // These header records carry nothing this reader keeps.
                case "013":
                case "401":
                    break;
                case "014":
                case "410":
                    {
                        // Fields are '|'-separated: number, order part number, description,
                        // dimension, quantity, weight and material. Each field is read in its own
                        // try block, so a missing or malformed field falls back to 0 or "" instead
                        // of failing the record. The number is the last two characters of the
                        // first field; for example, a first field ending in "07" gives 7.
                        string[] tok = line.Split('|');
                        PartInfo pi;
                        try
                        {
                            string sno = tok[0].Trim();
                            sno = sno.Substring(sno.Length - 2);
                            pi.no = Convert.ToInt32(sno);
                        }
                        catch
                        {
                            pi.no = 0;
                        }

                        try
                        {
                            pi.orderpartno = tok[1].Trim();
                        }
                        catch
                        {
                            pi.orderpartno = "";
                        }

                        try
                        {
                            pi.description = tok[2].Trim();
                        }
                        catch
                        {
                            pi.description = "";
                        }

                        try
                        {
                            pi.dimension = tok[3].Trim();
                        }
                        catch
                        {
                            pi.dimension = "";
                        }

                        try
                        {
                            pi.qty = Convert.ToInt32(tok[4].Trim());
                        }
                        catch
                        {
                            pi.qty = 0;
                        }

                        try
                        {
                            pi.weight = double.Parse(tok[5].Trim().Replace(',', '.'), CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                            pi.weight = 0;
                        }

                        try
                        {
                            pi.material = tok[6].Trim();
                        }
                        catch
                        {
                            pi.material = "";
                        }


                        // The key is the order part number cut to its first six characters, unless
                        // the text from index 6 on is exactly "-IP". For example, "123456-XY"
                        // gives "123456", while "123456-IP" stays whole. Pre-10.0 part lines look
                        // rows up by their Type.
                        string key = pi.orderpartno;
                        if (!key.Substring(6).Equals("-IP"))
                        {
                            key = key.Substring(0, 6);
                        }

                        // The first row for a key is kept. A later row with the same key is only
                        // checked for equal material, and a mismatch throws, aborting the scan.
                        if (!dicPartInfo!.ContainsKey(key))
                        {
                            dicPartInfo.Add(key, pi);
                        }
                        else
                        {
                            if (!dicPartInfo[key].material!.Equals(pi.material))
                            {
                                throw new Exception("two identical parts differ in material");
                            }
                        }
                    }
                    break;

                case "Cat":
                    // The tag read from "$*     Catalogue#:" is "Cat"; the full prefix is checked,
                    // then the integer value is mapped to a catalog kind.
                    if (line.StartsWith("$*     Catalogue#:"))
                    {
                        support.CatalogKind = Versions.CatalogKindFromId(Convert.ToInt32(value));
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Lines starting with "Height " are the column headings and are skipped. Every other line
        /// needs at least nine whitespace-separated values: height, width and DB width as integers,
        /// then X, X angle, Y, Y angle, Z and Z angle. Fewer tokens or a bad number throws and ends
        /// the scan.
        /// </summary>
        protected void ProcessGlobalInfo(string line)
        {

            // read infos
            if (line.StartsWith("Height ", StringComparison.OrdinalIgnoreCase))
            {
                return; // skip field headers
            }

            string[] tok = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            support.Height = ToInt(tok[0]);
            support.Width = ToInt(tok[1]);
            support.WidthDB = ToInt(tok[2]);

            // The cast requires support.Pipe to be the L3D Pipe type. The position is set only
            // once all three coordinates are parsed.
            PipeClass pipe = (PipeClass)support.Pipe;

            double x = ToDouble(tok[3]);
            pipe.Xangle = ToDouble(tok[4]);
            double y = ToDouble(tok[5]);
            pipe.Yangle = ToDouble(tok[6]);
            double z = ToDouble(tok[7]);
            pipe.Zangle = ToDouble(tok[8]);

            pipe.SetPosition(x, y, z);

            support.Pipe = pipe;
        }

        /// <summary>
        /// The first line seen in the parts list after Scan starts is taken as the heading line;
        /// every later line adds one part.
        /// </summary>
        protected void ProcessPartsList(string line)
        {
            if (dicPartHeader == null)
            {
                ScanPartHeader(line);
                return;
            }

            // The column shift from a previous part line must not carry over to this one.
            MoveOffset = 0;

            // Fields are requested in file column order, which the pre-10.0 token mode depends on.
            // Heading names must match the header text exactly, including case, because the
            // dictionary lookup is ordinal.
            PartClass tlPart = new PartClass()
            {
                Type = GetPartString(ref line, "Type"),
                Ori = GetPartInt(ref line, "Ori"),
                Rot90 = GetPartInt(ref line, "Rot90"),
                Ori_Bottom = GetPartInt(ref line, "Ori_Bottom"),
                E_Dim = GetPartDouble(ref line, "E_DIM"),
                PipeDiameter = GetPartDouble(ref line, "Pipe"),
                Width = GetPartDouble(ref line, "Width")
            };

            double X = GetPartDouble(ref line, "X-Value");
            double Y = GetPartDouble(ref line, "Y-Value");
            double Z = GetPartDouble(ref line, "Z-Value");

            tlPart.Position = new PointClass(X, Y, Z);
            tlPart.Offset3DFromPipeCenter = null;

            tlPart.TopCon = GetPartInt(ref line, "Top-Con");

            // From L3D 10.0 on, these fields come from the part line's own columns; before that,
            // they come from the 014/410 rows, matched by the part's Type.
            if (version_10_0 <= file.L3D)
            {
                tlPart.No = GetPartInt(ref line, "No");
                tlPart.Typ = GetPartString(ref line, "Typ");
                tlPart.Qty = GetPartInt(ref line, "Qty", tlPart.OrderPartNo);
                tlPart.Weight = GetPartDouble(ref line, "Weight", tlPart.OrderPartNo);
                tlPart.Material = GetPartString(ref line, "Material", tlPart.OrderPartNo);
                tlPart.Description = GetPartString(ref line, "Description", tlPart.OrderPartNo);
                tlPart.Dimension = GetPartString(ref line, "Dimension", tlPart.OrderPartNo);
            }
            else
            {
                // When no row matches the Type, these fields keep their PartClass defaults.
                if (dicPartInfo!.ContainsKey(tlPart.Type))
                {
                    tlPart.No = dicPartInfo[tlPart.Type].no;
                    tlPart.Typ = dicPartInfo[tlPart.Type].orderpartno;
                    tlPart.Qty = dicPartInfo[tlPart.Type].qty;
                    tlPart.Weight = dicPartInfo[tlPart.Type].weight;
                    tlPart.Material = dicPartInfo[tlPart.Type].material;
                    tlPart.Description = dicPartInfo[tlPart.Type].description;
                    tlPart.Dimension = dicPartInfo[tlPart.Type].dimension;
                }
            }

            if (version_10_3 <= file.L3D)
            {
                tlPart.DB_Width = GetPartDouble(ref line, "WidthDB");
            }
            else
            {
                // NaN marks a width that older L3D versions do not carry.
                tlPart.DB_Width = double.NaN;
            }

            // Default connection value. The pair fixes below set BotCon to 0 for the part that
            // ends up on top.
            tlPart.BotCon = 1;

            List<IPart> parts = support.PartList;
            parts.Add(tlPart);

            // tausche zeilen wenn wirbelstoßdämpfer als letztes auftaucht.
            if (parts.Count > 1 && tlPart.Type.Substring(0, 2) == "20" & tlPart.Type.Substring(3, 1) == "9")
            {
                // Reached when the new part's Type starts with "20" and has '9' at index 3, while
                // the previous part starts with "20" without '9' there. Those two parts are then
                // exchanged.
                PartClass lastpart = (PartClass)parts[parts.Count - 2];
                if (lastpart.PartNo.Substring(0, 2) == "20" & lastpart.PartNo.Substring(3, 1) != "9")
                {
                    SwapLastParts(ref parts);
                }
            }

            // Bolt carriage 33 xxx
            if (parts.Count > 1 && (((PartClass)parts[parts.Count - 1]).PartNo.Substring(0, 2)).Equals("33"))
            {
                // A part starting with "33" directly after one starting with "30" gets BotCon 0.
                if ((((PartClass)parts[parts.Count - 2]).PartNo.Substring(0, 2)).Equals("30"))
                {
                    PartClass lastpart = (PartClass)parts[parts.Count - 1];
                    lastpart.BotCon = 0;
                    parts[parts.Count - 1] = lastpart;
                }
            }

            // only look at 27xxxx EIV LOCKING TOOL or 27xxxx EIV EXTRACTION TOOL
            if (parts.Count > 1 && (((PartClass)parts[parts.Count - 1]).PartNo.Substring(0, 2)).Equals("27"))
            {
                if ((((PartClass)parts[parts.Count - 2]).PartNo.Substring(0, 2)).Equals("27"))
                {
                    // case Locking tool & extraction tool
                    PartClass lastpart = (PartClass)parts[parts.Count - 1];
                    // Two consecutive parts starting with "27" are exchanged. The newer part takes
                    // the older part's Z, the older part is placed at the newer part's Z plus its
                    // E_Dim (read after that assignment), the newer part gets BotCon 0, and the
                    // two list slots are swapped.
                    PartClass toolpart = (PartClass)parts[parts.Count - 2];

                    lastpart.PositionZ = toolpart.Position.Z;

                    toolpart.PositionZ = lastpart.Position.Z + lastpart.E_Dim;

                    lastpart.BotCon = 0;

                    parts[parts.Count - 2] = lastpart;
                    parts[parts.Count - 1] = toolpart;
                }
            }

            support.PartList = parts;
        }

        /// <summary>
        /// Each run of non-whitespace between word boundaries becomes a heading. For "Type  Ori",
        /// Type spans start 0 to end 5, and Ori spans start 6 to the line length 9. Data values
        /// must therefore sit within their heading's span. A repeated heading throws from
        /// Dictionary.Add.
        /// </summary>
        protected void ScanPartHeader(string DataLine)
        {
            listPartHeader = new List<PartHeader>();
            dicPartHeader = new Dictionary<string, int>();

            string pattern = @"\b(\S+)\b";
            MatchCollection mc = Regex.Matches(DataLine, pattern, RegexOptions.Compiled);

            for (int i = 0; i <= mc.Count - 1; i++)
            {
                PartHeader ph;

                string h = mc[i].Value;
                ph.Heading = h;
                ph.StartIdx = mc[i].Index;

                if (i < mc.Count - 1)
                {
                    ph.EndIdx = mc[i + 1].Index - 1;
                }
                else
                {
                    ph.EndIdx = DataLine.Length;
                    // Fehler im L3D in der letzten Überschrift (beobachtet bei T3 T4)
                }
                ph.HeaderIndex = i;
                listPartHeader.Add(ph);
                dicPartHeader.Add(h, i);
            }
        }


        /// <summary>
        /// The newer part is the last entry, and the part it is swapped with is the one before it.
        /// Ori becomes 1 - Ori for both, so 0 and 1 swap. The newer part moves to the other part's
        /// Z, and that part is placed at the newer part's Z plus its E_Dim with BotCon 0, before
        /// the two list slots are exchanged.
        /// </summary>
        protected void SwapLastParts(ref List<IPart> parts)
        {
            PartClass part = (PartClass)parts[parts.Count - 1];
            PartClass wsd = (PartClass)parts[parts.Count - 2];

            part.Ori = -part.Ori + 1; // swop up and down vertical possible postions 1 <--> 0
            part.PositionZ = wsd.Position.Z;

            wsd.Ori = -wsd.Ori + 1;
            wsd.PositionZ = part.Position.Z + part.E_Dim;
            wsd.BotCon = 0;

            parts[parts.Count - 2] = part;
            parts[parts.Count - 1] = wsd;
        }

        /// <summary>
        /// An empty part list raises the ParseError hint and throws, which Importer reports as a
        /// failed import. Otherwise the support data and a part table are written, but only when
        /// Log has a listener.
        /// </summary>
        protected void Report()
        {
            if (support.PartList.Count < 1)
            {
                Hint?.Invoke(DRALAVIK.Support.Interface.Hint.ParseError);
                throw new Exception("No parts found: aborting");
            }

            PipeClass pipe = (PipeClass)support.Pipe;

            if (Log != null)
            {
                // Report
                Log!.Invoke("");
                Log!.Invoke("***************************************************************************************************************************");
                Log!.Invoke("");
                Log!.Invoke("Support data");
                Log!.Invoke("============");
                Log!.Invoke("");

                Log!.Invoke("Catalog       : " + support.Catalog);
                Log!.Invoke("CatalogKind   : " + support.CatalogKind);
                Log!.Invoke("");
                Log!.Invoke("");
                Log!.Invoke("Height        : " + support.Height.ToString());
                Log!.Invoke("Width         : " + support.Width.ToString());
                Log!.Invoke("WidthDB       : " + support.WidthDB.ToString());
                Log!.Invoke("Xcoor         : " + support.Pipe.X.ToString());
                Log!.Invoke("Xangle        : " + pipe.Xangle.ToString());
                Log!.Invoke("Ycoor         : " + support.Pipe.Y.ToString());
                Log!.Invoke("Yangle        : " + pipe.Yangle.ToString());
                Log!.Invoke("Zcoor         : " + support.Pipe.Z.ToString());
                Log!.Invoke("Zangle        : " + pipe.Zangle.ToString());
                Log!.Invoke("HangerMarkNo  : " + support.HangerMarkNo);
                Log!.Invoke("LICAD drw n°  : " + support.LicadDrwNo);
                Log!.Invoke("");
                Log!.Invoke("Alignment     : " + support.Alignment);
                Log!.Invoke("====================================================================================================================================================================================================================");
                Log!.Invoke("==                                                                                               part list                                                                                                        ==");
                Log!.Invoke("====================================================================================================================================================================================================================");

                // Fixed column widths keep the heading row and each part row aligned; a negative
                // width left-aligns text columns such as PartNumber and Material.
                string fmt = "{0,4} {1,-12} {2,-16} {3,3} {4,5} {5,10} {6,8} {7,5} {8,9} {9,9} {10,9} {11,9} {12,9} {13,6} {14,-20} {15,3} {16,12} {17,-30} {18,-30}";

                Log!.Invoke(string.Format(fmt,
                     "No"
                    , "PartNumber"
                    , "OrderPartNo"
                    , "Ori"
                    , "Rot90"
                    , "Ori_Bottom"
                    , "Edim"
                    , "Pipe"
                    , "Width"
                    , "WidthDB"
                    , "Xoff"
                    , "Yoff"
                    , "Zoff"
                    , "TopCon"
                    , "Material"
                    , "Qty"
                    , "Weight"
                    , "Description"
                    , "Dimension"
                ));

                foreach (PartClass p in support.PartList.Cast<PartClass>())
                {
                    Log!.Invoke(string.Format(fmt, p.No, p.PartNo, p.OrderPartNo, p.Ori, p.Rot90, p.Ori_Bottom, p.E_Dim, p.PipeDiameter, p.Width, p.DB_Width, p.Position.X, p.Position.Y, p.Position.Z, p.TopCon, p.Material, p.Qty, p.Weight, p.Description, p.Dimension));
                }
            }
        }
    }

    /** @} */
}
