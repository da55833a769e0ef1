/*
 * Routes BricsCAD commands to a plugin assembly that is loaded separately at runtime. On startup
 * BricsCAD calls Initialize on Licad4AcadAppExt. Initialize may switch the thread to German, loads
 * the menu file, and creates a PluginHandler for the assembly named in Constants, which it keeps
 * in a static property. Each command method in Commands passes its own method name to
 * CallCommandMethod. CallCommandMethod checks the BricsCAD major version and hands that name to
 * Licad4AcadAppExt.CallMethod. After Terminate clears the static handlers, commands only print the
 * not-initialized message.
 */
using System;
using System.Linq;
using System.Reflection;
using Teigha.Runtime;
using Bricscad.ApplicationServices;
using Teigha.DatabaseServices;
using Bricscad.EditorInput;
using DRALAVIK.Utilities.Logging;

namespace DRALAVIK.BricsCAD.Plugin.Commands
{
    /// <summary>
    /// internal constants for the plugin
    /// </summary>
    internal class Constants
    {
        /// <summary>
        /// PluginHandler combines this file name with the directory of this assembly and loads the
        /// plugin from that path with Assembly.LoadFrom.
        /// </summary>
        public const string REAL_PLUGIN_FOR_xxCAD = "DRALAVIK.BricsCAD.Plugin.dll";
        /// <summary>
        /// Full type name looked up in the loaded plugin; each command, and the Plant3D check,
        /// invokes a public method of this type by name on a new instance.
        /// </summary>
        public const string COMMANDS_CLASS = "DRALAVIK.BricsCAD.Plugin.Commands";
        /// <summary>
        /// PluginHandler invokes this type's Initialize when it is created and Terminate when it is
        /// disposed, each on a new instance.
        /// </summary>
        public const string APP_EXT_CLASS = "DRALAVIK.BricsCAD.Plugin.AppExtension.Licad4AcadAppExt";
        public const string APP_EXT_METHOD_INITIALIZE = "Initialize";
        public const string APP_EXT_METHOD_TERMINATE = "Terminate";
        /// <summary>
        /// This method is looked up on the commands type, not on the extension type; if it is
        /// missing, the Plant3D check yields false.
        /// </summary>
        public const string APP_EXT_METHOD_IS_PLANT3D = "IsCurrentDwgIsPlant3D";
    }
    /// <summary>
    /// official AppExtension main class that is called by BricsCAD
    /// </summary>
    public class Licad4AcadAppExt : IExtensionApplication
    {
        /// <summary>
        /// this class handles all necessary things to call plugin for a defined product(xx)CAD
        /// </summary>
        static PluginHandler PluginAutoCAD { get; set; } = null;
        /// <summary>
        /// CallMethod prefers this handler when it is set and its drawing check returns true;
        /// Terminate disposes it before the AutoCAD handler.
        /// </summary>
        static PluginHandler PluginPlant3D { get; set; } = null;
        /// <summary>
        /// create new instances of all required plugins
        /// </summary>
        public void Initialize()
        {
            // LOCALE is read as a string with underscores and turned into a culture name, e.g.
            // "de_DE" becomes "de-DE". A null or unknown value throws here, before the menu is
            // loaded or the plugin is started.
            string lang = Application.GetSystemVariable("LOCALE") as string;
            var old_culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            lang = lang.Replace("_", "-");
            var new_culture = new System.Globalization.CultureInfo(lang);
            // Only a German system locale switches the thread culture, and only when the UI
            // culture differs; every other locale keeps the current culture.
            if (new_culture.Name == "de-DE" && old_culture.Name != new_culture.Name)
            {
                // Both the formatting culture and the UI culture change for the current thread
                // only; resource lookups read the UI culture.
                System.Threading.Thread.CurrentThread.CurrentCulture = new_culture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = new_culture;
            }            
            // The culture must be set before LoadDralavikCui, because that method picks the
            // menu file from the current UI culture.
            UIcustomization.UIupdate.LoadDralavikCui();
            // Runs after the menu is loaded, so a failure to start the plugin still leaves the
            // menu in place; InitializeInternal catches its own exceptions.
            InitializeInternal();
        }
        /// <summary>
        /// Calls to this method are compiled only in DEBUG builds; it subscribes the handler below
        /// to the app domain's assembly-resolve event.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void AssemblyLoader_Init()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }
        /// <summary>
        /// event to load required assembly e.g. Newtonsoft.Json
        /// for debugging
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly ret = null;
            try
            {

            }
            catch (System.Exception)
            {
            }
            return ret;
        }
        /// <summary>
        /// internal initialization function called by the official initialize function
        /// </summary>
        private void InitializeInternal()
        {
            string methodname = System.Reflection.MethodBase.GetCurrentMethod().Name;
            string classname = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName;
            try
            {
                // The logger is set up first so that both the start message and any exception
                // below can be logged.
                Logger.Initialize("DRALAVIK AutoCAD Plugin");
                Logger.LogAndPrint($"{ classname}.{methodname} started");

                // The value that follows "/product" is taken, e.g. [exe, "/product", "ACAD"] gives
                // "ACAD". If "/product" is absent or is the last argument, prod is null. The match
                // is exact and case-sensitive.
                var args = System.Environment.GetCommandLineArgs().ToList();
                var prod = args.SkipWhile(arg => !arg.Equals("/product")).Skip(1).FirstOrDefault();
                // Every value, including null, reaches the same branch, so PluginAutoCAD is the
                // only handler created here.
                switch (prod)
                {
                    case "ACAD": // no break, use BricsCAD, too
                    default: // all other products, too
                        // The handler constructor loads the plugin and invokes its Initialize. If
                        // either throws, control goes to the catch below and PluginAutoCAD stays
                        // null, so commands later report that the plugin is not initialized.
                        PluginAutoCAD = new PluginHandler(Constants.REAL_PLUGIN_FOR_xxCAD);
                        break;
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogAndPrint(ex);
                // The exception text is shown in a message and written to the command line: in
                // full when its message is empty, otherwise only the message.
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
                // Two fixed resource messages follow the exception text, whichever branch ran.
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + Properties.Resources.ErrorDuringPlugInInitialization2 + Environment.NewLine);
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + Properties.Resources.LoadingAborted + Environment.NewLine);
                try
                {
                    // Disposes whatever handler exists; an exception from disposing is swallowed
                    // so that it does not leave this method.
                    Terminate();
                }
                catch
                {

                }                
            }
        }
        /// <summary>
        /// free all instances of the plugins
        /// </summary>
        public void Terminate()
        {
            // Handlers are disposed and set to null, so a second Terminate does nothing and
            // CallMethod falls back to its not-initialized message.
            if (null != PluginPlant3D)
            {
                PluginPlant3D.Dispose();
                PluginPlant3D = null;
            }
            if (null != PluginAutoCAD)
            {
                PluginAutoCAD.Dispose();
                PluginAutoCAD = null;
            }
        }
        /// <summary>
        /// call a command method of the correct product
        /// </summary>
        /// <param name="methodName"></param>
        public static void CallMethod(string methodName)
        {
            // The Plant3D handler takes the call only when it exists and its check on the current
            // drawing returns true; otherwise the AutoCAD handler takes it. The check invokes a
            // plugin method on every command.
            if (PluginPlant3D != null && PluginPlant3D.IsCurrentDwgIsPlant3D)
            {
                PluginPlant3D.Call(methodName);
            }
            else if (PluginAutoCAD != null)
            {
                PluginAutoCAD.Call(methodName);
            }
            else
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + Properties.Resources.Plugin_not_initialized + Environment.NewLine);
        }
    }
    /// <summary>
    /// plugin command class that calls the very same method of the real plugin assembly
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Group name passed as the first argument of every CommandMethod attribute below, so all
        /// commands are registered under it.
        /// </summary>
        public const string REGISTERED_DEVELOPER_SYMBOL = "L4A_";
        private const string CMD_PREFIX = "";
        /// <summary>
        /// Command names as typed in BricsCAD; CallCommandMethod uses them only in its log line,
        /// while the method name decides what runs in the plugin.
        /// </summary>
        private const string CMD_OPEN_SET_DIALOG = "LISET";
        private const string CMD_PLACE_PART3D = "LIPART3D";
        private const string CMD_PLACE_PART2D = "LIPART2D";
        private const string CMD_L3D_IMPORT = "L3DIMP";
        /// <summary>
        /// Registered as a command separate from L3DIMP and routed to its own plugin method,
        /// lise_L3DimportNoGui.
        /// </summary>
        private const string CMD_L3D_IMPORT_NO_GUI = "-L3DIMP";
        private const string CMD_RUN_LICAD = "LICAD";
        private const string CMD_RUN_LICAD1 = "LICAD1";
        private const string CMD_RUN_LICAD2 = "LICAD2";
        private const string CMD_RUN_LICAD3 = "LICAD3";
        private const string CMD_RUN_LICAD4 = "LICAD4";
        private const string CMD_RUN_LICAD5 = "LICAD5";
        private const string CMD_RUN_LICAD_MOD = "LICADmod";
        private const string CMD_ANALYZE = "LIAnalyze";
        /// <summary>
        /// Calls to this method are compiled only when BETA_VERSION is defined; it writes the note
        /// to the command line and also shows it in an alert.
        /// </summary>
        [System.Diagnostics.Conditional("BETA_VERSION")]
        private static void ShowBetaVersionInfo()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            string text = "\nDRALAVIK.BricsCAD.Plugin - IMPORTANT NOTE: This is a beta version. Please send any issue to \"support@plugin-vendor.example\" !\n";
            ed.WriteMessage(text);
            Application.ShowAlertDialog(text);
        }

        /// <summary>
        /// PRE-CONDITION: BricsCAD must be of the minimum version 24
        /// POST-ACTION: calls the method of the real plugin
        /// </summary>
        private static void CallCommandMethod(string command, string method)
        {
            // The version is logged in full and by part before the check, so the log shows it even
            // when the command is refused.
            System.Version v = Application.Version;
            Logger.LogAndPrint("BricsCAD version        : \"" + v.ToString() + "\"");
            Logger.LogAndPrint("BricsCAD major version  : \"" + v.Major.ToString() + "\"");
            Logger.LogAndPrint("BricsCAD MajorRevision  : \"" + v.MajorRevision.ToString() + "\"");
            Logger.LogAndPrint("BricsCAD minor version  : \"" + v.Minor.ToString() + "\"");
            Logger.LogAndPrint("BricsCAD MinorRevision  : \"" + v.MinorRevision.ToString() + "\"");
            Logger.LogAndPrint("BricsCAD Revision       : \"" + v.Revision.ToString() + "\"");
            // Only the major number counts: any 24.x passes, 23.9 fails.
            bool correct_version = v.Major >= 24;

            // A refused command prints and shows the message, then returns without touching the
            // plugin handlers.
            if (false == correct_version)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Editor ed = doc.Editor;
                string text = $"\nDRALAVIK.BricsCAD.Plugin: - Only BricsCAD versions greater equal V24 are supported.\nYour version is only V {v},\ntherefore the Command execution is aborted!\n";
                ed.WriteMessage(text);
                Application.ShowAlertDialog(text);
                return;
            }
            else
            {
                Logger.LogAndPrint("Command " + command + " / method( " + method + " ) called");
                // Routing between the handlers happens in CallMethod; a missing handler is
                // reported there, not here.
                Licad4AcadAppExt.CallMethod(method);
            }            
        }
        /// <summary>
        /// Each command below passes its own C# method name, read by reflection, so renaming a
        /// method changes which plugin method is invoked. The plugin needs a public method with
        /// exactly that name.
        /// </summary>
        [CommandMethod(Commands.REGISTERED_DEVELOPER_SYMBOL, CMD_OPEN_SET_DIALOG, CommandFlags.Modal)]
        public static void lise_set()
        {
            // E.g. LISET logs "Command LISET / method( lise_set ) called" and sends "lise_set" to
            // the plugin.
            CallCommandMethod(CMD_OPEN_SET_DIALOG, System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        [CommandMethod(Commands.REGISTERED_DEVELOPER_SYMBOL, CMD_PLACE_PART3D, CommandFlags.Modal)]
        public static void lise_part3d()
        {
            CallCommandMethod(CMD_PLACE_PART3D, System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        [CommandMethod(Commands.REGISTERED_DEVELOPER_SYMBOL, CMD_PLACE_PART2D, CommandFlags.Modal)]
        public static void lise_part2d()
        {
            CallCommandMethod(CMD_PLACE_PART2D, System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        [CommandMethod(Commands.REGISTERED_DEVELOPER_SYMBOL, CMD_L3D_IMPORT, CommandFlags.Modal)]
        public static void lise_L3Dimport()
        {
            CallCommandMethod(CMD_L3D_IMPORT, System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        [CommandMethod(Commands.REGISTERED_DEVELOPER_SYMBOL, CMD_L3D_IMPORT_NO_GUI, CommandFlags.Modal)]
        public static void lise_L3DimportNoGui()
        {
            CallCommandMethod(CMD_L3D_IMPORT_NO_GUI, System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        /// <summary>
        /// UsePickSet lets the LICAD commands and LIAnalyze use objects selected before the command
        /// starts; the commands above are Modal only.
        /// </summary>
        [CommandMethod(Commands.REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD, CommandFlags.UsePickSet)]
        public static void lise_RunLicad()
        {
            CallCommandMethod(CMD_RUN_LICAD, System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        [CommandMethod(Commands.REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD1, CommandFlags.UsePickSet)]
        public static void lise_RunLicad1()
        {
            CallCommandMethod(CMD_RUN_LICAD1, System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        [CommandMethod(Commands.REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD2, CommandFlags.UsePickSet)]
        public static void lise_RunLicad2()
        {
            CallCommandMethod(CMD_RUN_LICAD2, System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        [CommandMethod(Commands.REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD3, CommandFlags.UsePickSet)]
        public static void lise_RunLicad3()
        {
            CallCommandMethod(CMD_RUN_LICAD3, System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        [CommandMethod(Commands.REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD4, CommandFlags.UsePickSet)]
        public static void lise_RunLicad4()
        {
            CallCommandMethod(CMD_RUN_LICAD4, System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        [CommandMethod(Commands.REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD5, CommandFlags.UsePickSet)]
        public static void lise_RunLicad5()
        {
            CallCommandMethod(CMD_RUN_LICAD5, System.Reflection.MethodBase.GetCurrentMethod().Name);
        }        
        [CommandMethod(Commands.REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD_MOD, CommandFlags.UsePickSet)]
        public static void lise_RunLicad_Mod()
        {
            CallCommandMethod(CMD_RUN_LICAD_MOD, System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        [CommandMethod(Commands.REGISTERED_DEVELOPER_SYMBOL, CMD_ANALYZE, CommandFlags.UsePickSet)]
        public static void lise_analyze()
        {
            CallCommandMethod(CMD_ANALYZE, System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
    }
}
