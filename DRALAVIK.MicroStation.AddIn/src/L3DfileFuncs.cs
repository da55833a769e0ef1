/*
 * Imports L3D files into the active DGN model. ImportL3DFile builds an importer, wires its events
 * to the handlers here and to SupportBuilder, runs Build and then stores the folder it ended on.
 * The static currentL3Dfile is set by the processing handler for each file and read by the log and
 * exception handlers, so their messages name the file in work. Error and warning lines build up in
 * LogMessages over the whole run and are shown together, then cleared, when the import finishes;
 * if there are none, a plain completion box appears.
 */
using System;
using System.IO;
using System.Text;
using Bentley.DgnPlatformNET;
using DRALAVIK.Support.Interface;
using L3D = DRALAVIK.Support.L3D;



namespace DRALAVIK.MicroStation.AddIn
{
    /// <summary>
    /// So contains Functions for placing L3D Support on DGN file
    /// </summary>
    static class L3DfileFuncs
    {
        private static string currentL3Dfile ;

        /// <summary>
        /// Starts an import with no preset file name; ImportL3DFile turns null into a null file
        /// list for the importer.
        /// </summary>
        public static void SelectL3DFiles()
        {
            ImportL3DFile(null);
        }

        /// <summary>
        /// Builds the dialog text from the calling assembly's major.minor version and the file's
        /// build version. A missing part shows as "?", e.g. major 5 with no minor gives "5.?".
        /// </summary>
        private static void Importer_UnKnownVersionException(DRALAVIK.LICAD.Versions.UnKnownVersionException uvex)
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetCallingAssembly();
            Version assemblyVersion = assembly.GetName().Version;
            var fileinfo = new System.IO.FileInfo(currentL3Dfile);
            string CADver = uvex.UnknownMajorVersion.HasValue ? uvex.UnknownMajorVersion.Value.ToString() : "?";
            string CADsubVer = uvex.UnknownMinorVersion.HasValue ? uvex.UnknownMinorVersion.Value.ToString() : "?";
            var versionHint = (String.IsNullOrEmpty(uvex.Hint)) ? string.Empty : (" (" + uvex.Hint + ")");
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Your DRALAVIK plugin for MicroStation has the version number " + assemblyVersion.Major + "."+ assemblyVersion.Minor);
            sb.AppendLine("and the selected L3D file \"" + fileinfo.Name + "\" was build by LICAD" + versionHint + " version " + CADver + "." + CADsubVer + ".");
            sb.AppendLine();
            sb.AppendLine("This file version is not supported by the current plugin.");
            sb.AppendLine("Please look on our WEB site, if an update for this plugin is available!");
            GlobalFunctions.ShowErrorMsgDlg(sb.ToString());
        }


        /// <summary>
        /// Unknown-version exceptions go to their own dialog and return early. Any other exception
        /// gets a report with a banner, the file name and the whole file text, read as UTF-8.
        /// ShowExceptionMessage then sends the report and the exception to the status bar and the
        /// logger.
        /// </summary>
        private static void Importer_Exception(Exception ex)
        {
            if (        ex is DRALAVIK.LICAD.Versions.UnKnownVersionException uvex)
            {
                Importer_UnKnownVersionException(uvex);
                return;
            }
         
            string errTxt = "L3Dimport";
            string l3Dcontent = string.Empty;
            
            string s =
              "=========================================================================" + GlobalConsts.CRLF +
              "MicroStation version information: \"MS Connect\"" + GlobalConsts.CRLF + GlobalConsts.CRLF +
              "DRALAVIK plugin command \"" + errTxt + "\" caused exception" + GlobalConsts.CRLF +
              "=========================================================================" + GlobalConsts.CRLF;
            s += "L3D file name: " + currentL3Dfile + GlobalConsts.CRLF;
            // Read failures are swallowed and leave l3Dcontent empty, which the next check reports
            // as unreadable.
            try
            {
                if (System.IO.File.Exists(currentL3Dfile))
                {
                    l3Dcontent = System.IO.File.ReadAllText(currentL3Dfile, Encoding.UTF8);
                }
                else
                {
                    s += "File does not exist: " + currentL3Dfile + GlobalConsts.CRLF;
                }
            }
            catch { }

            // An empty file and an unreadable one both take this branch.
            if (String.IsNullOrEmpty(l3Dcontent))
            {
                s += "Could Not read content AddressOf L3D file" + GlobalConsts.CRLF;
            }
            else
            {
                s += "L3D file content:" + GlobalConsts.CRLF;
                s += l3Dcontent;
            }
       
            s +=
              "=========================================================================" + GlobalConsts.CRLF;
 

            GlobalFunctions.ShowExceptionMessage(s, ex);
        }

        /// <summary>
        /// Pairs of file name and message. The list is created on first use and set to null once
        /// Importer_Finished has shown it.
        /// </summary>
        private static System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string,string>> LogMessages;

        public static void AddLogToList(string msg)
        {
            // Keeps only non-empty messages that contain "error" or "warning" in any case, e.g.
            // "Warning: x" is kept but a plain progress line is dropped.
            if (null != msg && "" != msg)
            {
                if (msg.ToLower().Contains("error") || msg.ToLower().Contains("warning"))
                {
                    if (null == LogMessages)
                        LogMessages = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
                    LogMessages.Add(new System.Collections.Generic.KeyValuePair<string, string>(currentL3Dfile, msg));
                }
            }
        }

        public static void AddSupportBuilderLogToList(string msg)
        {
            if (null != msg && "" != msg)
            {
                // The list is created even when the message is then discarded.
                if (null == LogMessages)
                    LogMessages = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();

                // The prefixes must match exactly and at the start. A warning containing "nut" in
                // any case is dropped, while errors are always kept.
                if (msg.StartsWith("SupportBuilder (Error)") 
                    ||(msg.StartsWith("SupportBuilder (Warning)") 
                       && !msg.ToLower().Contains("nut"))) // Nut not found ignore this Message
                {
                    LogMessages.Add(new System.Collections.Generic.KeyValuePair<string, string>(currentL3Dfile, msg));
                }
            }
        }


        /// <summary>
        /// A null or empty fname gives a null file list; otherwise a one-element array. The
        /// importer starts from the folder stored in PluginSettings.
        /// </summary>
        public static void ImportL3DFile(string fname)
        {
            string[] filenames = 
                string.IsNullOrEmpty(fname)
                    ? null
                    : new string[] { fname };
            var L3Dimporter = new DRALAVIK.Support.L3D.Importer(filenames, false)
            {
                Filter = Properties.Resources.FileOpenDialog_L3D_FilterText,
                Path = PluginSettings.Instance.CurrentL3Dpath
            };
            L3Dimporter.Processing += Importer_Processing;
            L3Dimporter.UnsupportedVersion += Importer_UnsupportedVersion;
            L3Dimporter.Finished += Importer_Finished;
            IFactory factory = L3Dimporter;
            factory.Hint += Importer_Hint;
            factory.Log += AddLogToList;
            factory.Exception += Importer_Exception;

            // SupportBuilder.Log is static, so it is subscribed only for the length of Build and
            // removed afterwards. Without the removal, each later import would add another handler
            // and store every message once more.
            SupportBuilder.Log += AddSupportBuilderLogToList;

            // Each support the importer produces is passed to SupportBuilder.Build.
            factory.NewSupport += SupportBuilder.Build;
            factory.Build();

            SupportBuilder.Log -= AddSupportBuilderLogToList;


            // When the importer's path differs from the stored one, it is saved to user settings
            // so the next import starts there.
            if (!L3Dimporter.Path.Equals(PluginSettings.Instance.CurrentL3Dpath) )
            {
                PluginSettings.Instance.CurrentL3Dpath = L3Dimporter.Path;
                PluginSettings.Instance.SaveUserSettings();
            }
        }

        static void Importer_Processing(int current, int numFiles, string filename)
        {
            // Set first, so later log and exception events for this file are tagged with its name.
            currentL3Dfile = filename;
            AddLogToList(string.Format(Properties.Resources.Processing_file_X0_of_X1_X2,current, numFiles, System.IO.Path.GetFileName(filename)));            
            // Zooming and interactive placing are used only when a single file is imported;
            // interactive is always true, so both depend only on numFiles.
            SupportBuilder.UseZoomToSupport = (1 == numFiles);
            bool interactive = true;
            SupportBuilder.UseInterActivePlacing = (1 == numFiles) && interactive;            
        }
        /// <summary>
        /// One file gives the singular text; any other count, including 0, is formatted into the
        /// plural text, e.g. 3.
        /// </summary>
        static string FinishedMessage(int sum)
        {
            if (1 == sum)
                return Properties.Resources.Import_of_one_L3D_file_finished;

            return string.Format(Properties.Resources.Import_of_X0_L3D_files_finished, sum);
        }
        static void Importer_Finished(int sum)
        {
            bool showedErrorMessage = false;
            // AppendLine always adds text, so any collected message leads to the single error
            // notification listing "file : message" lines. The list is then reset for the next
            // run.
            if (LogMessages?.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var info in LogMessages)
                {
                    sb.AppendLine(info.Key + " : " + info.Value);
                }

                if (sb.Length > 0)
                {
                    showedErrorMessage = true;
                    string msg = Properties.Resources.L3D_import_with_errors + ": " + FinishedMessage(sum);
                    // show detination "errors" or "warnings". the othe informations nor shown in message center.
                    var message = new NotifyMessageDetails(OutputMessagePriority.Error, msg, sb.ToString(), (NotifyTextAttributes)128, OutputMessageAlert.Dialog);
                    NotificationManager.OutputMessage(message);
                }
                LogMessages = null;
            }
            // The information box appears only when no error notification was shown.
            if(!showedErrorMessage)
                NotificationManager.OpenMessageBox( NotificationManager.MessageBoxType.OkCancel, FinishedMessage(sum), NotificationManager.MessageBoxIconType.Information);
        }

        static void Importer_UnsupportedVersion(string version, string filename)
        {
            // An unsupported version is only logged, not shown in a dialog.
            GlobalFunctions.LogAndPrint(string.Format(Properties.Resources.Unsupported_version_X0_of_file_X1, version, filename));
        }
        static void Importer_Hint(Support.Interface.Hint hint)
        {
            // Hints other than these two cases are ignored.
            switch (hint)
            {
                case Support.Interface.Hint.MisplacedComment:
                    GlobalFunctions.LogAndPrint(Properties.Resources.Comment_sign_found_not_at_the_beginning_of_the_line);
                    break;
                case Support.Interface.Hint.NoPartFound:
                    GlobalFunctions.LogAndPrint(Properties.Resources.No_parts_found_aborting_L3D_file_processing);
                    break;
            }
        }
    }
}
