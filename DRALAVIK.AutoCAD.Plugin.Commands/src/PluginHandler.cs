/*
 * Loads the add-in assembly from this assembly's own directory and drives it by reflection. The
 * constructor finds the commands type and the extension type by their full names, then Init
 * creates one extension instance and calls its Initialize; Dispose later calls Terminate on that
 * same instance. Call and IsCurrentDwgIsPlant3D look up a public method by name on the commands
 * type and invoke it without arguments on a fresh instance each time. Both check IsValid first,
 * which Init sets only after Initialize returns.
 */
using DRALAVIK.Utilities.Logging;
using Autodesk.AutoCAD.ApplicationServices;
using System;
using System.IO;
using System.Reflection;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

#nullable enable

namespace DRALAVIK.AutoCAD.Plugin.Commands
{
    internal static class PluginHandlerExtension
    {
        /// <summary>
        /// The receiver is never used, which lets the constructor call this through this before
        /// setup ends; the URI path escapes characters such as spaces, which UnescapeDataString
        /// restores before the directory is taken.
        /// </summary>
        internal static string AssemblyDirectoryEx(this PluginHandler? pih)
        {
            string codeBase = Assembly.GetAssembly(typeof(PluginHandler))!.Location;
            UriBuilder uri = new UriBuilder(codeBase);
            string path = Uri.UnescapeDataString(uri.Path);
            return Path.GetDirectoryName(path)!;
        }
    }

    /// <summary>
    /// to handle the plugin
    /// </summary>
    internal class PluginHandler : IDisposable
    {
        public string PluginName { get; private set; }
        public Type? CommandType { get; private set; } = null;
        public Type? AppType { get; private set; } = null;
        private object? AppInstance { get; set; } = null;
        public bool IsValid { get; private set; } = false;
        private bool IsDisposed { get; set; } = false;

        internal PluginHandler(string PluginName)
        {
            this.PluginName = PluginName;
            var pluginFile = Path.Combine(this.AssemblyDirectoryEx(), PluginName);
            // LoadFrom throws if the file is missing or cannot be loaded, and the exception leaves
            // the constructor to reach the catch in Licad4AcadAppExt.InitializeInternal.
            var plugin = Assembly.LoadFrom(pluginFile);
            // Type.GetType by full name returns null rather than throwing when the name is not
            // found in the assembly.
            CommandType = plugin.GetType(Constants.COMMANDS_CLASS); ;
            AppType = plugin.GetType(Constants.APP_EXT_CLASS); ;
            Init();
        }

        private void Init()
        {
            string actMethodName = System.Reflection.MethodBase.GetCurrentMethod()!.Name;
            string qName = System.Reflection.MethodBase.GetCurrentMethod()!.DeclaringType!.FullName!;
            Logger.LogAndPrint($"{qName}.{actMethodName} on {this.PluginName} started");
            // The add-in's own extension object is created once and initialized, as the host does
            // for a loaded assembly; Dispose terminates this same instance.
            AppInstance = Activator.CreateInstance(this.AppType!);
            // Reflection wraps any exception thrown by the add-in's Initialize in a
            // TargetInvocationException, and IsValid then stays false.
            this.AppType!.GetMethod(Constants.APP_EXT_METHOD_INITIALIZE)!.Invoke(AppInstance, null);
            IsValid = true;
        }

        public void Call(string methodName)
        {
            if (!IsValid)
            {
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + Properties.Resources.ErrorDuringPlugInInitialization2 + Environment.NewLine);
                return;
            }

            // get the method info
            MethodInfo? methodInfo = this.CommandType!.GetMethod(methodName);
            if (methodInfo == null)
            {
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + Properties.Resources.Command_not_available + Environment.NewLine);
                return;
            }

            // create an instance of the object that contains the method
            var thePluginCommandsInstance = Activator.CreateInstance(this.CommandType!);

            // finally, call the method
            methodInfo.Invoke(thePluginCommandsInstance, null);
        }

        /// <summary>
        /// Runs on every command through CallMethod; the result is false when the handler is not
        /// valid or the method is absent, and otherwise the method must return a bool for the cast
        /// below.
        /// </summary>
        public bool IsCurrentDwgIsPlant3D
        {
            get {
                if (!IsValid)
                    return false;
                // get the method info
                MethodInfo? methodInfo = this.CommandType!.GetMethod(Constants.APP_EXT_METHOD_IS_PLANT3D);
                if (methodInfo == null)
                    return false;
                // create an instance of the object that contains the method
                var thePluginCommandsInstance = Activator.CreateInstance(this.CommandType!);
                var plant3D = methodInfo.Invoke(thePluginCommandsInstance, null);
                return (bool)plant3D!;
            }
        }

        public void Dispose()
        {
            // Makes repeated disposal harmless, which matters in the Plant 3D host, where one
            // handler sits in both static properties.
            if (IsDisposed)
                return;

            string actMethodName = System.Reflection.MethodBase.GetCurrentMethod()!.Name;
            string qName = System.Reflection.MethodBase.GetCurrentMethod()!.DeclaringType!.FullName!;
            Logger.LogAndPrint($"{qName}.{actMethodName} on {this.PluginName} started");

            // get the method info
            MethodInfo? methodInfo = this.AppType!.GetMethod(Constants.APP_EXT_METHOD_TERMINATE);

            // finally, call the method on the instance that Init initialized
            methodInfo!.Invoke(AppInstance, null);

            // Set only after Terminate returns, so if Terminate throws, the handler still counts
            // as not disposed.
            IsDisposed = true;
        }
    }
}
