/*
 * Runs L3D file imports by creating an Importer, wiring its events to the static handlers here and
 * calling Build through its IFactory interface. The handlers share static state:
 * Importer_Processing sets currentL3Dfile, which later log entries and exception reports attach
 * to, and creates or steps the ProgressMeter. The log handlers collect error and warning lines
 * into LogMessages. Importer_Finished removes the meter, regenerates the drawing, prints either
 * the collected messages or a plain completion message, and then clears the list. Failures are
 * reported together with the file's content and turned into an L3DImportAbortException.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;

using static DRALAVIK.LICAD.Versions;
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.L3D;
using DRALAVIK.Support.OLE.Project;

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

using app = Autodesk.AutoCAD.ApplicationServices.Application;
using MessageBox = System.Windows.Forms.MessageBox;

namespace DRALAVIK.AutoCAD.Plugin
{
    internal static class L3DfileFuncs
    {
        /// <summary>
        /// These three fields carry state between the event handlers during an import and are
        /// shared by every import in the process.
        /// </summary>
        static ProgressMeter progress;
        static string currentL3Dfile;
        static List<KeyValuePair<string, string>> LogMessages;
        /// <summary>
        /// Starts an import without a file name, so the Importer receives a null file list.
        /// </summary>
        public static void SelectL3DFiles()
        {
            ImportL3DFile(null);

        }

        /// <summary>
        /// Reports the failure and then always throws L3DImportAbortException. An
        /// UnKnownVersionException gets a version alert; anything else gets a report with the
        /// AutoCAD version, the current file name and, when readable, the file's full UTF-8
        /// content.
        /// </summary>
        private static void Importer_Exception(Exception ex)
        {
            if (ex is UnKnownVersionException versionEx)
            {
                Importer_UnKnownVersionException(versionEx);
            }
            else
            {
                string cmd = "L3Dimport";
                string fileContent = string.Empty;
                var sb = $"========================================================================={GlobalConsts.CRLF}AutoCAD version information: {Autodesk.AutoCAD.ApplicationServices.Core.Application.Version}{GlobalConsts.CRLF}{GlobalConsts.CRLF}DRALAVIK plugin command \"{cmd}\" caused exception{GlobalConsts.CRLF}========================================================================={GlobalConsts.CRLF}";
                sb += $"L3D file name: {currentL3Dfile}{GlobalConsts.CRLF}";
                // Read errors are swallowed so that a failed read still produces a report. A
                // missing, unreadable or empty file leaves fileContent empty and adds the
                // could-not-read line instead.
                try
                {
                    if (File.Exists(currentL3Dfile))
                    {
                        fileContent = File.ReadAllText(currentL3Dfile, Encoding.UTF8);
                    }
                    else
                    {
                        sb += $"File does not exist: {currentL3Dfile}{GlobalConsts.CRLF}";
                    }
                }
                catch
                {
                }
                if (string.IsNullOrEmpty(fileContent))
                {
                    sb += $"Could Not read content AddressOf L3D file{GlobalConsts.CRLF}";
                }
                else
                {
                    sb += $"L3D file content:{GlobalConsts.CRLF}";
                    sb += fileContent;
                }
                sb += $"========================================================================={GlobalConsts.CRLF}";

                GlobalFunctions.ShowExceptionMessage(sb, ex);
            }
            throw new L3DImportAbortException($"L3D import aborted");
        }

        static void Importer_UnKnownVersionException(UnKnownVersionException uvex)
        {
            var pluginVersion = Assembly.GetCallingAssembly().GetName().Version;
            FileInfo fi = new FileInfo(currentL3Dfile);
            // Missing major or minor parts are shown as '?'; for example, major 5 with no minor
            // prints 5.?. A hint, when present, is added in parentheses after LICAD.
            var unknownMajor = uvex.UnknownMajorVersion.HasValue ? uvex.UnknownMajorVersion.Value.ToString() : "?";
            var unknownMinor = uvex.UnknownMinorVersion.HasValue ? uvex.UnknownMinorVersion.Value.ToString() : "?";
            var hint = string.IsNullOrEmpty(uvex.Hint) ? string.Empty : $" ({uvex.Hint})";
            StringBuilder sr = new StringBuilder();
            sr.AppendLine($"Your DRALAVIK plugin for AutoCAD has the version number {pluginVersion.Major}.{pluginVersion.Minor}");
            sr.AppendLine($"and the selected L3D file \"{fi.Name}\" was build by LICAD{hint} version {unknownMajor}.{unknownMinor}.");
            sr.AppendLine();
            sr.AppendLine($"This file version is not supported by the current plugin.");
            sr.AppendLine($"Please look on our WEB site, if an update for this plugin is available!");

            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(sr.ToString());


        }
        /// <summary>
        /// Keeps only messages that contain 'error' or 'warning' in any letter case, tagged with
        /// currentL3Dfile. For example, 'Warning: pipe skipped' is kept and 'Done' is dropped; null
        /// and empty messages are ignored.
        /// </summary>
        public static void AddLogToList(string msg)
        {
            if (msg is not null && msg != "")
            {
                if (msg.ToLowerInvariant().Contains("error") || msg.ToLowerInvariant().Contains("warning"))
                {
                    if (LogMessages is null)
                        LogMessages = new List<KeyValuePair<string, string>>();
                    LogMessages.Add(new KeyValuePair<string, string>(currentL3Dfile, msg));
                }
            }

        }

        public static void AddSupportBuilderLogToList(string msg)
        {
            if (msg is not null && msg != "")
            {
                // The list is created for any non-empty message, even one that the filter below
                // then rejects.
                if (LogMessages is null)
                    LogMessages = new List<KeyValuePair<string, string>>();
                    // && binds tighter than ||. Every message starting with 'SupportBuilder
                    // (Error)' is kept, while one starting with 'SupportBuilder (Warning)' is kept
                    // only if it does not contain 'nut' in any letter case.
                    if (
                        msg.StartsWith("SupportBuilder (Error)")
                    ||  msg.StartsWith("SupportBuilder (Warning)")
                    &&  !msg.ToLowerInvariant().Contains("nut")
                    )
                {
                    LogMessages.Add(new KeyValuePair<string, string>(currentL3Dfile, msg));
                }
            }
        }

        public static void ImportL3DFile(string fname)
        {
            string[] selectedFiles = null;
            // A non-empty name becomes a one-element file list. A null or empty name leaves the
            // list null, as SelectL3DFiles does.
            if (!string.IsNullOrEmpty(fname))
            {
                selectedFiles = new string[] { fname };

            }

            // Clears the globally selected pipe and support before the import runs.
            GlobalObjects.SelectedSupportOid = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
            GlobalObjects.SelectedPipeOid = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;

            Importer importer = new Importer(selectedFiles, false)
            {
                Filter = DRALAVIK.AutoCAD.Plugin.Properties.Resources.FileOpenDialog_L3D_FilterText,
                Path = Settings.Instance.Settings3D.CurrentL3Dpath
            };
            importer.Processing += Importer_Processing;
            importer.UnsupportedVersion += Importer_UnsupportedVersion;
            importer.Finished += Importer_Finished;

            // Hint, Log, Exception and NewSupport are reached through the IFactory interface, and
            // NewSupport is routed to SupportBuilder.BuildFromL3D.
            Support.Interface.IFactory factory = importer;
            factory.Hint += Importer_Hint;
            factory.Log += AddLogToList;
            factory.Exception += Importer_Exception;
            // SupportBuilder.Log is a static event, so the handler is removed once Build returns.
            // Otherwise each import would add another copy and every message would be logged
            // again.
            SupportBuilder.Log += AddSupportBuilderLogToList;
            factory.NewSupport += SupportBuilder.BuildFromL3D;
            factory.Build();
            SupportBuilder.Log -= AddSupportBuilderLogToList;

            // Path is defined in library Support
            if (!importer.Path.Equals(Settings.Instance.Settings3D.CurrentL3Dpath))
            {
                // User settings are saved only when Build has left the importer with a path
                // different from the stored one.
                Settings.Instance.Settings3D.CurrentL3Dpath = importer.Path;
                Settings.Instance.SaveUserSettings();
            }

        }

        /// <summary>
        /// When current is 1, a meter is created with limit numFiles and stepped once, and higher
        /// values step it again; for example, 3 files reported as 1, 2, 3 step it three times. When
        /// current is 0, only the current file and the message are updated.
        /// </summary>
        static void Importer_Processing(int current, int numFiles, string filename)
        {
            currentL3Dfile = filename;
            GlobalFunctions.LogAndPrint(String.Format(Properties.Resources.Processing_file_X0_of_X1_X2, current, numFiles, Path.GetFileName(filename)));
            // Zooming to each built support is enabled only for a single-file import.
            SupportBuilder.UseZoomToSupport = (numFiles == 1);
            switch (current)
            {
                case 0:
                    // Action: Build()
                    break;
                case 1:
                    // Init progress indications in the status bar
                    progress = new ProgressMeter();
                    progress.SetLimit(numFiles);
                    progress.Start(String.Format(Properties.Resources.Importing_L3D_files, numFiles));
                    progress.MeterProgress();
                    break;
                default:
                    // Update progress indications in the status bar
                    if (!(progress is null)
                    )
                        progress.MeterProgress();
                    break;
            }
            // Pumps Windows messages so that the status bar and command line repaint during a long
            // import.
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Uses the singular resource text for exactly one file and the formatted plural text for
        /// any other count, including zero.
        /// </summary>
        private static string FinishedMessage(int sum)
        {
            if (sum == 1)
            {
                return Properties.Resources.Import_of_one_L3D_file_finished;
            }

            return String.Format(Properties.Resources.Import_of_X0_L3D_files_finished, sum);
        }
        /// <summary>
        /// Stops and disposes the meter, resets SupportBuilder.SkipNextL3D and regenerates the
        /// view. Any exception is swallowed, so this completion handler never throws.
        /// </summary>
        static void Importer_Finished(int sum)
        {
            try
            {
                if (!(progress is null))
                {
                    progress.Stop();
                    progress?.Dispose();
                    progress = null;
                }
                SupportBuilder.SkipNextL3D = false;
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Regen();
                bool displayLogMessages = false;
                // Each collected entry is printed as 'file : message', and the list is then
                // dropped so the next import starts empty. With no entries, only the completion
                // message is shown.
                if (!(LogMessages is null) && LogMessages.Count > 0)
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    foreach (KeyValuePair<string, string> kvp in LogMessages)
                    {
                        sb.AppendLine($"{kvp.Key} : {kvp.Value}");

                    }
                    if (sb.Length > 0)
                    {
                        displayLogMessages = true;
                        var message = String.Format(Properties.Resources.L3D_import_with_errors, FinishedMessage(sum));
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage($"{message}{Environment.NewLine}{sb}{Environment.NewLine}");
                        // Pane index 3 of the application status bar receives the same summary
                        // text in both branches.
                        Autodesk.AutoCAD.ApplicationServices.Application.StatusBar.Panes[3].Text = message;
                    }
                    LogMessages = null;
                }
                if (!displayLogMessages)
                {
                    var message = FinishedMessage(sum);
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(message ?? "");
                    Autodesk.AutoCAD.ApplicationServices.Application.StatusBar.Panes[3].Text = message;
                }

            }
            catch (Exception)
            {

            }
        }

        private static void Importer_UnsupportedVersion(string version, string filename)
        {
            GlobalFunctions.LogAndPrint(String.Format(Properties.Resources.Unsupported_version_X0_of_file_X1, version, filename));
        }

        /// <summary>
        /// Only two hint values produce output; any other hint is ignored.
        /// </summary>
        private static void Importer_Hint(Support.Interface.Hint hint)
        {
            switch (hint)
            {
                case Support.Interface.Hint.CommentFoundOutsideFirstColumn:
                    GlobalFunctions.LogAndPrint(Properties.Resources.Comment_sign_found_not_at_the_beginning_of_the_line);
                    break;
                case Support.Interface.Hint.NoPartsFound:
                    GlobalFunctions.LogAndPrint(Properties.Resources.No_parts_found_aborting_L3D_file_processing);
                    break;
            }
        }

    }
}
