using Bricscad.ApplicationServices;
using System;
using System.Diagnostics;
using System.Reflection;

namespace DRALAVIK.BricsCAD.Plugin.UIcustomization
{
    /// <summary>
    /// helper functions for debugging
    /// </summary>
    internal static class DebugHelper
    {
        /// <summary>
        /// function should be called that every entry point to 
        /// check if the next call of outer methods could be optimized 
        /// </summary>
        /// <param name="CurrentMethod"></param>
        [Conditional("DEBUG")]
        internal static void LogCalledMethod(MethodBase CurrentMethod)
        {
            // The names are read but not written anywhere; the method is compiled only in DEBUG
            // builds.
            string methodName = CurrentMethod.Name;
            string className = CurrentMethod.DeclaringType.FullName;
        }
        /// <summary>
        /// log an information about the system
        /// </summary>
        [Conditional("DEBUG")]
        internal static void LogSystemInfo()
        {
            // Every failure while reading system data is ignored so debugging never stops the
            // add-in.
            try
            {
                var asm = Assembly.GetExecutingAssembly();
                string AssemblyLocation = asm.Location;
                var os = System.Environment.OSVersion;

                var version = Bricscad.ApplicationServices.Application.Version;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// log an information
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        [Conditional("DEBUG")]
        internal static void LogMsg(string msg)
        {
        }
    }
}
