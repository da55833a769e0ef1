/*
 * Imports L3D files through an Importer and turns each support it reports into drawing objects
 * through SupportBuilder.BuildFromL3D. The static handlers share state across one import.
 * Importer_Processing records the file being processed and drives a progress meter, the two log
 * filters collect error and warning lines tagged with that file, and Importer_Finished prints
 * those lines, drops the meter and clears the list. Messages carry whatever currentL3Dfile holds,
 * so Processing must run for a file before its log messages arrive if they are to carry the right
 * name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using DRALAVIK.AutoCAD3D.Plugin.Properties;
using DRALAVIK.Support.Interface;
using DRALAVIK.Support.L3D;

namespace DRALAVIK.AutoCAD3D.Plugin {
    internal static class L3DfileFuncs {
        // needed for Progress Meter - Importer_Processing()
        private static ProgressMeter progress;
        private static string currentL3Dfile;
        /// <summary>
        /// Created on the first message that passes AddLogToList, or on any non-empty
        /// SupportBuilder message, and set back to null by Importer_Finished once its lines are
        /// printed.
        /// </summary>
        private static List<KeyValuePair<string, string>> LogMessages;

        public static void SelectL3DFiles() {
            ImportL3DFile(null);
        }
        private static void Importer_Exception(System.Exception ex) {
            string Command = "L3Dimport";
            string L3Dcontent = string.Empty;
            string Msg =
                "=========================================================================" + GlobalConsts.CRLF +
                $"AutoCAD version information: {Autodesk.AutoCAD.ApplicationServices.Core.Application.Version}{GlobalConsts.CRLF}{GlobalConsts.CRLF}"
                                                                                     + "DRALAVIK plugin command \"" + Command + "\" caused exception" + GlobalConsts.CRLF +
                "=========================================================================" + GlobalConsts.CRLF;
            Msg += "L3D file name: " + currentL3Dfile + GlobalConsts.CRLF;

            // Any failure reading the file is ignored. A missing, unreadable or empty file ends in
            // the "could not read" line instead of the file content.
            try {
                if (File.Exists(currentL3Dfile)) {
                    L3Dcontent = File.ReadAllText(currentL3Dfile, Encoding.UTF8);
                } else {
                    Msg = Msg + "File does not exist: " + currentL3Dfile + GlobalConsts.CRLF;
                }
            } catch { /* okay if I fail */ }

            if (string.IsNullOrEmpty(L3Dcontent))
                Msg = Msg + "Could Not read content AddressOf L3D file" + GlobalConsts.CRLF;
            else {
                Msg = Msg + "L3D file content:" + GlobalConsts.CRLF;
                Msg += L3Dcontent;
            }

            Msg +=
            "=========================================================================" + GlobalConsts.CRLF;

            GlobalFunctions.ShowExceptionMessage(Msg, ex);
        }
        public static void AddLogToList(string msg) {
            if (msg != null && msg != "") {
                // The match is case-insensitive and can fall anywhere in the text; for example,
                // "Part 3: Warning, no length" is kept, while "Part 3 built" is dropped.
                if (msg.ToLower().Contains("error") || msg.ToLower().Contains("warning")) {
                    if (LogMessages == null)
                        LogMessages = new List<KeyValuePair<string, string>>();
                    LogMessages.Add(new KeyValuePair<string, string>(currentL3Dfile, msg));
                }
            }
        }
        public static void AddSupportBuilderLogToList(string msg) {
            if (msg != null && msg != "") {
                if (LogMessages == null)
                    LogMessages = new List<KeyValuePair<string, string>>();
                // Only messages that start with these exact, case-sensitive prefixes are kept, and
                // warnings that mention "nut" in any case are dropped; for example,
                // "SupportBuilder (Warning) nut size missing" is skipped.
                if (msg.StartsWith("SupportBuilder (Error)") ||
                    (msg.StartsWith("SupportBuilder (Warning)") && !msg.ToLower().Contains("nut"))) {
                    LogMessages.Add(new KeyValuePair<string, string>(currentL3Dfile, msg));
                }
            }
        }
        public static void ImportL3DFile(string fname) {
            string[] FnameArray = null;
            // With no file name, the importer receives a null list together with the dialog filter
            // and the last-used L3D folder.
            if (!string.IsNullOrEmpty(fname))
                FnameArray = new string[] { fname };
            Importer importer = new Importer(FnameArray, false) {
                Filter = Resources.FileOpenDialog_L3D_FilterText,
                Path = PluginSettings.Instance.CurrentL3Dpath
            };
            importer.Processing += Importer_Processing;
            importer.UnsupportedVersion += Importer_UnsupportedVersion;
            importer.Finished += Importer_Finished;
            ((IFactory)importer).Hint += Importer_Hint;
            ((IFactory)importer).Log += AddLogToList;
            ((IFactory)importer).Exception += Importer_Exception;
            // SupportBuilder.Log is a static event, so the handler is attached only around Build
            // and detached afterwards; this keeps later builds from adding to this import's list.
            SupportBuilder.Log += AddSupportBuilderLogToList;
            ((IFactory)importer).NewSupport += SupportBuilder.BuildFromL3D;
            ((IFactory)importer).Build();
            SupportBuilder.Log -= AddSupportBuilderLogToList;

            // Only save the folder if something changed.
            if (!importer.Path.Equals(PluginSettings.Instance.CurrentL3Dpath)) {
                // importer.Path is read after Build, so the folder the import ended up using is
                // the one that gets stored.
                PluginSettings.Instance.CurrentL3Dpath = importer.Path;
                PluginSettings.Instance.SaveUserSettings();
            }
        }
        private static void Importer_Processing(int current, int numFiles, string filename) {
            // This is set first so that log messages raised while this file is processed are
            // tagged with its name.
            currentL3Dfile = filename;
            GlobalFunctions.LogAndPrint(string.Format(Resources.Processing_file_X0_of_X1_X2, current, numFiles, Path.GetFileName(filename)));
            // Zooming to each new support is turned on only when a single file is imported.
            SupportBuilder.UseZoomToSupport = numFiles == 1;
            // A current of 0 draws no meter step. The meter is created on file 1 with the total as
            // its limit, so for 3 files it is started and stepped at 1 and stepped again at 2 and
            // 3.
            if (current != 0) {
                if (current == 1) {
                    progress = new ProgressMeter();
                    progress.SetLimit(numFiles);
                    progress.Start(string.Format(Resources.Importing_L3D_files, numFiles));
                    progress.MeterProgress();
                } else {
                    progress?.MeterProgress();
                }
            }
            // Pumps pending window messages so the printed line and the meter repaint between
            // files.
            System.Windows.Forms.Application.DoEvents();
        }

        private static string FinishedMessage(int sum) {
            // A sum of 1 picks the singular text; any other count, including 0, goes through the
            // formatted plural text.
            return sum == 1 ? Resources.Import_of_one_L3D_file_finished : string.Format(Resources.Import_of_X0_L3D_files_finished, sum);
        }
        private static void Importer_Finished(int sum) {
            progress?.Stop();
            progress?.Dispose();
            // Nulled after disposal, so a stray progress?.MeterProgress() does nothing until the
            // next import creates a new meter.
            progress = null;
            SupportBuilder.SkipNextL3D = false;
            Application.DocumentManager.MdiActiveDocument.Editor.Regen();
            bool ErrorFound = false;
            // Each collected message is printed as "file : message" on its own line, and status
            // bar pane 3 gets the summary. The list is then cleared so the next import starts
            // empty.
            if (LogMessages?.Count > 0) {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> kvp in LogMessages) {
                    sb.AppendLine(kvp.Key + " : " + kvp.Value);
                }
                if (sb.Length > 0) {
                    ErrorFound = true;
                    string msg = string.Format(Resources.L3D_import_with_errors, FinishedMessage(sum));
                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(msg + Environment.NewLine + sb.ToString() + Environment.NewLine);
                    Application.StatusBar.Panes[3].Text = msg;
                }
                LogMessages = null;
            }
            // When nothing was collected, only the plain finished text is shown, on the command
            // line and in pane 3.
            if (!ErrorFound) {
                string msg = FinishedMessage(sum);
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(msg ?? "");
                Application.StatusBar.Panes[3].Text = msg;
            }
        }
        private static void Importer_UnsupportedVersion(string version, string filename) {
            GlobalFunctions.LogAndPrint(string.Format(Resources.Unsupported_version_X0_of_file_X1, version, filename));
        }
        private static void Importer_Hint(Hint hint) {
            // Only these two hints are printed; any other hint is ignored.
            switch (hint) {
                case Hint.CommentOutOfLine:
                    GlobalFunctions.LogAndPrint(Resources.Comment_sign_found_not_at_the_beginning_of_the_line);
                    break;
                case Hint.NoPartsFound:
                    GlobalFunctions.LogAndPrint(Resources.No_parts_found_aborting_L3D_file_processing);
                    break;
            }
        }

    }
}
