using System;
using System.IO;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices.Core;
using DRALAVIK.AutoCAD3D.Plugin.Properties;
using DRALAVIK.Utilities.Logging;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace DRALAVIK.AutoCAD3D.Plugin.Commands {
		/// <summary>
		/// Helper class to link to a real plugin, called as a simple "caller/wrapper" by AutoCAD (Commands-Plugin-DLL)
		/// </summary>
		/// <remarks>
		/// IMPORTANT!: The 'CALL' methods DO NOTHING in GENERAL, they are only used AT OPERATIONAL
		/// TIME within specific CAD-Commands and do not call AutoCAD-Methods
		/// itself (except during Initialization!)...
		/// </remarks>
		class PluginHandler : IDisposable {

				/// <summary>
				/// True if the plugin is valid, False otherwise
				/// </summary>
				public bool IsValid { get; private set; }

				/// <summary>
				/// Plugin name. Possible 'Plant3D' or 'AutoCAD'
				/// </summary>
				public string PluginName {get; private set; }

				/// <summary>
				/// The command-class of the real plugin
				/// </summary>
				public Type CommandType { get; private set; }

				/// <summary>
				/// The 'Dralavik.AutoCAD3D.Plugin.AppExtension.Licad4AcadAppExt'-type of the real plugin
				/// </summary>
				public Type AppType { get; private set; }

				/// <summary>
				/// If the Assembly is disposed, True, otherwise False
				/// </summary>
				private bool IsDisposed { get; set; }


				/// <summary>
				/// Constructor.
				/// </summary>
				/// <param name="PluginName">Plugin name ('Plant3D' or 'AutoCAD')</param>
				internal PluginHandler(string PluginName) {
						this.PluginName = PluginName;

						// The real plugin is expected beside this loader's own assembly; LoadFrom
						// throws if it is missing, which ends start-up through the catch in
						// InitializeInternal.
						Assembly assembly = Assembly.LoadFrom(Path.Combine(this.AssemblyDirectoryEx(), PluginName));
						// GetType returns null for a missing type instead of throwing, so a wrong
						// class name only shows up later, when Init or Call uses the type.
						CommandType = assembly.GetType(Constants.COMMANDS_CLASS);
						AppType = assembly.GetType(Constants.APP_EXT_CLASS);

						Init();
				}


				/// <summary>
				/// Initialize the plugin with the method 'Initialize'
				/// </summary>
				private void Init() {
						string strMethodName = MethodBase.GetCurrentMethod().Name;
						string strClassName = MethodBase.GetCurrentMethod().DeclaringType.FullName;

						Logger.LogAndPrint(strClassName + @"." + strMethodName + @" on " + this.PluginName + " started");

						MethodInfo method = AppType.GetMethod(Constants.APP_EXT_METHOD_INITIALIZE);
						// A fresh instance is created for every call, so the real plugin cannot
						// keep per-instance state between Initialize, commands and Terminate.
						Object instance = Activator.CreateInstance(AppType);
						method.Invoke(instance, null);

						// IsValid is set only after Initialize returns; if it throws, the
						// constructor fails and no handler is kept.
						IsValid = true;
				}


				/// <summary>
				/// Calls the real plugin method
				/// </summary>
				/// <param name="methodName">Method name to use</param>		
				public void Call(string methodName) {
						// On an invalid handler the command only prints the initialization error
						// and returns without calling into the real plugin.
						if (!IsValid) {
								Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + Resources.ErrorDuringPlugInInitialization2 + Environment.NewLine);
								return;
						}

						MethodInfo method = CommandType.GetMethod(methodName);
						if (method == null) {
								Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + Resources.Command_not_available + Environment.NewLine);
								return;
						}

						Object instance = Activator.CreateInstance(CommandType);
						method.Invoke(instance, null);

				}


				/// <summary>
				/// Returns true if the real called Plugin-Command-Method returns true, false otherwise
				/// </summary>
				public bool IsCurrentDwgIsPlant3D {
						get {
								// 'False' if
								// (a) this class is invalid
								// (b) the Plant3D-Plugin.'IsCurrentDwgIsPlant3D'-method doesn't exist (old plugin-version without this new command-method)
								if (!IsValid) {
										return false;
								}

								// The check is looked up on the command class rather than the app
								// class, and a real plugin without this method counts as a
								// non-Plant3D drawing.
								MethodInfo method = CommandType.GetMethod(Constants.APP_EXT_METHOD_IS_PLANT3D);
								if (method == null) {
										return false;
								}

								Object instance = Activator.CreateInstance(CommandType);
								// The cast assumes the method returns a bool; any other return
								// type throws here.
								return (bool)method.Invoke(instance, null);
						}
				}


				/// <summary>
				/// Terminates the real plugin with the method 'Terminate' (only once)
				/// </summary>
				public void Dispose() {
						// Guards against running the real plugin's Terminate twice when Dispose is
						// called again.
						if (IsDisposed) {
								return;
						}

						string strMethodName = MethodBase.GetCurrentMethod().Name;
						string strClassName = MethodBase.GetCurrentMethod().DeclaringType.FullName;

						Logger.LogAndPrint(strClassName + @"." + strMethodName + @" on " + this.PluginName + " started");

						MethodInfo method = AppType.GetMethod(Constants.APP_EXT_METHOD_TERMINATE);
						Object instance = Activator.CreateInstance(AppType);
						method.Invoke(instance, null);
						
						IsDisposed = true;
				}
		}
}
