using System;
using System.IO;
using System.Reflection;

namespace DRALAVIK.AutoCAD3D.Plugin.Commands {
		/// <summary>
		/// Extensions methods for the 'PluginHandler'
		/// </summary>
		static class PluginHandlerExtension {
				/// <summary>
				/// Returns the local directory of an executing assembly. (Source: http://stackoverflow.com/a/283917/2432347)
				/// </summary>
				internal static string AssemblyDirectoryEx(this PluginHandler pih) {
						// CodeBase is a file URI, so the path is taken through UriBuilder and
						// unescaped; a folder name with a space, for example, would otherwise come
						// back as "%20".
						UriBuilder uri = new UriBuilder(Assembly.GetAssembly(typeof(PluginHandler)).CodeBase);
						return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
				}
		}
}
