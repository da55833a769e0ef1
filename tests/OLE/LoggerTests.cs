/*
 * Writes a unique two-line message through Logger and finds it in the log file to check how
 * continuation lines are indented.
 */
using System;
using System.IO;
using DRALAVIK.Utilities.Logging;
using Xunit;

namespace DRALAVIK.Tests.OLE
{
    public class LoggerTests
    {
        [Fact]
        public void LogAndPrintAppendsIndentedEntryToLogFile()
        {
            var marker = Guid.NewGuid().ToString("N");
            Logger.LogAndPrint(marker + Environment.NewLine + "second line");

            var text = File.ReadAllText(Logger.FullLogFileName);
            var at = text.IndexOf(marker, StringComparison.Ordinal);
            Assert.True(at > 0);
            // the second line is indented by the length of the time stamp prefix
            var prefix = text.LastIndexOf('\n', at) + 1;
            Assert.Contains(Environment.NewLine + new string(' ', at - prefix) + "second line", text.Substring(at));
        }
    }
}
