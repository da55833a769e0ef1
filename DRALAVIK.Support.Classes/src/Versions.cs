using System;
using System.Collections.Generic;
using System.Linq;

namespace DRALAVIK.LICAD
{
    /// <summary>
    /// The LICAD versions the plug-ins know, their catalogues and their OLE server names.
    /// Catalogues: "2020" (LICAD 10/11, served by LICAD 13), "2010" (LICAD 9.5), "RS", "RS_EN".
    /// </summary>
    public static class Versions
    {
        public const string LicadV10 = "V10";
        public const string LicadV9_5 = "V9_5";
        public const string LicadRS = "RS";
        public const string LicadRS_EN = "RS_EN";
        public const string LicadUnknownVersion = "Unknown";

        /// <summary>
        /// A version, catalogue or server that the plug-in does not support.
        /// </summary>
        public class UnKnownVersionException : Exception
        {
            public UnKnownVersionException(int? major, int? minor, string hint)
                : base($"Unknown LICAD version {major?.ToString() ?? "?"}.{minor?.ToString() ?? "?"} {hint}")
            {
                UnknownMajorVersion = major;
                UnknownMinorVersion = minor;
                Hint = hint;
            }

            public int? UnknownMajorVersion { get; }
            public int? UnknownMinorVersion { get; }
            public string Hint { get; }
        }

        /// <summary>
        /// kind "RS" / "RS_EN" comes from the 998 record of old files; otherwise major.minor of the
        /// 997 record decide: 9 is LICAD 2010 (9.5), 10 and 11 are LICAD 2020.
        /// </summary>
        public static string LicadVersionFromL3dVerInfo(int major, int minor, string kind)
        {
            if (kind == "RS") return LicadRS;
            if (kind == "RS_EN") return LicadRS_EN;
            if (major == 9) return LicadV9_5;
            if (major == 10 || major == 11) return LicadV10;
            throw new UnKnownVersionException(major, minor, kind);
        }

        public static string CatalogName4Licad(string licadVersion)
        {
            switch (licadVersion)
            {
                case LicadV10: return "2020";
                case LicadV9_5: return "2010";
                case LicadRS: return "RS";
                case LicadRS_EN: return "RS_EN";
                default: throw new UnKnownVersionException(null, null, licadVersion);
            }
        }

        /// <summary>
        /// Catalogue number of the L3D/L3DX files: 1 MS, 2 MN, 3 IS, 4 IN, any other MS.
        /// </summary>
        public static string CatalogKindFromId(int id)
        {
            switch (id)
            {
                case 2: return "MN";
                case 3: return "IS";
                case 4: return "IN";
                default: return "MS";
            }
        }

        /// <summary>
        /// Suffix of the OLE server of a catalogue; the 2020 catalogue is served by LICAD 13.
        /// </summary>
        public static string OleServExt4Catalog(string catalog)
        {
            switch (catalog)
            {
                case "2020": return "13";
                case "2010": return "2010";
                case "RS": return "2010RS";
                case "RS_EN": return "_RS_EN";
                default: throw new UnKnownVersionException(null, null, catalog);
            }
        }

        /// <summary>
        /// ProgID prefix of the server, e.g. "LICAD13" for "LICAD13.Application".
        /// </summary>
        public static string OleServerName(string ext) => "LICAD" + ext;

        /// <summary>
        /// Display name of the server.
        /// </summary>
        public static string Licad(string ext) => "LICAD " + ext.TrimStart('_');

        /// <summary>
        /// The known LICAD versions whose OLE server is registered on this machine; the first is
        /// the default.
        /// </summary>
        public static List<string> Installed { get; } =
            new[] { LicadV10, LicadV9_5, LicadRS, LicadRS_EN }.Where(IsInstalled).ToList();

        private static bool IsInstalled(string licadVersion)
        {
            try
            {
                return Type.GetTypeFromProgID(OleServerName(OleServExt4Catalog(CatalogName4Licad(licadVersion))) + ".Application") != null;
            }
            catch
            {
                return false;
            }
        }
    }
}
