/*
 * Plugin entry point that BricsCAD creates through the assembly-level ExtensionApplication
 * attribute. The host drives it through IExtensionApplication, calling Initialize at load and
 * Terminate at shutdown. Initialization sets up logging and settings, logs OS and host version
 * details, and reports the loaded assembly path in the active editor. It then starts document and
 * command tracking via DocumentEventManager, runs CheckSettings.CheckAll in info-only mode and
 * starts a background catalog load. Any failure during initialization is logged, shown and written
 * to the editor, then rethrown so loading stops. Terminate saves user settings and detaches
 * document events.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;

using DRALAVIK.BricsCAD.Plugin.Properties;

using Bricscad.ApplicationServices;

using Teigha.Runtime;



// This line is not mandatory, but improves loading performances
[assembly: ExtensionApplication(typeof(DRALAVIK.BricsCAD.Plugin.AppExtension.Licad4AcadAppExt))]

namespace DRALAVIK.BricsCAD.Plugin.AppExtension
{
    /// <summary>
    /// DRALAVIK Plugin BricsCAD extension class that will be instantiated during Bricscad startup
    /// </summary>
    /// <remarks>
    /// The part RXCommandAttributes and CommandMehods can be used to register commands that can be used in Bricscad (see also https://www.bricsys.com/de-de/download/api/BricsCAD/22.2/V22/html/T_Teigha_Runtime_CommandMethodAttribute.htm)
    /// </remarks>
    public class Licad4AcadAppExt : IExtensionApplication
    {
        public Licad4AcadAppExt() : base() { }

        /// <summary>
        /// Holds the DocumentEventManager singleton between initialization and Terminate; the ?. in
        /// Terminate covers an initialization that failed before it was set.
        /// </summary>
        private static DocumentEventManager DocEventMgr;

        public void Initialize()
        {
            this.InitializeInternal();
        }

        private void InitializeInternal()
        {
            var ActualMethod = MethodInfo.GetCurrentMethod().Name;
            var ActualType = MethodInfo.GetCurrentMethod().DeclaringType.FullName;
            GlobalFunctions.LogAndPrint(ActualType + "." + ActualMethod + " started");

            try
            {
                // The logger is initialized before settings are loaded and before the version
                // details below are written.
                Utilities.Logging.Logger.Initialize("DRALAVIK BricsCAD Plugin (Licad4AcadAppExt)");

                //load settings
                Settings.Instance.Initialize();

                // Location gives the full path of the loaded DLL, which is shown to the user in
                // the editor message below.
                var thisAssembly = Assembly.GetExecutingAssembly();
                string plugin_path = thisAssembly.Location;

                var osNfo = System.Environment.OSVersion;
                GlobalFunctions.LogAndPrint("OS version info : VersionString : \"" + osNfo.VersionString + "\"");
                GlobalFunctions.LogAndPrint("OS version info : ServicePack   : \"" + osNfo.ServicePack + "\"");
                GlobalFunctions.LogAndPrint("OS version info : Platform      : \"" + osNfo.Platform.ToString() + "\"");
                GlobalFunctions.LogAndPrint("OS version info : Build         : \"" + osNfo.Version.Build.ToString() + "\"");
                GlobalFunctions.LogAndPrint("OS version info : Major         : \"" + osNfo.Version.Major.ToString() + "\"");
                GlobalFunctions.LogAndPrint("OS version info : MajorRevision : \"" + osNfo.Version.MajorRevision.ToString() + "\"");
                GlobalFunctions.LogAndPrint("OS version info : Minor         : \"" + osNfo.Version.Minor.ToString() + "\"");
                GlobalFunctions.LogAndPrint("OS version info : MinorRevision : \"" + osNfo.Version.MinorRevision.ToString() + "\"");
                GlobalFunctions.LogAndPrint("OS version info : Revision      : \"" + osNfo.Version.Revision.ToString() + "\"");
                GlobalFunctions.LogAndPrint("-------------------------------------------------------------------------");

                // Application.Version is the host application's version; the log labels it
                // AutoCAD.
                var actInfo = Bricscad.ApplicationServices.Application.Version;
                GlobalFunctions.LogAndPrint("AutoCAD version        : \"" + actInfo.ToString() + "\"");
                GlobalFunctions.LogAndPrint("AutoCAD major version  : \"" + actInfo.Major.ToString() + "\"");
                GlobalFunctions.LogAndPrint("AutoCAD MajorRevision  : \"" + actInfo.MajorRevision.ToString() + "\"");
                GlobalFunctions.LogAndPrint("AutoCAD minor version  : \"" + actInfo.Minor.ToString() + "\"");
                GlobalFunctions.LogAndPrint("AutoCAD MinorRevision  : \"" + actInfo.MinorRevision.ToString() + "\"");
                GlobalFunctions.LogAndPrint("AutoCAD Revision       : \"" + actInfo.Revision.ToString() + "\"");

                // The ?. operator skips the message when no document is active, for example when
                // the plugin loads before any drawing is open.
                Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage($"{Environment.NewLine}{String.Format(Resources.DOTNET_assembly_XXX_loaded, plugin_path)}{Environment.NewLine}");

                // Reading Instance builds the DocumentEventManager, which wraps every open
                // document and starts listening for new ones.
                DocEventMgr = DocumentEventManager.Instance;

                CheckSettings.CheckAll(OnlyInfo: true);

                // Not awaited: LoadCatalogData is async void, so initialization returns while the
                // catalog load goes on in the background.
                LoadCatalogData();
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);

                // Both branches show the exception. The editor gets the full ToString() text when
                // Message is empty, and only the message otherwise.
                if (ex.Message.Equals(string.Empty))
                {
                    GlobalFunctions.ShowExceptionMessage(ex);
                    Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage($"{Environment.NewLine}{ex.ToString()}{Environment.NewLine}");
                }
                else
                {
                    GlobalFunctions.ShowExceptionMessage(ex);
                    Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage($"{Environment.NewLine}{ex.Message}{Environment.NewLine}");
                }
                Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + Resources.ErrorDuringPlugInInitialization2 + Environment.NewLine);
                Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + Resources.LoadingAborted + Environment.NewLine);
                // A bare throw keeps the original stack trace and lets the host see that
                // initialization failed.
                throw;
            }
        }

        /// <summary>
        /// Forces a first read of Constructor.Types on a thread-pool thread and discards the
        /// result. Because the method is async void, no caller can observe its errors. The await
        /// rethrows any exception from the task into this try/catch, which is the only place it is
        /// handled.
        /// </summary>
        private async void LoadCatalogData()
        {
            try
            {
                await Task.Run(() =>
                {
                    var result = Dravarix.Dralavik.Constructor.Constructor.Types.FirstOrDefault();
                });
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }
        public void Terminate()
        {
            var ActualMethod = MethodInfo.GetCurrentMethod().Name;
            var ActualType = MethodInfo.GetCurrentMethod().DeclaringType.FullName;
            GlobalFunctions.LogAndPrint(ActualType + "." + ActualMethod + " started");

            // Event handling is detached after the settings are saved.
            Settings.Instance.SaveUserSettings();

            // disable event capturing
            DocEventMgr?.DisableEventHandling();
            // Clearing the field drops only this class's reference; the singleton itself stays
            // reachable through DocumentEventManager.Instance.
            DocEventMgr = null;
        }
    }
}
