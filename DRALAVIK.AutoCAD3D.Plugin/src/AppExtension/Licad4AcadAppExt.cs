/*
 * Serves as the plugin's entry point for AutoCAD: Initialize runs when the assembly is loaded and
 * Terminate when it is unloaded. Initialization sets up logging and plugin settings, logs
 * operating system and AutoCAD version details, and announces the loaded assembly on the active
 * document's command line. It then starts document event tracking through DocumentEventManager,
 * applies stored settings and begins loading catalog data in the background. Terminate saves user
 * settings and detaches the document collection handlers.
 */
namespace DRALAVIK.AutoCAD3D.Plugin.AppExtension
{
    using System;
    using System.Threading.Tasks;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.AutoCAD.ApplicationServices;
    using DRALAVIK.Utilities.Logging;
    using Properties;
    using System.Reflection;
    using System.Linq;
    using Dravarix.Dralavik.Constructor;

    public class Licad4AcadAppExt : IExtensionApplication
    {
        /// <summary>
        /// Kept so Terminate can switch off the document collection handlers; it is null until
        /// initialization reaches that step, and null again after Terminate.
        /// </summary>
        private DocumentEventManager DocEventMgr = null;

        #region IExtensionApplication Members

        ///====================================================================================
        /// <summary>
        ///     Wird beim Laden des Plugins aufgerufen und stellt sicher, dass die
        ///     Licad-Funktionalität zur Anwendung zur Verfügung gestellte wird
        /// </summary>
        ///====================================================================================
        public void Initialize()
        {
            InitializeInternal();
        }

        private void InitializeInternal()
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + methodeName + " started" );

            try
            {
                // Logging and plugin settings are initialized before the rest of the startup
                // sequence.
                Logger.Initialize("AutoCAD");
                PluginSettings.Instance.Initialize();
                string AssemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;

                OperatingSystem os = Environment.OSVersion;
                GlobalFunctions.LogAndPrint( "OS version info : VersionString : \"" + os.VersionString + "\"" );
                GlobalFunctions.LogAndPrint( "OS version info : ServicePack   : \"" + os.ServicePack + "\"" );
                GlobalFunctions.LogAndPrint( "OS version info : Platform      : \"" + os.Platform.ToString() + "\"" );
                GlobalFunctions.LogAndPrint( "OS version info : Build         : \"" + os.Version.Build.ToString() + "\"" );
                GlobalFunctions.LogAndPrint( "OS version info : Major         : \"" + os.Version.Major.ToString() + "\"" );
                GlobalFunctions.LogAndPrint( "OS version info : MajorRevision : \"" + os.Version.MajorRevision.ToString() + "\"" );
                GlobalFunctions.LogAndPrint( "OS version info : Minor         : \"" + os.Version.Minor.ToString() + "\"" );
                GlobalFunctions.LogAndPrint( "OS version info : MinorRevision : \"" + os.Version.MinorRevision.ToString() + "\"" );
                GlobalFunctions.LogAndPrint( "OS version info : Revision      : \"" + os.Version.Revision.ToString() + "\"" );
                GlobalFunctions.LogAndPrint( "-------------------------------------------------------------------------" );

                Version cadVersion = Application.Version;

                GlobalFunctions.LogAndPrint( "AutoCAD version        : \"" + cadVersion.ToString() + "\"" );
                GlobalFunctions.LogAndPrint( "AutoCAD major version  : \"" + cadVersion.Major.ToString() + "\"" );
                GlobalFunctions.LogAndPrint( "AutoCAD MajorRevision  : \"" + cadVersion.MajorRevision.ToString() + "\"" );
                GlobalFunctions.LogAndPrint( "AutoCAD minor version  : \"" + cadVersion.Minor.ToString() + "\"" );
                GlobalFunctions.LogAndPrint( "AutoCAD MinorRevision  : \"" + cadVersion.MinorRevision.ToString() + "\"" );
                GlobalFunctions.LogAndPrint( "AutoCAD Revision       : \"" + cadVersion.Revision.ToString() + "\"" );

                // MdiActiveDocument can be null when no drawing is open, so the load message is
                // written only if a document exists.
                Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage( Environment.NewLine + String.Format( Resources.DOTNET_assembly_XXX_loaded, AssemblyPath, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version ) + Environment.NewLine );

                // Accessing Instance creates the singleton, which wraps every open document and
                // subscribes to document events.
                DocEventMgr = DocumentEventManager.Instance;

                //Setzen vorhandener Einstellungen
                CheckSettings.CheckAll( verbose: true );
                // This call returns at its first await without waiting for the catalog work, so
                // initialization completes while that work runs.
                LoadCatalogData();
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint( ex );
                // When an exception has an empty message, its full ToString text is written
                // instead, so the command line still shows something.
                if(ex.Message.Equals( String.Empty ))
                {
                    GlobalFunctions.ShowExceptionMessage( ex );
                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage( Environment.NewLine + ex.ToString() + Environment.NewLine );
                }
                else
                {
                    GlobalFunctions.ShowExceptionMessage( ex );
                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage( Environment.NewLine + ex.Message + Environment.NewLine );
                }

                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage( Environment.NewLine + Resources.ErrorDuringPlugInInitialization2 + Environment.NewLine );
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage( Environment.NewLine + Resources.LoadingAborted + Environment.NewLine );
                // Rethrown after the messages are written, so the failure still leaves Initialize.
                throw ex;
            }
        }//Initialize

        /// <summary>
        /// Being async void, this method cannot be awaited by its caller. Exceptions from the task
        /// surface only through the await below, where they are logged.
        /// </summary>
        private async void LoadCatalogData()
        {
            try
            {
                // Reads the first element of Constructor.Types on a thread-pool thread, so any
                // work that access triggers happens off the calling thread; the value itself is
                // discarded.
                await Task.Run(() => { Constructor.Types.FirstOrDefault(); });
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint( ex );
            }
        }


        ///====================================================================================
        /// <summary>
        ///     Wird beim Entladen des Plugins aufgerufen
        /// </summary>
        ///====================================================================================
        public void Terminate()
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + methodeName + " started" );
            // Settings are saved before the handlers are detached. DocEventMgr is still null if
            // Initialize failed before creating it, which the null-conditional call allows for.
            PluginSettings.Instance.SaveUserSettings();

            DocEventMgr?.DisableEventHandling();
            DocEventMgr = null;
        }

        #endregion
    }
}
