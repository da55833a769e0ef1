/*
 * Runs the import of L3D files through an Importer and reports its progress, problems and result
 * on the command line. ImportL3DFile wires the importer's events and the static SupportBuilder.Log
 * to the handlers here, calls Build, and afterwards saves the importer's folder if it changed. The
 * handlers share static state: Importer_Processing records the current file, which the log and
 * exception handlers attach to their messages, and drives a progress meter that Importer_Finished
 * stops. Error and warning messages are collected during the import, then printed and cleared by
 * Importer_Finished.
 */
using Bricscad.ApplicationServices;
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;
using DRALAVIK.Support.L3D;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Teigha.Runtime;

namespace DRALAVIK.BricsCAD.Plugin
{
	internal static class L3DfileFuncs
	{
		static ProgressMeter progress;
		static string currentL3Dfile;
		static List<KeyValuePair<string, string>> LogMessages;

		/// <summary>
		/// Passing null leaves the importer with no initial files.
		/// </summary>
		public static void SelectL3DFiles()
		{
			ImportL3DFile(null);
		}

		/// <summary>
		/// Both branches report the problem and then throw L3DImportAbortException, so this handler
		/// never returns normally.
		/// </summary>
		private static void Importer_Exception(System.Exception ex)
		{
			// special for unknown file versions
			if (ex is DRALAVIK.LICAD.Versions.UnKnownVersionException uv)
			{
				Importer_UnKnownVersionException(uv);
			}
			else
			{
				// log exception
				string CmdName = "L3Dimport";
				string l3dcontent = string.Empty;
				string LogMessage =
				"=========================================================================" + GlobalConsts.CRLF +
				$"AutoCAD version information: {Bricscad.ApplicationServices.Application.Version}{GlobalConsts.CRLF}{GlobalConsts.CRLF}" +
				"DRALAVIK plugin command \"" + CmdName + "\" caused exception" + GlobalConsts.CRLF +
				"=========================================================================" + GlobalConsts.CRLF;
				LogMessage +=
				"L3D file name: " + currentL3Dfile + GlobalConsts.CRLF;
				// A read failure is ignored: a missing, unreadable or empty file leaves l3dcontent
				// empty, and the log then says the content could not be read.
				try
				{
					if (File.Exists(currentL3Dfile))
					{
						l3dcontent = File.ReadAllText(currentL3Dfile, Encoding.UTF8);
					}
					else
					{
						LogMessage += "File does not exist: " + currentL3Dfile + GlobalConsts.CRLF;
					}
				}
				catch { }
				if (string.IsNullOrEmpty(l3dcontent))
				{
					LogMessage +=
					"Could Not read content AddressOf L3D file" + GlobalConsts.CRLF;
				}
				else
				{
					LogMessage += "L3D file content:" + GlobalConsts.CRLF;
					LogMessage += l3dcontent;
				}
				LogMessage += "=========================================================================" + GlobalConsts.CRLF;
				GlobalFunctions.ShowExceptionMessage(LogMessage, ex);
			}
			// session has been aborted
			throw new L3DImportAbortException("L3D import aborted");
		}

		private static void Importer_UnKnownVersionException(DRALAVIK.LICAD.Versions.UnKnownVersionException uvex)
		{
			System.Version PluginVersion = Assembly.GetCallingAssembly().GetName().Version;
			FileInfo fi = new FileInfo(currentL3Dfile);
			// Absent version parts show as ?, so a major version 3 with no minor prints 3.?; a
			// non-empty Hint is appended in parentheses.
			string MajorVersion = uvex.UnknownMajorVersion.HasValue ? uvex.UnknownMajorVersion.Value.ToString() : "?";
			string MinorVersion = uvex.UnknownMinorVersion.HasValue ? uvex.UnknownMinorVersion.Value.ToString() : "?";
			string Sender = string.IsNullOrEmpty(uvex.Hint) ? string.Empty : $" ({uvex.Hint})";
			StringBuilder sb = new StringBuilder();
			sb.AppendLine($"Your DRALAVIK plugin for AutoCAD has the version number {PluginVersion.Major}.{PluginVersion.Minor}");
			sb.AppendLine("and the selected L3D file \"" + fi.Name + "\" was build by LICAD" + Sender + " version " + MajorVersion + "." + MinorVersion + ".");
			sb.AppendLine();
			sb.AppendLine("This file version is not supported by the current plugin.");
			sb.AppendLine("Please look on our WEB site, if an update for this plugin is available!");
			Bricscad.ApplicationServices.Application.ShowAlertDialog(sb.ToString());
		}
		public static void AddLogToList(string msg)
		{
			// Only non-empty messages whose lowercase text contains error or warning are kept,
			// paired with the file being processed.
			if (msg != null && msg != "")
			{
				if (msg.ToLowerInvariant().Contains("error") || msg.ToLowerInvariant().Contains("warning"))
				{
					if (LogMessages == null)
						LogMessages = new List<KeyValuePair<string, string>>();
					LogMessages.Add(new KeyValuePair<string, string>(currentL3Dfile, msg));
				}
			}
		}

		public static void AddSupportBuilderLogToList(string msg)
		{
			if (msg != null && msg != "")
			{
				if (LogMessages == null)
					LogMessages = new List<KeyValuePair<string, string>>();
				// && binds tighter than ||, so every message starting with SupportBuilder (Error)
				// is kept, while a SupportBuilder (Warning) message is kept only if its lowercase
				// text has no nut; for example, a warning that mentions Nut is dropped.
				if (msg.StartsWith("SupportBuilder (Error)") || msg.StartsWith("SupportBuilder (Warning)") && !msg.ToLowerInvariant().Contains("nut"))
				{
					LogMessages.Add(new KeyValuePair<string, string>(currentL3Dfile, msg));
				}
			}
		}

		public static void ImportL3DFile(string fname)
		{
			string[] initialFiles = null;
			if (!string.IsNullOrEmpty(fname))
			{
				initialFiles = new string[] { fname };
			}

			Importer importer = new Importer(initialFiles, false)
			{
				Filter = Properties.Resources.FileOpenDialog_L3D_FilterText,
				Path = Settings.Instance.Settings3D.CurrentL3Dpath
			};

			importer.Processing += Importer_Processing;
			importer.UnsupportedVersion += Importer_UnsupportedVersion;
			importer.Finished += Importer_Finished;

			((IFactory)importer).Hint += Importer_Hint;
			((IFactory)importer).Log += AddLogToList;
			((IFactory)importer).Exception += Importer_Exception;
			// SupportBuilder.Log is a static event, so it is unsubscribed after Build to stop
			// handlers piling up over repeated imports.
			SupportBuilder.Log += AddSupportBuilderLogToList;
			((IFactory)importer).NewSupport += SupportBuilder.BuildFromL3D;

			((IFactory)importer).Build();
			SupportBuilder.Log -= AddSupportBuilderLogToList;
			// The importer may change its Path during Build, and only a changed folder is written
			// back and saved.
			if (!importer.Path.Equals(Settings.Instance.Settings3D.CurrentL3Dpath))
			{
				Settings.Instance.Settings3D.CurrentL3Dpath = importer.Path;
				Settings.Instance.SaveUserSettings();
			}
		}

		private static void Importer_Processing(int current, int numFiles, string filename)
		{
			currentL3Dfile = filename;
			GlobalFunctions.LogAndPrint(string.Format(Properties.Resources.Processing_file_X0_of_X1_X2, current, numFiles, Path.GetFileName(filename)));
			// Zooming to each built support is turned on only when exactly one file is imported.
			SupportBuilder.UseZoomToSupport = 1 == numFiles;
			// For current 1 the meter is created with limit numFiles and stepped once, and each
			// higher value steps it again; 3 files therefore step at 1, 2 and 3, reaching 3 of 3.
			// A value of 0 leaves the meter untouched.
			switch (current)
			{
				case 0: break;
				case 1:
					progress = new ProgressMeter();
					progress.SetLimit(numFiles);
					progress.Start(string.Format(Properties.Resources.Importing_L3D_files, numFiles));
					progress.MeterProgress();
					break;
				default:
					progress?.MeterProgress();
					break;
			}
			// Lets pending window messages run, so the printed line and the meter update while the
			// import continues.
			System.Windows.Forms.Application.DoEvents();
		}

		/// <summary>
		/// A sum of 1 uses the singular text; any other count, 0 included, is formatted into the
		/// plural text.
		/// </summary>
		static string FinishedMessage(int sum) => (sum == 1 ? Properties.Resources.Import_of_one_L3D_file_finished : string.Format(Properties.Resources.Import_of_X0_L3D_files_finished, sum));

		private static void Importer_Finished(int sum)
		{
			// Any exception raised while reporting is caught and discarded at the end of this
			// handler.
			try
			{
				if (progress != null)
				{
					progress.Stop();
					progress.Dispose();
					progress = null;
				}

				SupportBuilder.SkipNextL3D = false;
				Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.Regen();

				bool foundErrrors = false;
				// Each collected entry becomes a line of the form file : message. The summary goes
				// to the command line and to status bar pane 3, and the list is reset for the next
				// import.
				if (LogMessages?.Count > 0)
				{
					StringBuilder sb = new StringBuilder();
					foreach (var kvp in LogMessages)
					{
						sb.AppendLine(kvp.Key + " : " + kvp.Value);
					}
					if (sb.Length > 0)
					{
						foundErrrors = true;
						string msg = string.Format(Properties.Resources.L3D_import_with_errors, FinishedMessage(sum));

						Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage($"{msg}{Environment.NewLine}{sb}{Environment.NewLine}");
						Bricscad.ApplicationServices.Application.StatusBar.Panes[3].Text = msg;
					}
					LogMessages = null;
				}

				if (!foundErrrors)
				{
					string msg = FinishedMessage(sum);
					Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(msg ?? "");
				}
			}
			catch (System.Exception) { }
		}

		private static void Importer_UnsupportedVersion(string version, string filename)
		{
			GlobalFunctions.LogAndPrint(string.Format(Properties.Resources.Unsupported_version_X0_of_file_X1, version, filename));
		}

		private static void Importer_Hint(Hint hint)
		{
			// Only these two hints print a message, and other Hint values are ignored.
			switch (hint)
			{
				case DRALAVIK.Support.Interface.Hint.CommentSignFound:
					GlobalFunctions.LogAndPrint(Properties.Resources.Comment_sign_found_not_at_the_beginning_of_the_line);
					break;
				case DRALAVIK.Support.Interface.Hint.NoPartsFound:
					GlobalFunctions.LogAndPrint(Properties.Resources.No_parts_found_aborting_L3D_file_processing);
					break;
			}
		}
	}
}
