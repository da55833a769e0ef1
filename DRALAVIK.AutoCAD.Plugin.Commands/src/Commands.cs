/*
 * Registers the plugin's AutoCAD commands and forwards each one to the add-in assembly loaded at
 * startup. Every command method passes the typed command and its own method name to
 * CallCommandMethod. That hands the name to Licad4AcadAppExt.CallMethod, which picks a loaded
 * PluginHandler that invokes the same-named method on the add-in's commands type by reflection.
 * The method names here are therefore what links each command to the add-in, while the command
 * strings are only what users type. The handlers must exist before a command runs; otherwise
 * CallMethod only prints a not-initialized message.
 */
using DRALAVIK.Utilities.Logging;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace DRALAVIK.AutoCAD.Plugin.Commands
{
    /// <summary>
    /// the Plugin's commands,
    /// each one is forwarded to the plugin assembly in the same directory.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Group name for every command in this class; AutoCAD registers each command under this
        /// group as well as under its global name given below.
        /// </summary>
        public const string REGISTERED_DEVELOPER_SYMBOL = "L4A_";

        // command prefix
        const string CMD_PREFIX = "";
        // commands
        const string CMD_OPEN_SET_DIALOG = "LISET";
        const string CMD_PLACE_PART3D = "LIPART3D";
        const string CMD_PLACE_PART2D = "LIPART2D";
        const string CMD_L3D_IMPORT = "L3DIMP";
        /// <summary>
        /// The leading hyphen follows the AutoCAD convention for a command-line variant of a
        /// command; it forwards to lise_L3DimportNoGui, so any difference from L3DIMP lies in that
        /// add-in method.
        /// </summary>
        const string CMD_L3D_IMPORT_NO_GUI = "-L3DIMP";
        const string CMD_RUN_LICAD = "LICAD";
        const string CMD_RUN_LICAD1 = "LICAD1";
        const string CMD_RUN_LICAD2 = "LICAD2";
        const string CMD_RUN_LICAD3 = "LICAD3";
        const string CMD_RUN_LICAD4 = "LICAD4";
        const string CMD_RUN_LICAD5 = "LICAD5";
        const string CMD_RUN_LICAD_MOD = "LICADmod";

        const string CMD_ANALYZE = "LIAnalyze";

        /// <summary>
        /// Conditional removes every call to this method unless BETA_VERSION is defined where the
        /// call is compiled; the same notice goes both to the command line and to a modal alert
        /// box.
        /// </summary>
        [System.Diagnostics.Conditional("BETA_VERSION")]
        private static void ShowBetaVersionInfo()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;
            string text = "\nDRALAVIK.AutoCAD.Plugin - IMPORTANT NOTE: This is a beta version. Please send any issue to \"support@vendor.example\" !\n";
            acDocEd.WriteMessage(text);
            Application.ShowAlertDialog(text);
        }

        /// <summary>
        /// Shared body of all command methods: it logs the command together with the method name,
        /// then CallMethod chooses the handler. Example: typing LIPART3D logs "Command LIPART3D /
        /// method( lise_part3d ) called" and then runs the add-in's public lise_part3d.
        /// </summary>
        private static void CallCommandMethod(string command, string method)
        {
            Logger.LogAndPrint($"Command {command} / method( {method} ) called");
            Licad4AcadAppExt.CallMethod(method);
        }

        [CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_OPEN_SET_DIALOG, CommandFlags.Modal)]
        public static void lise_set()
        {
            // GetCurrentMethod().Name yields this method's own name, here lise_set, so renaming a
            // command method changes which add-in method is looked up; a name the add-in lacks
            // ends in the command-not-available message.
            CallCommandMethod(CMD_OPEN_SET_DIALOG, System.Reflection.MethodBase.GetCurrentMethod()!.Name);
        }

        [CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_PLACE_PART3D, CommandFlags.Modal)]
        public static void lise_part3d()
        {
            CallCommandMethod(CMD_PLACE_PART3D, System.Reflection.MethodBase.GetCurrentMethod()!.Name);
        }

        [CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_PLACE_PART2D, CommandFlags.Modal)]
        public static void lise_part2d()
        {
            CallCommandMethod(CMD_PLACE_PART2D, System.Reflection.MethodBase.GetCurrentMethod()!.Name);
        }

        [CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_L3D_IMPORT, CommandFlags.Modal)]
        public static void lise_L3Dimport()
        {
            CallCommandMethod(CMD_L3D_IMPORT, System.Reflection.MethodBase.GetCurrentMethod()!.Name);
        }

        [CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_L3D_IMPORT_NO_GUI, CommandFlags.Modal)]
        public static void lise_L3DimportNoGui()
        {
            CallCommandMethod(CMD_L3D_IMPORT_NO_GUI, System.Reflection.MethodBase.GetCurrentMethod()!.Name);
        }

        /// <summary>
        /// From here on the commands carry UsePickSet, so objects the user selected before starting
        /// the command stay available to the forwarded method as the pickfirst selection; the
        /// commands above use only Modal.
        /// </summary>
        [CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD, CommandFlags.UsePickSet)]
        public static void lise_RunLicad()
        {
            CallCommandMethod(CMD_RUN_LICAD, System.Reflection.MethodBase.GetCurrentMethod()!.Name);
        }

        [CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD1, CommandFlags.UsePickSet)]
        public static void lise_RunLicad1()
        {
            CallCommandMethod(CMD_RUN_LICAD1, System.Reflection.MethodBase.GetCurrentMethod()!.Name);
        }

        [CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD2, CommandFlags.UsePickSet)]
        public static void lise_RunLicad2()
        {
            CallCommandMethod(CMD_RUN_LICAD2, System.Reflection.MethodBase.GetCurrentMethod()!.Name);
        }

        [CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD3, CommandFlags.UsePickSet)]
        public static void lise_RunLicad3()
        {
            CallCommandMethod(CMD_RUN_LICAD3, System.Reflection.MethodBase.GetCurrentMethod()!.Name);
        }

        [CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD4, CommandFlags.UsePickSet)]
        public static void lise_RunLicad4()
        {
            CallCommandMethod(CMD_RUN_LICAD4, System.Reflection.MethodBase.GetCurrentMethod()!.Name);
        }

        [CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD5, CommandFlags.UsePickSet)]
        public static void lise_RunLicad5()
        {
            CallCommandMethod(CMD_RUN_LICAD5, System.Reflection.MethodBase.GetCurrentMethod()!.Name);
        }

        [CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD_MOD, CommandFlags.UsePickSet)]
        public static void lise_RunLicad_Mod()
        {
            CallCommandMethod(CMD_RUN_LICAD_MOD, System.Reflection.MethodBase.GetCurrentMethod()!.Name);
        }

        [CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_ANALYZE, CommandFlags.UsePickSet)]
        public static void lise_analyze()
        {
            CallCommandMethod(CMD_ANALYZE, System.Reflection.MethodBase.GetCurrentMethod()!.Name);
        }
    }
}
