/*
 * Hooks the app domain's assembly-resolve event so that a failed load is answered first by an
 * already loaded assembly with the same simple name, and otherwise by a DLL from the "shared"
 * folder next to this assembly. Init sets a static flag, so repeated calls add the handler only
 * once.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace DRALAVIK.TeklaStructures.Settings
{
	public static class AssemblyLoader
	{
		static bool InitDone;

		public static string AssemblyDirectory
		{
			get
			{
				// CodeBase is a file URI whose path is escaped, for example a space as %20, so it
				// is unescaped before the directory is taken.
				var codeBase = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
				return Path.GetDirectoryName(Uri.UnescapeDataString(codeBase.Path));
			}
		}

		static Assembly AssemblyResolveEventHandler(object sender, ResolveEventArgs args)
		{
			var subDirNames = new[] { "shared" };
			try
			{
				var assemblyName = new AssemblyName(args.Name);

				// already loaded?
				var assemblyCurrent = AppDomain.CurrentDomain.GetAssemblies()
				.FirstOrDefault(assembly => assembly.GetName().Name.Equals(assemblyName.Name, StringComparison.OrdinalIgnoreCase));
				// The match uses only the simple name, ignoring case, so any loaded version is
				// returned whatever version or key was requested.
				if (assemblyCurrent != null)
					return assemblyCurrent;

				// Each subfolder is probed in order, and the first existing file wins: a request
				// for "Foo, Version=1.0" looks for Foo.dll in the shared folder under
				// AssemblyDirectory.
				foreach (var subDirName in subDirNames)
				{
					var fileName = Path.Combine(AssemblyDirectory, subDirName, assemblyName.Name + ".dll");
					if (File.Exists(fileName))
					{
						var result = Assembly.LoadFrom(fileName);
						var publicKeyToken = assemblyName.GetPublicKeyToken();
						return result;
					}
				}
				return null;
			}
			catch (Exception exception)
			{
				// Any error is shown to the user and null is returned, so the runtime reports its
				// usual load failure.
				MessageBox.Show(exception.Message, "Assembly loader", MessageBoxButton.OK, MessageBoxImage.Error);
				return null;
			}
		}

		public static void Init()
		{
			if (InitDone)
				return;

			InitDone = true;
			AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolveEventHandler;
		}
	}
}
