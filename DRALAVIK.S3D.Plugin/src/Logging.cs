/*
 * Provides the plug-in's diagnostics: an INI file helper that edits a temporary working copy, and
 * a static logger with text formatters. Logger.Mylog drops any message whose level is above
 * PluginSettings.Instance.LogLevel. It adds a local timestamp and sends the text to both host
 * error logs, then appends it to a log file. That file's name is worked out on the first write and
 * cached in a static field for the rest of the process. The write steps catch their own
 * exceptions, so a failed log write does not reach the caller. Formatters turn positions, vectors,
 * doubles and 4x4 matrices into readable text for these messages.
 */
using System;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace DRALAVIK.S3D.Plugin
{
    #region Logging

    /// <summary>
    /// Reads and writes go to a temporary copy made in the constructor. The INI file itself changes
    /// only when Save copies that copy back over it, so dropping the object without calling Save
    /// leaves the file as it was.
    /// </summary>
    internal class IniFile
    {
        readonly string IniFilePath;
        /// <summary>
        /// Path of the working copy that every Read and Write targets, instead of IniFilePath.
        /// </summary>
        readonly string TempFilePath;

        /// <summary>
        /// Win32 call that writes a key into an INI file, creating the section and key when they
        /// are absent.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern long WritePrivateProfileString(string Section, string Key, string Value, string FilePath);

        /// <summary>
        /// Win32 call that copies the key's value into RetVal, or Default when the key is missing,
        /// limited to Size characters.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string Section, string Key, string Default, StringBuilder RetVal, int Size, string FilePath);

        public IniFile(string IniPath) 
        {
            IniFilePath = IniPath;
            // GetTempFileName creates an empty, uniquely named file. If the INI file does not
            // exist, the working copy stays empty and a later Save creates the INI file from it.
            TempFilePath = Path.GetTempFileName();
            if (File.Exists(IniFilePath))
            {
                // Overwrite must be allowed because GetTempFileName has already created the target
                // file.
                File.Copy(IniFilePath, TempFilePath, true);
            }
        }

        public string Read(string Section, string Key)
        {
            StringBuilder RetVal = new StringBuilder(255);
            // The buffer holds 255 characters, so longer values come back cut short. A missing key
            // returns the empty default.
            GetPrivateProfileString(Section, Key, "", RetVal, 255, TempFilePath);
            return RetVal.ToString();
        }

        public void Write(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, TempFilePath);
        }

        public bool KeyExists(string Section, string Key)
        {
            // A key whose value is empty counts as absent, because Read returns the same empty
            // string in both cases.
            return Read(Section, Key).Length > 0;
        }

        public void Save()
        {
            // Replaces the INI file with the working copy, carrying over every Write made since
            // construction.
            File.Copy(TempFilePath, IniFilePath, true);
        }


    }

    internal static class Logger
    {
        public const string cLDelimiter = "|";
        #region locals for defining LDebugMode
        /// <summary>
        /// Goes through the lazily loaded singleton on each use, so a changed LogLevel applies from
        /// the next message on.
        /// </summary>
        static PluginSettings Settings
        {
            get { return PluginSettings.Instance; }
        }
        #endregion

        #region formatting
        public static string Vector(Ingr.SP3D.Common.Middle.Position p)
        {
            return Vector(p.X, p.Y, p.Z);
        }

        public static string Vector(Ingr.SP3D.Common.Middle.Vector v)
        {
            return Vector(v.X, v.Y, v.Z);
        }

        public static string Vector(double x, double y, double z)
        {
            string Str;
            Str = "( " + SDouble(x) + ", " + SDouble(y) + ", " + SDouble(z) + " )";
            return Str;
        }

        public static string SDouble(double d)
        {
            string str;
            // Magnitudes between 1e-12 and 0.0001, or above 1,000,000, use the default ToString so
            // their digits are kept. Every other value, including zero and anything below 1e-12,
            // uses three fixed decimals in the current culture. For example, 1.23456 gives "1.235"
            // and 0.00005 gives "5E-05".
            if ((Math.Abs(d) < 0.0001 && Math.Abs(d) > 0.000000000001 ) || Math.Abs(d) > 1000000)
            {
                str = d.ToString();
            }
            else
            {
                str = d.ToString("####0.000");
            }
            return str;
        }
        #endregion 

        #region Logging
        #region constants
        private static readonly string NL = Environment.NewLine;
        #endregion
        #region local variables
        /// <summary>
        /// Set on the first file write and reused afterwards. Later changes to LogFilePath or to
        /// the timestamp option therefore do not switch files within the same process.
        /// </summary>
        private static string LogFileName = null;
        #endregion

        #region static private methods

        private static string ExMsgFormat(System.Exception e)
        {
            // Produces several lines: the message, the name of the throwing method (empty when
            // TargetSite is null), then the full ToString text including the stack trace.
            return string.Format("An {0} Exception occured in Function {1}" + NL
                + "Details:" + NL + "{2}", e.Message, e.TargetSite?.Name, e.ToString());
        }

        #endregion

        #region Logging Methods

        /// <summary>
        /// Labels the text with the assembly's full name and version. If reading those fails, the
        /// placeholder labels are kept. The text is then sent to both the client error handler and
        /// the middle-tier error logger.
        /// </summary>
        private static void WriteToS3DLog(string strText, int lLevel = 90)
        {
            try
            {
                string lVersion = "x.x.x.x";
                string lCompany = "DRALAVIK S3D plugin";
                try
                {
                    lVersion = typeof(Logger).Assembly.GetName().Version.ToString();
                    lCompany = typeof(Logger).Assembly.GetName().FullName;
                }
                catch (System.Exception)
                {
                }
                Ingr.SP3D.Common.Client.Services.ClientServiceProvider.ErrHandler.LogError(lCompany + " Version(" + lVersion + ")", lLevel, strText);
                Ingr.SP3D.Common.Middle.Services.MiddleServiceProvider.ErrorLogger.Log(lCompany + " Version(" + lVersion + ": Error \"" + strText + "\")");
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Lower numbers mean more important messages; a message is kept only if its level is at
        /// most Settings.LogLevel. With the default setting of 100, a default-level message passes
        /// and a level-101 message is dropped.
        /// </summary>
        public static void Mylog(string strText, int lLevel = 100)
        {
            if (lLevel > Settings.LogLevel) return;
            try
            {
                // The timestamp is added once here, so both outputs receive identical text.
                string lTimedText = DateTime.Now.ToString("yyyy_MM_dd HH:mm:ss") + " : " + strText;
                WriteToS3DLog(lTimedText, lLevel);
                Mylog_OnlyLogFile(lTimedText, lLevel);
            }
            catch   // if something went wrong, do not try again to write
            {
            }
        }

        /// <summary>
        /// Exceptions log at level 90. A LogLevel between 90 and 99 keeps them while dropping
        /// ordinary default-level messages.
        /// </summary>
        public static void Mylog(System.Exception ex, int lLevel = 90)
        {
            Mylog(ExMsgFormat(ex),lLevel);
        }

        /// <summary>
        /// Inserts the current local time before the extension. For example, report.log becomes
        /// report_&lt;yyyyMMdd_HHmmss&gt;.log in the same folder.
        /// </summary>
        static string LogFileNameWithTimeStamp(string LogFileNameWithoutTimeStamp)
        {
            string LogDir = Path.GetDirectoryName(LogFileNameWithoutTimeStamp);
            string LogFileNameNoExt = Path.GetFileNameWithoutExtension(LogFileNameWithoutTimeStamp);
            string Ext = Path.GetExtension(LogFileNameWithoutTimeStamp);
            return Path.Combine(LogDir, string.Format("{0}_{1:yyyyMMdd_HHmmss}{2}", LogFileNameNoExt, DateTime.Now, Ext));
        }

        /// <summary>
        /// On the first call, an empty LogFilePath setting is filled with a file in the temp folder
        /// named after the assembly, with a .log extension. LogFileName is then fixed. With the
        /// timestamp option on, each process run writes to its own file.
        /// </summary>
        private static void Mylog_OnlyLogFile(string strText, long lLevel)
        {
            try
            {
                if (string.IsNullOrEmpty(LogFileName))
                {
                    if (string.IsNullOrEmpty(Settings.LogFilePath))
                    {
                        // Assigning the setting marks the settings as changed, but nothing here
                        // saves them.
                        Settings.LogFilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.ChangeExtension(Path.GetFileName(System.Reflection.Assembly.GetExecutingAssembly().Location), "log"));
                    }
                    if (Settings.LogFileNameWithTimeStamp)
                    {
                        LogFileName = LogFileNameWithTimeStamp(Settings.LogFilePath);
                    }
                    else
                    {
                        LogFileName = Settings.LogFilePath;
                    }
                }
                WriteToFile(LogFileName, strText);
            }
            catch (System.Exception)
            {
            }
        }

        private static void WriteToFile(string filename, string txt)
        {
            try
            {
                // FileMode.Append creates the file when needed and writes at its end. The stream
                // is opened and closed for each line, so no file handle stays open between
                // messages.
                using (System.IO.StreamWriter output = new System.IO.StreamWriter(new System.IO.FileStream(filename, System.IO.FileMode.Append, System.IO.FileAccess.Write)))
                {
                    output.WriteLine(txt);
                }
            }
            catch (System.Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Writes the 16 values with two decimals in rows of four. Each row is indented by five
        /// spaces and each value is followed by a tab. A new line starts after values 4, 8, 12 and
        /// 16, so the text ends with an indented empty line.
        /// </summary>
        public static string OutputMatrix(Ingr.SP3D.Common.Middle.Matrix4X4 oM)
        {
            string strText = "     ";
            int k;
            for (k = 0; k <= 15; k++)
            {

                strText = strText + oM.GetIndexValue(k).ToString("0.00") + TAB;

                if ((k + 1) % 4 == 0)
                {
                    strText += NL + "     ";
                }
            }
            return strText;
        }

        #endregion // logging

        #region constants
        /// <summary>
        /// Declared below its use, but static initializers run before any Logger member is called,
        /// so OutputMatrix always finds it set.
        /// </summary>
        private static readonly string TAB = "\t";
        #endregion
    }
    #endregion // Logging
}
