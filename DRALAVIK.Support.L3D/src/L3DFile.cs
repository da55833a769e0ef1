/*
 * Loads the lines of an .l3d file and detects, from its tagged header records, which L3D format
 * version and LICAD version wrote it. A record line is "$*" plus five spaces, followed by a
 * three-character tag. Tag 997 carries the LICAD version, and tag 998 carries the L3D version; two
 * older RS-style forms of 998 set both versions at once. The resulting LICAD_VERSION string lets
 * the importer choose a reader. For the RS, RS_EN and 9.5 variants, Content is re-read in code
 * page 28591 instead of UTF-8 before the reader sees it.
 */
using Regex = System.Text.RegularExpressions.Regex;
using Match = System.Text.RegularExpressions.Match;
using VersionClass = DRALAVIK.Support.Classes.Version;
using DRALAVIK.LICAD;
using System;
using System.Text;

namespace DRALAVIK.Support.L3D
{
    /** \addtogroup LITBL_3DData
    * @{
    */

    internal class L3DFile
    {
        private readonly VersionClass? mL3D = null;
        /// <summary>
        /// Never null: when no version record was found, each read returns a new default
        /// VersionClass.
        /// </summary>
        public VersionClass L3D { get => mL3D ?? new VersionClass(); }

        private readonly VersionClass? mLICAD = null;
        public VersionClass LICAD { get => mLICAD ?? new VersionClass(); }

        public string Filename { get; }

        /// <summary>
        /// Remains the unknown-version value unless a 997 record or an RS-style 998 record sets it.
        /// </summary>
        public string LICAD_VERSION { get; } = Versions.LicadUnknownVersion;

        public string[] Content { get; } = new string[] { };

        public L3DFile(string filename)
        {
            Filename = filename;
            LICAD_VERSION = Versions.LicadUnknownVersion;

            // First read as UTF-8 for the version scan; for some versions it is replaced at the
            // end of the constructor.
            Content = System.IO.File.ReadAllLines(filename, Encoding.UTF8);
            foreach (string line in Content)
            {
                string l = line;
                // A record needs at least 10 characters: the 7-character prefix at indexes 0–6 and
                // the 3-character tag at indexes 7–9.
                if ((10 <= l.Length) && (l.Substring(0, 7).Equals("$*     ", StringComparison.OrdinalIgnoreCase)))
                {
                    string tag = l.Substring(7, 3);
                    switch (tag)
                    {
                        case "997":
                            {
                                string pat_matchversion = @"Version:\s*(\d+)\.(\d+)\.(\d+)\.(\d+)";
                                Match m = Regex.Match(l, pat_matchversion);
                                if (m.Success)
                                {
                                    mLICAD = new VersionClass(Convert.ToInt32(m.Groups[1].Value),
                                                           Convert.ToInt32(m.Groups[2].Value),
                                                        Convert.ToInt32(m.Groups[4].Value)
                                                      );
                                    // The major and minor numbers, with no variant suffix, are
                                    // mapped to the LICAD_VERSION string.
                                    LICAD_VERSION = Versions.LicadVersionFromL3dVerInfo(mLICAD.major, mLICAD.minor, null);
                                }
                            }
                            break;

                        // RECORD: 998 LICAD-V14.000.00.01, L3D-Ver-3.0.0
                        case "998":
                            {
                                // Three-number L3D version; for example, "Version: 3.0.0" gives 3,
                                // 0, 0.
                                string pat_matchversion = @"Version:\s*(\d+)\.(\d+)\.(\d+)";
                                Match m = Regex.Match(l, pat_matchversion);
                                if (m.Success)
                                {
                                    mL3D = new VersionClass(Convert.ToInt32(m.Groups[1].Value),
                                                         Convert.ToInt32(m.Groups[2].Value),
                                                         Convert.ToInt32(m.Groups[3].Value)
                                                      );
                                }

                                // Fallback for RS_EN files, tried only when the numeric form did
                                // not match.
                                if (!m.Success)
                                {
                                    pat_matchversion = @"Version: LICAD_RS_EN_(\d+)/(\d+)/(\d+)";
                                    m = Regex.Match(l, pat_matchversion);
                                    if (m.Success)
                                    {
                                        // Reuses the LICAD version when a 997 record came earlier;
                                        // otherwise both versions are set to 1.0.0. Either way,
                                        // both become non-null and the scan loop stops.
                                        if (mLICAD != null)
                                        {
                                            mL3D = mLICAD;
                                        }
                                        else
                                        {
                                            mL3D = new VersionClass(1, 0, 0);
                                            mLICAD = mL3D;
                                        }
                                        LICAD_VERSION = Versions.LicadVersionFromL3dVerInfo(mL3D.major, mL3D.minor, "RS_EN");
                                    }
                                }

                                if (!m.Success)
                                {
                                    // Last fallback: one exact literal version text marks an RS
                                    // file, and both versions are set to 0.9.0.
                                    pat_matchversion = @"Version: 20109.05 2009/11/20";
                                    m = Regex.Match(l, pat_matchversion);
                                    if (m.Success)
                                    {
                                        mL3D = new VersionClass(0, 9, 0);
                                        mLICAD = mL3D;
                                        LICAD_VERSION = Versions.LicadVersionFromL3dVerInfo(mL3D.major, mL3D.minor, "RS");
                                    }
                                }
                            }
                            break;
                    }

                    // Stops at the first record line after which both versions are known, so later
                    // records cannot overwrite them; a 997 record on its own does not end the
                    // loop.
                    if ((mLICAD != null) && (mL3D != null)) break;
                }
            }

            if (LICAD_VERSION.Equals(Versions.LicadRS) || LICAD_VERSION.Equals(Versions.LicadRS_EN) || LICAD_VERSION.Equals(Versions.LicadV9_5))
            {
                // These variants are decoded as code page 28591 (ISO-8859-1) instead of UTF-8, and
                // this replaces the earlier Content.
                Content = System.IO.File.ReadAllLines(filename, Encoding.GetEncoding(28591));
            }
        }
    }

    /** @} */
}
