/*
 * Plugin entry point that AutoCAD calls when the assembly is loaded and unloaded. Initialize sets
 * up logging and settings, writes OS and AutoCAD version details to the log, and announces the
 * loaded assembly on the active document's command line. It then takes the DocumentEventManager
 * singleton, runs CheckSettings.CheckAll(true) and starts a background catalog access. A failure
 * in any of these steps is logged, shown and written to the command line before being rethrown.
 * Terminate saves user settings and turns off document event handling.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Dravarix.Dralavik.Constructor;
using DRALAVIK.Utilities.Logging;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace DRALAVIK.AutoCAD.Plugin.AppExtension
{
    public class Licad4AcadAppExt : IExtensionApplication
    {
        /// <summary>
        /// Held so Terminate can disable event handling; null until Initialize reaches the
        /// assignment, and null again after Terminate.
        /// </summary>
        DocumentEventManager DocEventMgr;
        public void Initialize()
        {
            InitializeInternal();
        }

        private void InitializeInternal()
        {
            string MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            string TypeName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName;

            GlobalFunctions.LogAndPrint(TypeName + "." + MethodName + " started");
            try
            {
                Logger.Initialize("DRALAVIK AutoCAD Plugin (Licad4AcadAppExt)");
                Settings.Instance.Initialize();
                System.Reflection.Assembly _AssemblyInfo = System.Reflection.Assembly.GetExecutingAssembly();
                // Location is the file path of the executing assembly, shown in the load message
                // below.
                string _AssemblyName = _AssemblyInfo.Location;
                OperatingSystem osInfo = System.Environment.OSVersion;
                GlobalFunctions.LogAndPrint("OS version info : VersionString : \"" + osInfo.VersionString + "\"");
                GlobalFunctions.LogAndPrint("OS version info : ServicePack   : \"" + osInfo.ServicePack + "\"");
                GlobalFunctions.LogAndPrint("OS version info : Platform      : \"" + osInfo.Platform.ToString() + "\"");
                GlobalFunctions.LogAndPrint("OS version info : Build         : \"" + osInfo.Version.Build.ToString() + "\"");
                GlobalFunctions.LogAndPrint("OS version info : Major         : \"" + osInfo.Version.Major.ToString() + "\"");
                GlobalFunctions.LogAndPrint("OS version info : MajorRevision : \"" + osInfo.Version.MajorRevision.ToString() + "\"");
                GlobalFunctions.LogAndPrint("OS version info : Minor         : \"" + osInfo.Version.Minor.ToString() + "\"");
                GlobalFunctions.LogAndPrint("OS version info : MinorRevision : \"" + osInfo.Version.MinorRevision.ToString() + "\"");
                GlobalFunctions.LogAndPrint("OS version info : Revision      : \"" + osInfo.Version.Revision.ToString() + "\"");
                GlobalFunctions.LogAndPrint("-------------------------------------------------------------------------");
                System.Version acadVersion = Application.Version;
                GlobalFunctions.LogAndPrint("AutoCAD version        : \"" + acadVersion.ToString() + "\"");
                GlobalFunctions.LogAndPrint("AutoCAD major version  : \"" + acadVersion.Major.ToString() + "\"");
                GlobalFunctions.LogAndPrint("AutoCAD MajorRevision  : \"" + acadVersion.MajorRevision.ToString() + "\"");
                GlobalFunctions.LogAndPrint("AutoCAD minor version  : \"" + acadVersion.Minor.ToString() + "\"");
                GlobalFunctions.LogAndPrint("AutoCAD MinorRevision  : \"" + acadVersion.MinorRevision.ToString() + "\"");
                GlobalFunctions.LogAndPrint("AutoCAD Revision       : \"" + acadVersion.Revision.ToString() + "\"");
                // The ?. skips the message when no document is active, such as when AutoCAD starts
                // with no drawing open.
                Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage(
                    Environment.NewLine +
                    string.Format(Properties.Resources.DOTNET_assembly_XXX_loaded, _AssemblyName) +
                    Environment.NewLine);
                DocEventMgr = DocumentEventManager.Instance;
                // LoadCatalogData is started last, and Initialize carries on without waiting for
                // the catalog access to finish.
                CheckSettings.CheckAll(true);
                LoadCatalogData();
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                // An empty Message tells the user nothing, so the whole exception text, including
                // its type and stack trace, is written instead.
                if (ex.Message.Equals(string.Empty))
                {
                    GlobalFunctions.ShowExceptionMessage(ex); // Help user to find out why we got an empty message from inner exception
                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(
                        Environment.NewLine + ex + Environment.NewLine);
                }
                else
                {
                    GlobalFunctions.ShowExceptionMessage(ex);
                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(
                        Environment.NewLine + ex.Message + Environment.NewLine);
                }
                // Both resource messages are written in either branch, after the exception text.
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(
                    Environment.NewLine + Properties.Resources.ErrorDuringPlugInInitialization2 + Environment.NewLine);
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(
                    Environment.NewLine + Properties.Resources.LoadingAborted + Environment.NewLine);
                // Rethrowing passes the failure on to AutoCAD after the user has been told on the
                // command line.
                throw;
            }
        }

        /// <summary>
        /// Async void: exceptions from the background load are not seen by InitializeInternal's
        /// catch, so they are logged here.
        /// </summary>
        private async void LoadCatalogData()
        {
            try
            {
                await System.Threading.Tasks.Task.Run(() =>
                {
                    // Only the first element of Constructor.Types is requested, on a thread-pool
                    // thread, so whatever work that first access starts runs off the AutoCAD
                    // thread; the result is discarded.
                    _ = Constructor.Types.FirstOrDefault();
                });
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        /// <summary>
        /// Settings are saved before document event handling is turned off; the ?. covers an
        /// Initialize that failed before DocEventMgr was assigned.
        /// </summary>
        public void Terminate()
        {
            string MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            string TypeName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName;
            GlobalFunctions.LogAndPrint(TypeName + "." + MethodName + " started");
            Settings.Instance.SaveUserSettings();
            DocEventMgr?.DisableEventHandling();
            DocEventMgr = null;
        }
    }
}
