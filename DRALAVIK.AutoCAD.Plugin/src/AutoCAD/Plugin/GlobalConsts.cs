/*
 * Shared constants: degree and radian factors (for example, 90 * Piover180 = π/2) and the platform
 * newline.
 */
using System;

namespace DRALAVIK.AutoCAD.Plugin
{
    internal static class GlobalConsts
    {
        public const string REGISTERED_DEVELOPER_SYMBOL = "L4P_";
        public const double Piover180 = Math.PI / 180.0;
        public const double _180overPi = 180.0 / Math.PI;
        public static string CRLF = Environment.NewLine;
    }
}
