/*
 * Command entry points of the plugin: each LI... or L3D command method gates the call, then opens
 * a modeless dialog, runs an L3D import or starts support creation. The placing and import
 * commands first require model space (IsModelSpaceActive), then call CheckDbSettings, then require
 * that the drawing belongs to the open Plant project (IsDwgOk4PlugIn); lise_analyze and lise_set
 * skip these gates. The only shared state is m_LastConfigNo: LICAD1 to LICAD5 store a number,
 * LICAD reuses it, and lise_RunLicad_int passes it by ref to CreateSupport. Failures are caught
 * per command and passed to ShowExceptionMessage with a banner that names the AutoCAD version and
 * the command.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

using DRALAVIK.AutoCAD.Plugin.Properties;
using DRALAVIK.Plugin.Views;
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.OLE;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace DRALAVIK.AutoCAD.Plugin
{
   public class Commands
   {
      #region constants

      private const string CMD_PREFIX                = "";
      /// <summary>
      /// These names appear only in exception banners and in the -L3DIMP cancel message; the log
      /// lines repeat them as literals, so renaming a command means changing both places.
      /// </summary>
      private const string CMD_OPEN_SET_DIALOG       = "LISET";
      private const string CMD_PLACE_PART3D          = "LIPART3D";
      private const string CMD_PLACE_PART2D          = "LIPART2D";
      private const string CMD_ANALYZE               = "LIAnalyze";
      private const string CMD_L3D_IMPORT            = "L3DIMP";
      private const string CMD_L3D_IMPORT_NO_GUI     = "-L3DIMP";
      private const string CMD_RUN_LICAD             = "LICAD";
      private const string CMD_RUN_LICAD1            = "LICAD1";
      private const string CMD_RUN_LICAD2            = "LICAD2";
      private const string CMD_RUN_LICAD3            = "LICAD3";
      private const string CMD_RUN_LICAD4            = "LICAD4";
      private const string CMD_RUN_LICAD5            = "LICAD5";
      private const string CMD_RUN_LICAD_MOD         = "LICADmod";

      #endregion constants

      /************************************************************************/

      #region public static methods

      internal static bool IsDwgOk4PlugIn()
      {
         // Any exception in the project check counts as "not part of the project" and gets the
         // same message.
         bool rslt = false;

         try
         {
            // With no project open, rslt stays false and the method falls through to the message
            // below.
            PlantProject currentProject = PlantApplication.CurrentProject;

            if (currentProject != null)
            {
               // Both out values are discarded; only the returned enum decides the result.
               DwgProject dwgProject = PnPProjectUtils.DoesCurrentDwgBelongtoCurrentProject(out _, out _);

               // Only a drawing of the current project passes; no open project fails as well.
               rslt = (dwgProject == DwgProject.CURRENT);
            }
         }
         catch {}

         if (!rslt)
         {
            string message = Resources.Licad4Plant3DTheCurrentDwgFilesIsnTPartOfT;

            GlobalFunctions.LogAndPrint(message);

            // The same text goes to the log and to the command line, so the user sees why a
            // command stopped.
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            editor.WriteMessage(Environment.NewLine + message + Environment.NewLine);
         }

         return rslt;
      }

      /// <summary>
      /// Instance wrapper with the same result and the same printed message on failure.
      /// </summary>
      public bool IsCurrentDwgIsPlant3D()
      {
         return IsDwgOk4PlugIn();
      }

      /// <summary>
      /// Runs without the model-space, settings or project gates; an exception is reported instead
      /// of escaping into AutoCAD.
      /// </summary>
      public static void lise_analyze()
      {
         try
         {
            Analyzer.FindUnconnectedSupports();
         }
         catch (Exception ex)
         {
            GlobalFunctions.ShowExceptionMessage(ex);
         }
      }

      /// <summary>
      /// Has no drawing or project gate, so settings can be opened with any drawing state.
      /// </summary>
      public static void lise_set()
      {
         string methodName = MethodBase.GetCurrentMethod().Name;

         GlobalFunctions.LogAndPrint("Command LISET / method( " + methodName + " ) called");

         try
         {
            // Despite the name, this is the main window handle, which becomes the owner of the
            // modeless dialog.
            var path_of_owner = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle;

            // A new dialog is built on every call.
            SettingsDialog settingsDialog = new SettingsDialog();

            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModelessWindow(path_of_owner, settingsDialog);
         }
         catch (Exception ex)
         {
            string cmd = CMD_OPEN_SET_DIALOG;

            // The same banner is built in every command; only the command name changes, so for
            // LISET the third line reads: DRALAVIK plugin command "LISET" caused exception.
            string msg = $"=========================================================================" +
                         $"{GlobalConsts.CRLF}AutoCAD version information: " +
                         $"{Application.Version}{GlobalConsts.CRLF}" +
                         $"{GlobalConsts.CRLF}DRALAVIK plugin command \"{cmd}\" caused exception" +
                         $"{GlobalConsts.CRLF}=========================================================================" +
                         $"{GlobalConsts.CRLF}";

            GlobalFunctions.ShowExceptionMessage(msg, ex);
         }
      }

      public static void lise_part3d()
      {
         if (!IsModelSpaceActive())
            return;

         string methodName = MethodBase.GetCurrentMethod().Name;

         GlobalFunctions.LogAndPrint("Command LIPART3D / method( " + methodName + " ) called");

         // Settings are checked before project membership, so they run even when the drawing is
         // then rejected.
         CheckSettings.CheckDbSettings(false);

         if (!IsDwgOk4PlugIn())
            return;

         try
         {
            // The window comes from DRALAVIK.Plugin.Dialogs instead of being constructed here like
            // the settings dialog.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModelessWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, DRALAVIK.Plugin.Dialogs.InsertPartWindow);
         }
         catch (Exception ex)
         {
            string cmd = CMD_PLACE_PART3D;
            string msg = $"=========================================================================" +
                         $"{GlobalConsts.CRLF}AutoCAD version information: " +
                         $"{Application.Version}{GlobalConsts.CRLF}" +
                         $"{GlobalConsts.CRLF}DRALAVIK plugin command \"{cmd}\" caused exception" +
                         $"{GlobalConsts.CRLF}=========================================================================" +
                         $"{GlobalConsts.CRLF}";

            GlobalFunctions.ShowExceptionMessage(msg, ex);
         }
	  }

      /// <summary>
      /// Gate for every placing command: returns false with a message when paper space is current
      /// or when the check throws.
      /// </summary>
      private static bool IsModelSpaceActive()
      {
         try
         {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            using (var dba = DatabaseAccess.Create(doc, true))
            {
               Editor editor = doc.Editor;

               using (var blkTbl = (BlockTable)dba.GetObject(dba.Database.BlockTableId, OpenMode.ForRead))
               {
                  // Model space is found through the block table so that it can be compared by
                  // ObjectId with the current space.
                  ObjectId modelSpaceId = blkTbl[BlockTableRecord.ModelSpace];

                  if (dba.Database.CurrentSpaceId != modelSpaceId)
                  {
                     editor.WriteMessage(Environment.NewLine + " Modelspace is not the active view - command aborted!");

                     return(false);
                  }
                  else
                  {
                     return(true);
                  }
               }
            }
         }
         catch (Exception ex)
         {
            // The full exception text goes to the command line only, and the caller treats this as
            // "not model space".
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + Environment.NewLine + ex + Environment.NewLine + " -- ABORT");

            return(false);
         }
      }

      /// <summary>
      /// Compares the active viewport's visual style with the dictionary entry "2dWireframe"; GetAt
      /// throws if that entry is absent, and this method has no catch.
      /// </summary>
      private static bool Is2dWireFrameActive()
      {
         var document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
         var editor = document.Editor;
         var database = document.Database;

         using (var transaction = database.TransactionManager.StartTransaction())
         {
            var viewportTable = (ViewportTable)transaction.GetObject(database.ViewportTableId, OpenMode.ForRead);
            // "*Active" selects the record of the active viewport, whose visual style is compared
            // below.
            var viewportTableRecord = (ViewportTableRecord)transaction.GetObject(viewportTable["*Active"], OpenMode.ForRead);
            var visualStyles = (DBDictionary)transaction.GetObject(database.VisualStyleDictionaryId, OpenMode.ForRead);
            var current2dWireframeId = visualStyles.GetAt("2dWireframe");

            return viewportTableRecord.VisualStyleId == current2dWireframeId;
         }
      }

		public static void lise_part2d()
		{
         // Unlike the 3D command, the visual style and version checks run before logging, settings
         // and project checks.
         if (!IsModelSpaceActive())
            return;

         // Only a warning; the command goes on in any other visual style.
         if (!Is2dWireFrameActive())
				Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nJig can not be displayed correctly, because Visual Style not set to \"2D WireFrame\"\n");

         // Despite the name, this holds the running AutoCAD version; only its Major part is
         // compared, so Major 26 gets the alert while 25 or lower goes on.
         System.Version minSupportedAcadVersion = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version;

         int supportedAcadVersion = 25;

         // The 2D dialog is refused for every AutoCAD major version above 25, and those versions
         // get only this alert.
         if (supportedAcadVersion < minSupportedAcadVersion.Major)
			{
				// The calling assembly's version is reported as the plugin version in the alert.
				var pi_version = Assembly.GetCallingAssembly().GetName().Version;
				StringBuilder message = new StringBuilder();
				message.AppendLine($"You are running AutoCAD or AutoCAD Plant3D version {minSupportedAcadVersion}.");
				message.AppendLine($"The highest version supported by the 2D functionality of this plugin is R{supportedAcadVersion}.");
				message.AppendLine();
				message.AppendLine("Please look on our WEB site, if an update for this plugin is available!");
				message.AppendLine($"The current plugin version is {pi_version}.");

				Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(message.ToString());
			}
         else
			{
				// Logging happens only on the supported branch, so a refused call leaves no log
				// line.
				var methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

				GlobalFunctions.LogAndPrint("Command LIPART2D / method( " + methodName + " ) called");
				CheckSettings.CheckDbSettings(false);

				if (!IsDwgOk4PlugIn())
					return;

				try
				{
					Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModelessWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, DRALAVIK.Plugin.Dialogs.InsertPart2DWindow);
				}
				catch (Exception ex)
				{
					string cmd = CMD_PLACE_PART2D;
					string msg = $"=========================================================================" +
								  $"{GlobalConsts.CRLF}AutoCAD version information: " +
								  $"{Application.Version}{GlobalConsts.CRLF}" +
								  $"{GlobalConsts.CRLF}DRALAVIK plugin command \"{cmd}\" caused exception" +
								  $"{GlobalConsts.CRLF}=========================================================================" +
								  $"{GlobalConsts.CRLF}";

					GlobalFunctions.ShowExceptionMessage(msg, ex);
				}
			}
		}

      /// <summary>
      /// Same gate order as LIPART3D; the difference is the file selection step and its abort
      /// exception.
      /// </summary>
      public static void lise_L3Dimport()
      {
         if (!IsModelSpaceActive())
            return;

         string methodName = MethodBase.GetCurrentMethod().Name;

         GlobalFunctions.LogAndPrint("Command L3DIMP / method( " + methodName + " ) called");

         CheckSettings.CheckDbSettings(false);

         if (!IsDwgOk4PlugIn())
            return;

         try
         {
            L3DfileFuncs.SelectL3DFiles();
         }
         catch (L3DImportAbortException ex)
         {
            // An abort raised during selection is only logged; no error dialog is shown for it.
            GlobalFunctions.LogAndPrint(ex);
         }
         catch (Exception ex)
         {
            string cmd = CMD_L3D_IMPORT;
            string msg = $"=========================================================================" +
                          $"{GlobalConsts.CRLF}AutoCAD version information: " +
                          $"{Application.Version}{GlobalConsts.CRLF}" +
                          $"{GlobalConsts.CRLF}DRALAVIK plugin command \"{cmd}\" caused exception" +
                          $"{GlobalConsts.CRLF}=========================================================================" +
                          $"{GlobalConsts.CRLF}";

            GlobalFunctions.ShowExceptionMessage(msg, ex);
         }
      }

		/// <summary>
		/// Import l3d file without GUI
		/// </summary>
		public void lise_L3DimportNoGui()
      {
         if (!IsModelSpaceActive())
            return;

         string methodName = MethodBase.GetCurrentMethod().Name;

         GlobalFunctions.LogAndPrint("Command -L3DIMP / method( " + methodName + " ) called");

         CheckSettings.CheckDbSettings(false);

         if (!IsDwgOk4PlugIn())
            return;

         // Declared outside the try so the catch block can report the name; it stays empty if the
         // prompt itself throws.
         string l3d_file_name = string.Empty;

         try
         {
            // Reads the full path from the command line, which makes the command usable from
            // scripts.
            PromptResult pr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetString(Resources.EnterCompleteL3DFilePath);

				// Any status other than OK, including cancel, ends the command with a message
				// naming -L3DIMP through the {0} placeholder.
				if (pr.Status != PromptStatus.OK)
            {
               Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage($"{Environment.NewLine}{string.Format(Resources.X0CommandCanceled, CMD_L3D_IMPORT_NO_GUI)}{Environment.NewLine}");
					return;
            }

            l3d_file_name = pr.StringResult;

            // Extension check comes first and ignores case, so ".L3D" passes too.
            if (Path.GetExtension(l3d_file_name).ToLowerInvariant().Equals(".l3d"))
            {
               // The existence check comes only after the extension test, so a wrong extension is
               // reported even for a missing file.
               if (File.Exists(l3d_file_name))
               {
                  // Exceptions from the import reach the catch below, which adds the file content
                  // to the report.
                  L3DfileFuncs.ImportL3DFile(l3d_file_name);
					}
               else
               {
						Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage($"{GlobalConsts.CRLF}File \"{l3d_file_name}\" not found - command canceled{GlobalConsts.CRLF}");
					}
				}
            else
            {
					Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(GlobalConsts.CRLF + "File extension is not: .L3D - command canceled" + GlobalConsts.CRLF);
				}
			}
         catch (Exception ex)
         {
            string cmd = CMD_L3D_IMPORT_NO_GUI;

            // When the import fails, the file content is added to the error report if it can be
            // read; a read failure leaves it empty.
            string l3d_content = string.Empty;

            try
            {
               // The read is guarded by its own empty catch so a read failure cannot replace the
               // original exception.
               if (File.Exists(l3d_file_name))
               {
                  l3d_content = File.ReadAllText(l3d_file_name, Encoding.UTF8);
						}
					}
            catch
            {
				}

            string msg = $"=========================================================================" +
                          $"{GlobalConsts.CRLF}AutoCAD version information: " +
                          $"{Application.Version}{GlobalConsts.CRLF}" +
                          $"{GlobalConsts.CRLF}DRALAVIK plugin command \"{cmd}\" caused exception" +
                          $"{GlobalConsts.CRLF}=========================================================================" +
                          $"{GlobalConsts.CRLF}";

            // The name line is always added; it is empty when the prompt failed before assignment.
            msg +=  "L3D file name: " + l3d_file_name + GlobalConsts.CRLF;

            // An existing but empty file also gets the "could not read" line, because only
            // emptiness of the content is tested.
            if (string.IsNullOrEmpty(l3d_content))
            {
               msg += "Could Not read content AddressOf L3D file" + GlobalConsts.CRLF;
					}
            else
            {
               msg += "L3D file content:" + GlobalConsts.CRLF;
               msg += l3d_content;
					}

				msg += "=========================================================================" + GlobalConsts.CRLF;

            // The report carries the original exception together with the banner, the name and the
            // content.
            GlobalFunctions.ShowExceptionMessage(msg, ex);
				}
		 }

      /// <summary>
      /// Last chosen configuration 1 to 5; LICADmod sets -1 only while it runs, and the value is
      /// passed by ref so CreateSupport may change it.
      /// </summary>
      internal protected static int m_LastConfigNo = 1;

      /// <summary>
      /// Reruns the last chosen configuration, so LICAD after LICAD3 runs configuration 3 again.
      /// </summary>
      public static void lise_RunLicad()
      {
			GlobalFunctions.LogAndPrint("Command LICAD / method( " + MethodBase.GetCurrentMethod().Name + " ) called");

         // Values out of range, including the -1 used by LICADmod, fall back to configuration 1.
         if (m_LastConfigNo<1 || m_LastConfigNo>5)
				m_LastConfigNo = 1;

			lise_RunLicad_int(CMD_RUN_LICAD);
		}

      public static void lise_RunLicad1()
      {
         GlobalFunctions.LogAndPrint("Command LICAD1 / method( " + MethodBase.GetCurrentMethod().Name + " ) called");
         // Each numbered command stores its number before running, which makes it the default for
         // later LICAD calls.
         m_LastConfigNo = 1;
			lise_RunLicad_int(CMD_RUN_LICAD1);
		}

      public static void lise_RunLicad2()
		{
         GlobalFunctions.LogAndPrint("Command LICAD2 / method( " + MethodBase.GetCurrentMethod().Name + " ) called");
         m_LastConfigNo = 2;
         lise_RunLicad_int(CMD_RUN_LICAD2);
		}

      public static void lise_RunLicad3()
		{
         GlobalFunctions.LogAndPrint("Command LICAD3 / method( " + MethodBase.GetCurrentMethod().Name + " ) called");
         m_LastConfigNo = 3;
         lise_RunLicad_int(CMD_RUN_LICAD3);
		}

      public static void lise_RunLicad4()
		{
         GlobalFunctions.LogAndPrint("Command LICAD4 / method( " + MethodBase.GetCurrentMethod().Name + " ) called");
         m_LastConfigNo = 4;
         lise_RunLicad_int(CMD_RUN_LICAD4);
		}

      public static void lise_RunLicad5()
		{
         GlobalFunctions.LogAndPrint("Command LICAD5 / method( " + MethodBase.GetCurrentMethod().Name + " ) called");
         m_LastConfigNo = 5;
         lise_RunLicad_int(CMD_RUN_LICAD5);
		}

      public static void lise_RunLicad_Mod()
		{
			// The finally block restores the previous number even when the run throws, so the -1
			// never outlives the command.
			int tmp_last_conf_no = m_LastConfigNo;

			try
			{
				GlobalFunctions.LogAndPrint("Command LICADmod / method( " + MethodBase.GetCurrentMethod().Name + " ) called");

				// This -1 is the value CreateSupport receives for the LICADmod run.
				m_LastConfigNo = -1;

				lise_RunLicad_int(CMD_RUN_LICAD_MOD);
			}
			finally
			{
				m_LastConfigNo = tmp_last_conf_no;
			}
		}

      /// <summary>
      /// Shared path for all LICAD commands; the check order matters: model space, settings and
      /// support layer, project membership, installation, and only then CreateSupport.
      /// </summary>
      public static void lise_RunLicad_int(string cmdName)
      {
         if (!IsModelSpaceActive())
            return;

         try
         {
            // Logs the configuration number the run will use, which shows -1 for LICADmod.
            GlobalFunctions.LogAndPrint($"method( {MethodBase.GetCurrentMethod().Name} ) called, Configno = {m_LastConfigNo}");

            CheckSettings.CheckDbSettings(false);
            // Only the LICAD path also checks the support layer, in addition to the database
            // settings.
            CheckSettings.CheckDoc4DralavikSupportLayer(false);

            if (!IsDwgOk4PlugIn())
               return;

            // Aborts with an alert when the external designer is not found, before any support is
            // created.
            if (!Licad.IsInstalled("2020"))
            {
               // The alert stops the command before CreateSupport, so m_LastConfigNo stays
               // unchanged.
               Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("It seems that LICAD 10/11 isn't installed! - Command aborted");
               return;
            }

				// CreateSupport may rewrite m_LastConfigNo through ref; under LICADmod the finally
				// block then restores the saved number and drops that change.
				LICAD.CreateSupport(ref m_LastConfigNo);
				}
         catch (Exception ex)
				{
            string msg = $"=========================================================================" +
                          $"{GlobalConsts.CRLF}AutoCAD version information: " +
                          $"{Application.Version}{GlobalConsts.CRLF}" +
                          $"{GlobalConsts.CRLF}DRALAVIK plugin command \"{cmdName}\" caused exception" +
                          $"{GlobalConsts.CRLF}=========================================================================" +
                          $"{GlobalConsts.CRLF}";

            // cmdName carries the entry command, so the banner names, for example, "LICAD4"
            // instead of the shared method.
            GlobalFunctions.ShowExceptionMessage(msg, ex);
            }
			}
      #endregion public static methods
   }

}
