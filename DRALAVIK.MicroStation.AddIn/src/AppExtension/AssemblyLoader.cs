/*
 * Resolves assemblies the runtime cannot find on its own. Once Init has hooked the current
 * AppDomain's AssemblyResolve event, each failed load first gets back an already-loaded assembly
 * with the same simple name. Failing that, the handler loads a DLL of that name from the folder
 * holding the executing assembly. Any error is shown to the user and ends in a null result, so the
 * load fails as it would without the handler. ExceptionWrongVersion is a plain exception type with
 * the three usual constructors.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace DRALAVIK.MicroStation.AddIn.AppExtension
{
    public class ExceptionWrongVersion : Exception
    {
        public ExceptionWrongVersion()
        {
        }

        public ExceptionWrongVersion(string message)
            : base(message)
        {
        }

        public ExceptionWrongVersion(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    public static class AssemblyLoader
    {
        private static bool InitDone;
        #region Helpers AssemblyLoader

        public static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a URI, so the path is taken from it and unescaped; a folder named
                // with a space arrives as %20 and is turned back into a space.
                UriBuilder assemblyCodeBase = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return Path.GetDirectoryName(Uri.UnescapeDataString(assemblyCodeBase.Path));
            }
        }

        private static Assembly AssemblyResolveEventHandler(object sender, ResolveEventArgs args)
        {
            try
            {
                AssemblyName assemblyName = new AssemblyName(args.Name);

                // Matching is by simple name only, ignoring case, so a request for any version or
                // public key is answered by whatever copy is already loaded.
                Assembly loadedAssembly = Array.Find(AppDomain.CurrentDomain.GetAssemblies(), (Assembly assembly) => assembly.GetName().Name.Equals(assemblyName.Name, StringComparison.OrdinalIgnoreCase));
                if (loadedAssembly != null)
                {
                    return loadedAssembly;
                }

                // The file is looked for only beside this add-in's own assembly, as Name plus
                // ".dll".
                string dllPath = Path.Combine(AssemblyDirectory, assemblyName.Name + ".dll");
                if (File.Exists(dllPath))
                {
                    Assembly loadedFromDll = Assembly.LoadFrom(dllPath);
                    byte[] loadedKey = assemblyName.GetPublicKeyToken();
                    return loadedFromDll;
                }
                return null;
            }
            catch (Exception ex)
            {
                GlobalFunctions.ShowExceptionMessage(ex);
                return null;
            }
        }

        public static void Init()
        {
            // The flag keeps the handler from being attached twice, which would make it run twice
            // for each failed load.
            if (InitDone)
            {
                return;
            }
            InitDone = true;
            AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolveEventHandler;
        }
        #endregion Helpers AssemblyLoader
    }
}
