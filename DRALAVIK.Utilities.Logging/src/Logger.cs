/*
 * Formats exceptions into a multi-section text report, writes timestamped messages to the Visual
 * Basic application-services file log, and shows reports in a dialog. ShowExceptionMessage and
 * LogAndPrint(Exception) both build the report through ExMsgFormat. The report then goes through
 * LogAndPrint(string), which writes and flushes through the default file log writer of one shared
 * static ApplicationBase. AppName is shared state read each time a report header is built, and
 * Initialize replaces its default.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Windows.Shell;
using Microsoft.VisualBasic.ApplicationServices;

namespace DRALAVIK.Utilities.Logging
{
    public static class Logger
    {
        /// <summary>
        /// Used in every report header; it keeps this default until Initialize overwrites it.
        /// </summary>
        static string AppName = "Plugin";
        /// <summary>
        /// Single shared instance whose Log.DefaultFileLogWriter backs both LogAndPrint and
        /// FullLogFileName.
        /// </summary>
        static readonly ApplicationBase MyApplication = new ApplicationBase();

        // This function should be called before the use of Logger
        static public void Initialize(string applicationName)
        {
            AppName = applicationName;
        }

        /// <summary>
        /// Builds the report in this order: assembly of the throwing method, the exception's
        /// message and ToString, one block per frame of the exception's own stack trace, then one
        /// block per frame of the current call stack.
        /// </summary>
        static private string ExMsgFormat(Exception e)
        {
            var sb = new StringBuilder();
            try
            {
                string strAssembly, strFileName;

                // TargetSite is null when no throwing method is known, so the ?. leaves both
                // strings null and the header prints empty values.
                strAssembly = e.TargetSite?.ReflectedType.Assembly.ToString();
                strFileName = e.TargetSite?.ReflectedType.Assembly.Location;
                sb.Clear();

                sb.AppendLine("             Plugin for " + AppName + " - ERROR                         ");
                sb.AppendLine("===================================================================");
                sb.AppendLine("Assembly information:");
                sb.AppendLine(strAssembly ?? "");
                sb.AppendLine("file name: " + strFileName);
                sb.AppendLine("===================================================================");
                sb.AppendLine("");

                sb.AppendLine("Exception");
                sb.AppendLine("\"" + e.Message + "\"");
                sb.AppendLine("occured in Function \"" + e.TargetSite?.Name + "\"");
                sb.AppendLine("Details:");
                sb.AppendLine(e.ToString() ?? "");
                sb.AppendLine("");
                sb.AppendLine("===================================================================");
                sb.AppendLine("");
                sb.AppendLine("Exception Call stack:");
                sb.AppendLine("");

                // StackTrace(e) reads the frames recorded in the exception, so these blocks show
                // where it was thrown rather than where it is being reported.
                foreach (var sf in new StackTrace(e).GetFrames())
                {
                    var meth = sf.GetMethod();
                    Type dt = meth.DeclaringType;
                    Assembly asm = dt.Assembly;
                    string eTypeName = dt.ToString();
                    string eMethodName = meth.Name;
                    string eAssemblyName = asm.ToString();
                    string eAssemblyFile = asm.Location;

                    sb.AppendLine(eTypeName + "." + eMethodName);
                    sb.AppendLine("   in Assembly: " + eAssemblyName);
                    sb.AppendLine("      File name : " + eAssemblyFile);
                    sb.AppendLine("");
                }

                sb.AppendLine("");
                sb.AppendLine("===================================================================");
                sb.AppendLine("");

                sb.AppendLine("Complete Call stack:");
                sb.AppendLine("");
                // The parameterless StackTrace captures the stack at this point, so the first
                // frames are ExMsgFormat itself and the ShowExceptionMessage or LogAndPrint call
                // that reached it.
                foreach (var sf in new StackTrace().GetFrames())
                {
                    MethodBase meth = sf.GetMethod();
                    Type dt = meth.DeclaringType;
                    Assembly asm = dt.Assembly;
                    string eTypeName = dt.ToString();
                    string eMethodName = meth.Name;
                    string eAssemblyName = asm.ToString();
                    string eAssemblyFile = asm.Location;

                    sb.AppendLine(eTypeName + "." + eMethodName);
                    sb.AppendLine("   in Assembly: " + eAssemblyName);
                    sb.AppendLine("      File name : " + eAssemblyFile);
                    sb.AppendLine("");
                }

                sb.AppendLine("");
                sb.AppendLine("===================================================================");
                sb.AppendLine("");

                sb.AppendLine("Please send this error message to DRALAVIK");
                sb.AppendLine("e-mail address: support@vendor.example");

                return sb.ToString();
            }
            catch (Exception eEx)
            {
                // If formatting throws, the plain e.ToString() is the fallback. When the builder
                // already holds text, the partial report followed by the formatting exception is
                // returned instead, and any failure in that step is swallowed so the caller still
                // gets a string.
                string str = e.ToString();
                if (sb != null)
                    try
                    {
                        
                        if (sb.ToString() != "")
                        {
                            sb.AppendLine("");
                            sb.AppendLine("");

                            sb.AppendLine("####################################################################");
                            sb.AppendLine("");
                            sb.AppendLine("Exception in ExMsgFormat: ");

                            sb.AppendLine(eEx.ToString());

                            str = sb.ToString();
                        }                        
                    }
                    catch
                    {
                    }
                return str;
            }
        }

        static public void ShowExceptionMessage(string str, Exception e)
        {
            string Txt = ExMsgFormat(e);

            // A non-empty caption is logged as its own entry before the report, and the dialog
            // shows it on a line above the report; an empty caption logs and shows the report
            // alone.
            if (! str.Equals(""))
            {
                // Log it for emergency
                LogAndPrint(str);
                LogAndPrint(Txt);
                Txt = str + Environment.NewLine + Txt;
            }
            else
            {
                LogAndPrint(Txt);
            }

            MsgDialog dlg = new MsgDialog {textBox = {Text = Txt}};

            dlg.ShowDialog();
        }
        
        /// <summary>
        /// Overwrite Error Handling in Plugin.dll systems
        /// Show the complete stack tracke in a
        /// text dialog windows.
        /// </summary> 
        static public void ShowExceptionMessage(Exception e)
        {
            // Passes an empty caption so only the report is logged and displayed.
            ShowExceptionMessage("", e);
        }



        /// <summary>
        /// Conditional("DEBUG") drops calls to this method from callers compiled without the DEBUG
        /// symbol; the body is empty in either case.
        /// </summary>
        [Conditional("DEBUG")]
        static public void DebugPrint(string s)
        {
        }



        static public void LogAndPrint(string s)
        {
            var strTime = DateTime.Now + " : ";
            // If the timestamp prefix is 22 characters long, every line break in s is followed by
            // 22 spaces, so multi-line text such as a report stays aligned under the first line's
            // message.
            var patch = Environment.NewLine + new string(' ', strTime.Length );
            string result = strTime + s.Replace(Environment.NewLine, patch);

            MyApplication.Log.DefaultFileLogWriter.WriteLine(result);
            // Flushing after each write pushes the entry to the file at once instead of leaving it
            // in the writer's buffer.
            MyApplication.Log.DefaultFileLogWriter.Flush();
        }

        static public void LogAndPrint(Exception ex)
        {
            LogAndPrint(ExMsgFormat(ex));
        }

        /// <summary>
        /// Path of the file the shared default log writer writes to, for callers that need to
        /// locate the log.
        /// </summary>
        static public string FullLogFileName => MyApplication.Log.DefaultFileLogWriter.FullLogFileName;
    }
}
