using System;
using System.IO;
using System.Reflection;
using Bricscad.ApplicationServices;
using Application = Bricscad.ApplicationServices.Application;
using DRALAVIK.Utilities.Logging;

namespace DRALAVIK.BricsCAD.Plugin.Commands
{
    /// <summary>
    /// extension methods that are related the class PluginHandler
    /// </summary>
    internal static class PluginHandlerExtension
    {
        /// <summary>
        /// the very same building block as in the plugin assembly, but used here
        /// since we must deliver the full path of THIS assembly
        /// </summary>
        /// <param name="pih"></param>
        /// <returns></returns>
        internal static string AssemblyDirectoryEx(this PluginHandler pih)
        {            
            // Location is the path of the loaded file; the Uri round trip turns escaped
            // characters, such as %20, back into plain ones.
            string codeBase = Assembly.GetAssembly(typeof(PluginHandler)).Location;
            UriBuilder uri = new UriBuilder(codeBase);
            string path = Uri.UnescapeDataString(uri.Path);
            // The plugin is expected in the same folder as this assembly.
            return Path.GetDirectoryName(path);
        }
    }
    /// <summary>
    /// this class handles the dynamic call of the real plugin however it is linked for any (xx)CAD product
    /// </summary>
    internal class PluginHandler : IDisposable
    {
        /// <summary>
        /// this is ID of the plugin
        /// </summary>
        public string PluginName { get; private set; }
        /// <summary>
        /// supported commands (they are currently now used)
        /// </summary>
        public Type CommandType { get; private set; } = null;
        /// <summary>
        /// plugin start and stop define the I/O interface of the plugin to the CAD product
        /// </summary>
        public Type AppType { get; private set; } = null;
        /// <summary>
        /// true if the plugin was successfully loaded
        /// </summary>
        public bool IsValid { get; private set; } = false;
        /// <summary>
        /// true if Dispose was already called
        /// </summary>
        private bool IsDisposed { get; set; } = false;
        /// <summary>
        /// ctor: load and initialize plugin for a certain (xx)CAD product
        /// </summary>
        /// <param name="PluginName"></param>
        internal PluginHandler(string PluginName)
        {
            this.PluginName = PluginName;            
            // PluginName is a file name joined to this assembly's folder.
            string pluginPath = Path.Combine(this.AssemblyDirectoryEx(), PluginName);
            Assembly asm = Assembly.LoadFrom(pluginPath);
            // GetType returns null if the class is missing; the handler is still marked valid, so
            // a missing class fails later in Call or Dispose.
            CommandType = asm.GetType(Constants.COMMANDS_CLASS);
            AppType = asm.GetType(Constants.APP_EXT_CLASS);
            Init();
        }
        /// <summary>
        /// private helper function to log the used plugin and initialize it
        /// </summary>
        private void Init()
        {
            string methodname = System.Reflection.MethodBase.GetCurrentMethod().Name;
            string classname = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName;
            Logger.LogAndPrint($"{ classname}.{methodname} on {PluginName} started");
            // The plugin's Initialize runs on a fresh instance of its extension class.
            MethodInfo methodInfo = AppType.GetMethod(Constants.APP_EXT_METHOD_INITIALIZE);
            var domain_object = Activator.CreateInstance(AppType);
            methodInfo.Invoke(domain_object, null);
            // IsValid is set only after loading and Initialize succeed; a throw from LoadFrom or
            // Initialize leaves no handler at all.
            IsValid = true;
        }
        /// <summary>
        /// calls a certain method of the real plugin
        /// </summary>
        /// <param name="methodName"></param>
        public void Call(string methodName)
        {
            if (false == IsValid)
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + Properties.Resources.ErrorDuringPlugInInitialization2 + Environment.NewLine);
            else
            {
                // GetMethod finds only public methods; a missing one prints "command not
                // available" instead of throwing.
                MethodInfo methodInfo = CommandType.GetMethod(methodName);
                if (null == methodInfo)
                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + Properties.Resources.Command_not_available + Environment.NewLine);
                else
                {
                    // Each call creates a new instance of the command class, so no state carries
                    // over between commands.
                    var domain_object = Activator.CreateInstance(CommandType);
                    methodInfo.Invoke(domain_object, null);
                }
                    
            }
        }
        /// <summary>
        /// returns whether the current document is a Plant3D document
        /// </summary>
        public bool IsCurrentDwgIsPlant3D
        {
            get
            {
                if (false == IsValid)
                    return false;
                else
                {
                    // A plugin without this method counts as non-Plant3D.
                    MethodInfo methodInfo = CommandType.GetMethod(Constants.APP_EXT_METHOD_IS_PLANT3D);
                    if (null == methodInfo)
                        return false;
                    else
                    {
                        var domain_object = Activator.CreateInstance(CommandType);
                        // Invoke returns object; the cast requires the plugin method to return
                        // bool.
                        return (bool)methodInfo.Invoke(domain_object, null);
                    }
                }
            }
        }        
        /// <summary>
        /// destroy this instance and unload the plugin
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
                return;
            string methodname = System.Reflection.MethodBase.GetCurrentMethod().Name;
            string classname = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName;
            Logger.LogAndPrint($"{ classname}.{methodname} on {PluginName} started");

            // The plugin's Terminate runs on a fresh instance of its extension class, not on one
            // kept from startup.
            MethodInfo methodInfo = AppType.GetMethod(Constants.APP_EXT_METHOD_TERMINATE);
            var domain_object = Activator.CreateInstance(AppType);
            methodInfo.Invoke(domain_object, null);

            // The flag is set only after Terminate succeeds, so a throwing Terminate can be
            // retried by a later Dispose.
            IsDisposed = true;
        }
    }
}
