using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using DRALAVIK.Utilities.Logging;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace DRALAVIK.AutoCAD3D.Plugin.Commands {
		/// <summary>
		/// AutoCAD-Commands of the Plugin.
		/// </summary>
		/// 
		/// <remarks>
		/// NOTE: These commands have to be declared within a class and CANNOT be moved to an separated class. Otherwise AutoCAD can not recognise them at loading and they has to be defined in the "Initalize" method manually.
		/// ('AutoCad3D.Plugin_COM' contains several method 'Dispatchers' which are called by AutoCAD to "distribute" the related plugin methods...)
		/// </remarks>
		public class Commands {

				/// <summary>
				/// Developer Symbol, it is referenced in the Accoremgd.dll. (AcRxDynamicLinker --> DbgMsg --> GetRegistryVars)
				/// (Licad3D-Settings: www.autodesk.com/us/support/article/kb000041569)
				/// </summary>
				public const string REGISTERED_DEVELOPER_SYMBOL = "L4A_";
				
				/// <summary>
				/// Command-Prefix
				/// </summary>
				private const string CMD_PREFIX = ""; // Remark: if "" is used, the AutoCAD-Command has to be placed directly in front of the method for llink (e. g. 'lise_RunLicad_Mod')
				
				// Commands with registered method in AutoCAD
				private const string CMD_OPEN_SET_DIALOG = "LISET";
				/// <summary>
				/// Each command name here must match the one set in the resources file; changing
				/// one without the other breaks that link.
				/// </summary>
				private const string CMD_PLACE_PART = "LIPART";
				private const string CMD_L3D_IMPORT = "L3DIMP";

				/// <summary>
				/// The leading hyphen follows the AutoCAD convention for a command-line variant of
				/// a command that otherwise shows a dialog.
				/// </summary>
				private const string CMD_L3D_IMPORT_NO_GUI = "-L3DIMP";

				private const string CMD_RUN_LICAD = "LICAD";
				private const string CMD_RUN_LICAD1 = "LICAD1";
				private const string CMD_RUN_LICAD2 = "LICAD2";
				private const string CMD_RUN_LICAD3 = "LICAD3";
				private const string CMD_RUN_LICAD4 = "LICAD4";
				private const string CMD_RUN_LICAD5 = "LICAD5";
				private const string CMD_RUN_LICAD_MOD = "LICADmod";


				#region COMMAND DISPATCHER
				/// <summary>
				/// Internal dispatcher to forward a command to the related type of plugin impelmentation ('AutoCAD' or 'Plant3D')
				/// </summary>
				/// <param name="command">Command (AutoCAD-Command) to execute</param>
				/// <param name="method">Method to call in the AutoCAD- or Plant3D-Plugin implementation</param>
				private static void CallCommandMethod(string command, string method) {		
						// Logs both the AutoCAD command name and the forwarded method name, since
						// the two differ for each command.
						Logger.LogAndPrint(@"Command " + command + @" / method( " + method + @" ) called");

						// The method name handed on must match a public method on the real
						// plugin's command class exactly; otherwise the user sees a "not
						// available" message and nothing runs.
						Licad4AcadAppExt.CallMethod(method); // dispatch
				}
				#endregion
				
				/****************************************************************
				 * Implemented AutoCAD-Commands, which will be called by AutoCAD.
				 * NOTE: 1. The corresponding methods are defined in "Plugin.Resource.cs"
				 *          and will be loaded at initialising the Plugin.
				 *       2. In case of changing the values of "CMD_..." please check and
				 *          update the line "commandStructure.SetCommandVar("..."
				 *          in "plugin.resources.cs" too, else the references will be broken...
				 ***************************************************************/

				#region SHOW_DIALOG_OF_SET
				[CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_OPEN_SET_DIALOG, CommandFlags.Modal)]
				public static void lise_set() {
						// GetCurrentMethod().Name is used as the target name, so renaming any of
						// these methods also renames the method looked up in the real plugin.
						CallCommandMethod(CMD_OPEN_SET_DIALOG, MethodBase.GetCurrentMethod().Name);
				}
				#endregion

				#region PART_PLACING
				[CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_PLACE_PART, CommandFlags.Modal)]
				public static void lise_part() {
						CallCommandMethod(CMD_PLACE_PART, MethodBase.GetCurrentMethod().Name);
				}
				#endregion

				#region L3D_IMPORT
				[CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_L3D_IMPORT, CommandFlags.Modal)]
				public static void lise_L3Dimport() {
						CallCommandMethod(CMD_L3D_IMPORT, MethodBase.GetCurrentMethod().Name);
				}
				#endregion

				#region L3D_IMPORT_NO_GUI
				[CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_L3D_IMPORT_NO_GUI, CommandFlags.Modal)]
				public static void lise_L3DimportNoGui() {
						CallCommandMethod(CMD_L3D_IMPORT_NO_GUI, MethodBase.GetCurrentMethod().Name);
				}
				#endregion

				#region RUN_LICAD
				/// <summary>
				/// The LICAD commands use UsePickSet instead of Modal, so a selection made before
				/// the command starts is still there when the real plugin runs.
				/// </summary>
				[CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD, CommandFlags.UsePickSet)]
				public static void lise_RunLicad() {
						CallCommandMethod(CMD_RUN_LICAD, MethodBase.GetCurrentMethod().Name);
				}

				[CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD1, CommandFlags.UsePickSet)]
				public static void lise_RunLicad1() {
						CallCommandMethod(CMD_RUN_LICAD1, MethodBase.GetCurrentMethod().Name);
				}

				[CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD2, CommandFlags.UsePickSet)]
				public static void lise_RunLicad2() {
						CallCommandMethod(CMD_RUN_LICAD2, MethodBase.GetCurrentMethod().Name);
				}

				[CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD3, CommandFlags.UsePickSet)]
				public static void lise_RunLicad3() {
						CallCommandMethod(CMD_RUN_LICAD3, MethodBase.GetCurrentMethod().Name);
				}

				[CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD4, CommandFlags.UsePickSet)]
				public static void lise_RunLicad4() {
						CallCommandMethod(CMD_RUN_LICAD4, MethodBase.GetCurrentMethod().Name);
				}

				[CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD5, CommandFlags.UsePickSet)]
				public static void lise_RunLicad5() {
						CallCommandMethod(CMD_RUN_LICAD5, MethodBase.GetCurrentMethod().Name);
				}

				[CommandMethod(REGISTERED_DEVELOPER_SYMBOL, CMD_RUN_LICAD_MOD, CommandFlags.UsePickSet)]
				public static void lise_RunLicad_Mod() {
						CallCommandMethod(CMD_RUN_LICAD_MOD, MethodBase.GetCurrentMethod().Name);
				}
				#endregion
		}
}
