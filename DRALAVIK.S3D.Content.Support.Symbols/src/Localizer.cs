/*
 * Returns the message with the given id from the Dralavik_V3 resource, or the supplied default
 * when the lookup throws or yields null or empty text.
 */
using System;
using Ingr.SP3D.Common.Middle.Services;
using System.Text;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
    public class Localizer
    {
        public static String GetString(int iID, String defMsgStr)
        {
            string locstr;
            try { locstr = CmnLocalizer.GetString(iID, defMsgStr, "DRALAVIK.S3D.Content.Support.Symbols.Resources.Dralavik_V3", "Dralavik_V3"); } catch { locstr = null; }
            if (!string.IsNullOrEmpty(locstr)) return locstr; else return defMsgStr;
        }
    }
}
