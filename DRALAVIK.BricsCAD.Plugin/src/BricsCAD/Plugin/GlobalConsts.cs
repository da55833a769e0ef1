/*
 * Shared constants: a developer symbol prefix, degree/radian conversion factors and the platform
 * newline.
 */
using System;

namespace DRALAVIK.BricsCAD.Plugin
{
	internal static class GlobalConsts
	{
		public const string REGISTERED_DEVELOPER_SYMBOL = "L4A_";
		public const double Piover180 = Math.PI / 180;
		public const double _180overPi = 180 / Math.PI;
		public static string CRLF = Environment.NewLine;
	}
}
