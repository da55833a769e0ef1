/*
 * Shared constants, logging and exception wrappers that forward to Logger, a loose numeric test, a
 * swap helper and static selection ids used across commands.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using DRALAVIK.Utilities.Logging;

namespace DRALAVIK.AutoCAD3D.Plugin {
	internal static class GlobalConsts {
		public const string REGISTERED_DEVELOPER_SYMBOL = "L4A_";
		/// <summary>
		/// Degrees times Piover180 give radians, and radians times _180overPi give degrees; for
		/// example, 90 * Piover180 = π/2.
		/// </summary>
		public const double Piover180 = Math.PI / 180.0;
		public const double _180overPi = 180.0 / Math.PI;
		public static string CRLF = Environment.NewLine;
	}

	internal static class GlobalFunctions {
		public static void LogAndPrint(string s) {
			Logger.LogAndPrint(s);
		}

		public static void LogAndPrint(Exception ex) {
			Logger.LogAndPrint(ex);
		}
		public static void ShowExceptionMessage(Exception e) {
			Logger.ShowExceptionMessage(e);
		}

		public static void ShowExceptionMessage(string str, Exception e) {
			Logger.ShowExceptionMessage(str, e);
		}

		/// <summary>
		/// bool counts as numeric. Other types, such as byte, pass when their ToString text parses
		/// as a double in the current culture, so "3.5" and a byte 5 are numeric and "abc" is not.
		/// </summary>
		public static bool IsNumeric(object Expression) {
			if (Expression == null || Expression is DateTime)
				return false;

			if (Expression is short || Expression is int || Expression is long || Expression is decimal || Expression is float || Expression is double || Expression is bool)
				return true;

			try {
				if (Expression is string)
					return double.TryParse(Expression as string, out double _);
				else
					return double.TryParse(Expression.ToString(), out double _);
			} catch { } // just dismiss errors but return false

			return false;
		}
		public static void Swap<T>(ref T lhs, ref T rhs) {
			T temp;
			temp = lhs;
			lhs = rhs;
			rhs = temp;
		}
	}

	internal static class GlobalObjects {
		/// <summary>
		/// LICAD.CreateSupport passes this as the support to replace; ObjectId.Null means no old
		/// support is erased.
		/// </summary>
		public static ObjectId SelectedPipeOid = ObjectId.Null;
		public static ObjectId SelectedSupportOid = ObjectId.Null;
		public static readonly ObjectId NullObject = ObjectId.Null;
	}
}
