/*
 * Host entry point: when AutoCAD loads this assembly it calls Initialize, which reads the /product
 * argument from the process command line and loads the add-in through PluginHandler instances kept
 * in two static properties. Those static handlers are the state shared with the command methods,
 * which reach them through CallMethod. Terminate disposes of them, and it also runs after a failed
 * initialization so that any handler already created is shut down.
 */
using DRALAVIK.Utilities.Logging;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using DRALAVIK.AutoCAD.Plugin.Properties;
using System;
using System.Linq;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

#nullable enable

namespace DRALAVIK.AutoCAD.Plugin.Commands
{
    /// <summary>
    /// the plugin
    /// </summary>
    public class Licad4AcadAppExt : IExtensionApplication
    {
        /// <summary>
        /// Static because the static command methods reach the add-in only through CallMethod; null
        /// means that handler was not loaded or has been terminated.
        /// </summary>
        static PluginHandler? PluginAutoCAD { get; set; }
        static PluginHandler? PluginPlant3D { get; set; }

        public void Initialize()
        {
            InitializeInternal();
        }

        private void InitializeInternal()
        {
            string actMethodName = System.Reflection.MethodBase.GetCurrentMethod()!.Name;
            string qName = System.Reflection.MethodBase.GetCurrentMethod()!.DeclaringType!.FullName!;
            try
            {
                // initialize logging
                Logger.Initialize("DRALAVIK AutoCAD Plugin");
                Logger.LogAndPrint(qName + "." + actMethodName + " started");

                // what to do
                var args = Environment.GetCommandLineArgs().ToList();
                // Takes the argument right after "/product", compared case-sensitively. Example:
                // "acad.exe /product PLNT3D /language en-US" gives "PLNT3D"; with no "/product",
                // or with it as the last argument, product is null.
                var product = args.SkipWhile(arg => !arg.Equals("/product")).Skip(1).FirstOrDefault();
                switch (product) {
                    case "PLNT3D": // Plant3D
                        {
                            // Plant3D host: one add-in serves both (same assembly, initialized
                            // once); a load failure here leaves PluginAutoCAD unset.
                            PluginPlant3D = new PluginHandler(Constants.REAL_PLUGIN_FOR_PLANT3D);
                            // Both properties now hold one handler, so Terminate disposes it
                            // twice; the IsDisposed guard in PluginHandler.Dispose makes the
                            // second call do nothing.
                            PluginAutoCAD = PluginPlant3D;
                            break;
                        }
                    // Stacked with ACAD, so a null or unrecognized product takes the AutoCAD path.
                    default:
                    case "ACAD":
                        {
                            PluginAutoCAD = new PluginHandler(Constants.REAL_PLUGIN_FOR_xxCAD);
                            break;
                        }
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogAndPrint(ex);
                // With an empty message the whole exception text, including its type and stack
                // trace, is printed instead of the message alone.
                if (string.IsNullOrEmpty(ex.Message))
                {
                    Logger.ShowExceptionMessage(ex);
                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage($"{Environment.NewLine}{ex}{Environment.NewLine}");
                }
                else
                {
                    Logger.ShowExceptionMessage(ex);
                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + ex.Message + Environment.NewLine);
                }
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + Resources.ErrorDuringPlugInInitialization2 + Environment.NewLine);
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + Resources.LoadingAborted + Environment.NewLine);
                try
                {
                    // Only handlers whose construction finished were assigned, so only those are
                    // terminated; errors from shutdown are swallowed so that the messages above
                    // remain the last word.
                    Terminate();
                }
                catch
                {
                }
                ;
            }
        }

        /// <summary>
        /// Each property is nulled after disposal, so a second Terminate, or CallMethod afterwards,
        /// finds nothing loaded.
        /// </summary>
        public void Terminate()
        {
            if (PluginPlant3D != null)
            {
                PluginPlant3D.Dispose();
                PluginPlant3D = null;
            }

            if (PluginAutoCAD != null) {
                PluginAutoCAD.Dispose();
                PluginAutoCAD = null;
            }
        }

        public static void CallMethod(string methodName)
        {
            // The Plant 3D handler is used only when it reports the current drawing as Plant 3D;
            // in the Plant 3D host both properties hold the same handler, so either branch reaches
            // it, while in the AutoCAD host PluginPlant3D is null and the AutoCAD handler is used.
            if (PluginPlant3D!= null && PluginPlant3D.IsCurrentDwgIsPlant3D)
                PluginPlant3D.Call(methodName);
            else
                if (PluginAutoCAD != null)
                    PluginAutoCAD.Call(methodName);
                else
                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + Resources.Plugin_not_initialized + Environment.NewLine);
        }
    }
}
