using System;

namespace DRALAVIK.S3D.Content.Support.Symbols.Geometry
{
    internal static class GlobalFunctions
    {
        public static void LogAndPrint(string s)
        {
            Common.mylog(s);
        }

        /// <summary>
        /// A symbol has no window of its own, so the exception goes to the host's log.
        /// </summary>
        public static void ShowExceptionMessage(Exception e)
        {
            Common.mylog(e.ToString(), 90);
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
