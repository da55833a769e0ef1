using System;

#if AUTOCAD
namespace DRALAVIK.AutoCAD.Plugin
#else
namespace DRALAVIK.BricsCAD.Plugin
#endif
{
	internal static class GlobalFunctions
	{
		public static void LogAndPrint(string s)
		{
			DRALAVIK.Utilities.Logging.Logger.LogAndPrint(s);
		}

		public static void LogAndPrint(Exception ex)
		{
			DRALAVIK.Utilities.Logging.Logger.LogAndPrint(ex);
		}

		public static void ShowExceptionMessage(Exception e)
		{
			DRALAVIK.Utilities.Logging.Logger.ShowExceptionMessage(e);
		}

		static public void ShowExceptionMessage(string str, Exception e)
		{
			DRALAVIK.Utilities.Logging.Logger.ShowExceptionMessage(str, e);
		}

		/// <summary>
		/// Null and DateTime give false, and Boolean counts as numeric.
		/// </summary>
		static public bool IsNumeric(object Expression)
		{
			if (Expression == null || Expression is DateTime)
				return false;

			if (Expression is Int16 || Expression is Int32 || Expression is Int64 || Expression is Decimal || Expression is Single || Expression is Double || Expression is Boolean)
				return true;
			// Any other type, such as byte or a string, is tested through double.TryParse on its
			// text with the current culture, so "1,5" may pass or fail depending on locale.
			try
			{
				double f;
				if (Expression is string)
					return double.TryParse(Expression as string, out f);
				else
					return double.TryParse(Expression.ToString(), out f);
			}
			catch { }
			return false;
		}

		public static void Swap<T>(ref T lhs, ref T rhs)
		{
			T temp;
			temp = lhs;
			lhs = rhs;
			rhs = temp;
		}
	}
}
