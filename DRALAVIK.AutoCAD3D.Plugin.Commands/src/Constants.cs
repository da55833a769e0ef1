namespace DRALAVIK.AutoCAD3D.Plugin.Commands {
		// Class for constant definitions
		class Constants {

				// The DLL of the true AutoCAD-Plugin (old DRALAVIK.AutoCAD3D.Plugin_CoreVersion)
				public const string REAL_PLUGIN_FOR_AUTOCAD = "DRALAVIK.AutoCAD3D.Plugin.dll";

				// The DLL of the true Plant3D-Plugin (old DRALAVIK.AutoCAD3D.Plugin_CoreVersion)
				public const string REAL_PLUGIN_FOR_PLANT3D = "DRALAVIK.AutoCadPlant3D.Plugin.dll";

				// The command class in both true plugins
				public const string COMMANDS_CLASS = "DRALAVIK.AutoCAD3D.Plugin.Commands";

				// The class in both true plugins containing the methods 'Initialize' and 'Terminate'
				public const string APP_EXT_CLASS = "DRALAVIK.AutoCAD3D.Plugin.AppExtension.Licad4AcadAppExt";

				// Method name for initialization
				public const string APP_EXT_METHOD_INITIALIZE = "Initialize";
				
				// Method name for termination
				public const string APP_EXT_METHOD_TERMINATE = "Terminate";

				// Method name to check the current DWG and return true if it Plant3D-type, false otherwise
				public const string APP_EXT_METHOD_IS_PLANT3D = "IsCurrentDwgIsPlant3D";
		}
}
