/*
 * Holds angle conversion constants and static helpers that send user messages to the platform's
 * status bar, notification balloons, message boxes and a logging utility. The exception helpers
 * post the exception text as a status warning before passing it to the logger, so each error shows
 * in both places. IsNumeric tests whether a value can be read as a number.
 */
using System;
using System.Windows;
using Bentley.DgnPlatformNET;
using Bentley.MstnPlatformNET;
using DRALAVIK.Utilities.Logging;


namespace DRALAVIK.MicroStation.AddIn
{
    static class GlobalConsts
    {
        /// <summary>
        /// Multiply degrees by this to get radians, e.g. 90 * Piover180 = π/2; _180overPi is the
        /// reverse factor.
        /// </summary>
        public const double Piover180 = Math.PI / 180;
        public const double _180overPi = 180 / Math.PI;

        /// <summary>
        /// A static field rather than a const, because Environment.NewLine is only known at run
        /// time.
        /// </summary>
        public static string CRLF = Environment.NewLine;
    }

    static class GlobalFunctions
    {

        public static void AddMessageCenterWarnMsg(string msg)
        {
            // The prefix marks the status line as coming from this add-in.
            string FullMessage = "DRALAVIK AddIn: " + msg;
            MessageCenter.Instance.StatusWarning = FullMessage;
        }

        public static void ShowInfoMsg(string msg)
        {
            // The brief and the detailed text are both msg, shown as a balloon at information
            // priority.
            var message = new NotifyMessageDetails(OutputMessagePriority.Information, msg, msg, (NotifyTextAttributes)0, OutputMessageAlert.Balloon);
            NotificationManager.OutputMessage(message);
        }

        public static void ShowWarnMsgDlg(string msg)
        {
            // The message box result is ignored, so OK and Cancel both just close it;
            // ShowErrorMsgDlg behaves the same with a critical icon.
            NotificationManager.OpenMessageBox(NotificationManager.MessageBoxType.OkCancel, msg, NotificationManager.MessageBoxIconType.Warning);
        }

        public static void ShowErrorMsgDlg(string msg)
        {
            NotificationManager.OpenMessageBox(NotificationManager.MessageBoxType.OkCancel, msg, NotificationManager.MessageBoxIconType.Critical);
        }

        public static void LogAndPrint(string s)
        {
            Logger.LogAndPrint(s);
        }


        public static void LogAndPrint(Exception ex)
        {
            AddMessageCenterWarnMsg(ex.ToString());
            Logger.LogAndPrint(ex);
        }

        public static void ShowExceptionMessage(Exception e)
        {
            AddMessageCenterWarnMsg(e.ToString());
            Logger.ShowExceptionMessage(e);
        }

        public static void ShowExceptionMessage(string str, Exception e)
        {
            AddMessageCenterWarnMsg(str + " : " + e.ToString());
            Logger.ShowExceptionMessage(str, e);
        }



        /// <summary>
        /// DateTime is rejected first. The listed integer, decimal and floating types and bool
        /// count as numeric without parsing. Any other value counts only if its string form parses
        /// as a double in the current culture, e.g. "3.5" yes, "abc" no.
        /// </summary>
        public static bool IsNumeric(object Expression)
        {
            if (Expression == null || Expression is DateTime)
                return false;

            if (Expression is Int16 || Expression is Int32 || Expression is Int64
                || Expression is Decimal || Expression is Single || Expression is Double
                || Expression is bool)
                return true;

            // A parse failure throws, and the empty catch turns it into false.
            try
            {
                if (Expression is string)
                    Double.Parse(Expression as string);
                else
                    Double.Parse(Expression.ToString());
                return true;
            }
            catch { }
            return false;
        }

    }
}
