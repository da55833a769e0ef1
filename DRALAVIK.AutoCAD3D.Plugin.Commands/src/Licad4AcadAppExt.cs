using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using DRALAVIK.AutoCAD3D.Plugin.Properties;
using DRALAVIK.Utilities.Logging;
using System;
using System.Linq;

namespace DRALAVIK.AutoCAD3D.Plugin.Commands {
		/// <summary>
		/// AutoCAD calls Initialize once when this assembly loads and Terminate on shutdown; every
		/// registered command reaches the real plugin through CallMethod.
		/// </summary>
		public class Licad4AcadAppExt : IExtensionApplication {

				/// <summary>
				/// Plugin for AutoCAD. If null, the "PluginPlant3D" is in use instead.
				/// </summary>
				private static PluginHandler PluginAutoCAD { get; set; }

				/// <summary>
				/// Plugin for Plant3D. If null, the "PluginAutoCAD" is in use instead.
				/// </summary>
				private static PluginHandler PluginPlant3D { get; set; }

				/// <summary>
				/// Called by AutoCAD at start to initialize the plugin.
				/// </summary>
				public void Initialize() {
						InitializeInternal();
				}

				/// <summary>
				/// Initialize the plug-in.
				/// </summary>
				private void InitializeInternal() {
						string strMethodName = MethodBase.GetCurrentMethod().Name;
						string strClassName = MethodBase.GetCurrentMethod().DeclaringType.FullName;

						try {
								// Initialize Logger System
								Logger.Initialize("AutoCAD 3D Plugin");
								Logger.LogAndPrint(strClassName + "." + strMethodName + " started");

								// Check if the command-line contains the product parameter ("/product"), if not use AutoCadPlugin as a default!
								string strValueOfProductKey = Environment.GetCommandLineArgs()
										.ToList()
										.SkipWhile(arg => !arg.Equals("/product"))
										.Skip(1) // skip the '/product'-key
										.FirstOrDefault();

								// A missing "/product" key, or one given as the last argument,
								// yields null here and falls to the default AutoCAD branch, as
								// does any unknown value.
								switch (strValueOfProductKey) {
										case "PLNT3D":
												PluginPlant3D = new PluginHandler(Constants.REAL_PLUGIN_FOR_PLANT3D);
												// NOTE: Also load the AutoCad plugin, because Plant3D crashes while loading Dwgs based on AutoCAD-3D (but doesn't crash when trying
												//       to use the plugin for AutoCAD). Afterwards the 'PluginAutoCAD' will be the 'active' plugin (trueReal reference = ...AutoCadPlugin).
												PluginAutoCAD = new PluginHandler(Constants.REAL_PLUGIN_FOR_AUTOCAD);
												break;
										case "ACAD":
										default:
												PluginAutoCAD = new PluginHandler(Constants.REAL_PLUGIN_FOR_AUTOCAD);
												break;
								}
						}
						catch (System.Exception ex) {
								Logger.LogAndPrint(ex);
								// An empty message would print nothing useful, so the whole
								// exception text goes to the command line instead.
								if (ex.Message.Equals(string.Empty)) {
										Logger.ShowExceptionMessage(ex);
										Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + ex + Environment.NewLine);
								}
								else {
										Logger.ShowExceptionMessage(ex);
										Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + ex.Message + Environment.NewLine);
								}
								Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + Resources.ErrorDuringPlugInInitialization2 + Environment.NewLine);
								Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + Resources.LoadingAborted + Environment.NewLine);
								// Rethrowing makes AutoCAD treat the load as failed, after the
								// user has already seen the messages above; the handlers created
								// before the failure stay assigned.
								throw ex;
						}
				}		

				/// <summary>
				/// Cleanup function for plugin.
				/// </summary>
				public void Terminate() {
						// Plant3D is terminated before AutoCAD, the reverse of the order they are
						// created in the PLNT3D branch.
						if (PluginPlant3D != null) {
								PluginPlant3D.Dispose();
								PluginPlant3D = null;
						}

						if (PluginAutoCAD != null) {
								PluginAutoCAD.Dispose();
								PluginAutoCAD = null;
						}
				}

				/// <summary>
				/// Helper function to call a method within the current Plugin-type ('Plant3D' or 'AutoCAD')
				/// </summary>
				/// <param name="methodName">Method name to call</param>
				public static void CallMethod(string methodName) {
						// Plant3D handling is used only when the Plant3D handler exists and
						// reports the open drawing as Plant3D; every other case falls to
						// PluginAutoCAD, which each start-up path creates.
						if ((PluginPlant3D != null) && PluginPlant3D.IsCurrentDwgIsPlant3D) {
								PluginPlant3D.Call(methodName);
						}
						else {
								// NOTE: PluginAutoCAD is now 'Non null', because it will be created during loading to handle both, AutoCAD and Plant3D
								PluginAutoCAD.Call(methodName);
						}
				}
		}
}
