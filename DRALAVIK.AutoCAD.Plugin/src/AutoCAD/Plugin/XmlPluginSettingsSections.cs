/*
 * Saves and loads a plugin's settings object as XML in a per-user folder under ApplicationData. A
 * derived class supplies the object, its type and the file name. The other classes are data-only
 * settings with defaults, written and read by XmlSerializer through their public get/set
 * properties. Loading falls back to a fresh default instance and rewrites the file whenever no
 * usable file is read.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Windows;
using System.Reflection;
using System.Diagnostics;

using DRALAVIK.AutoCAD.Plugin.Properties;

namespace DRALAVIK.AutoCAD.Plugin
{
	public abstract class PluginSettingsBase
   {
      /// <summary>
      /// Set by LoadUserSettings and read by SaveUserSettings; it must be an instance of
      /// ConfigObjectType for serialization.
      /// </summary>
      protected abstract object ConfigObject { get; set; }

      protected abstract Type ConfigObjectType { get; }

      protected abstract string UserConfigFileName { get; }

      private string UserConfigFile
		{
			get
			{
				// Path is ApplicationData\DRALAVIK\AutoCAD plugins\<executing assembly file name
				// without extension>\<UserConfigFileName>, so each plugin assembly gets its own
				// folder.
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DRALAVIK", "AutoCAD plugins", Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().Location), UserConfigFileName);
			}
		}

		public void SaveUserSettings()
		{
			try
			{
				string path = Path.GetDirectoryName(UserConfigFile);

				if (!Directory.Exists(path))
					Directory.CreateDirectory(path);
			}
			catch (Exception ex)
			{
				// A failure here is reported, but the write below is still attempted.
				GlobalFunctions.LogAndPrint(ex);
            GlobalFunctions.ShowExceptionMessage(Resources.CanTCreateDirectoryForUserSettingsFile, ex);
			}

			try
			{
				var s = new XmlSerializer(ConfigObjectType);

				// The parameterless UTF8Encoding writes no byte-order mark; output is indented
				// with one tab per level. The writer creates the file or overwrites an existing
				// one.
				using (var writer = new XmlTextWriter(UserConfigFile, new UTF8Encoding()))
				{
					writer.Formatting    = Formatting.Indented;
					writer.Indentation   = 1;
					writer.IndentChar    = '\t';

					s.Serialize(writer, ConfigObject);
				}
			}
			catch (Exception ex)
			{
				GlobalFunctions.LogAndPrint(ex);
				GlobalFunctions.ShowExceptionMessage(ex);
			}
		}

		public void LoadUserSettings()
		{
			if (File.Exists(UserConfigFile))
			{
				try
				{
					var s = new XmlSerializer(ConfigObjectType);

					using (var stream = File.OpenRead(UserConfigFile))
					{
						var reader = new XmlTextReader(stream);
						// A successful load returns here; every other path ends in the defaults
						// below.
						ConfigObject = s.Deserialize(reader);

						// A null result is replaced by a default instance, which is saved at once.
						if (ConfigObject == null)
						{
							ConfigObject = Activator.CreateInstance(ConfigObjectType);
							SaveUserSettings();
						}

						return;
					}
				}
				catch (Exception ex)
				{
					// After the warning, control falls through to the defaults, so an unreadable
					// file is overwritten with default settings.
					GlobalFunctions.LogAndPrint(ex);

					string assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
					string assemblyTitle = FileVersionInfo.GetVersionInfo(assemblyPath).ProductName;
					MessageBox.Show(string.Format(Resources.Cannot_load_user_configuration_X0_Restoring_defaults, ex.Message), assemblyTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
				}
			}
         else
         {
            // The message is skipped when there is no active document.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage(Resources.UserConfigurationFileDoesnTExistUsingDefau);
         }

         // A new instance takes its values from the property initializers, which are then written
         // to disk.
         ConfigObject = Activator.CreateInstance(ConfigObjectType);
			SaveUserSettings();
		}
	}

	public class XmlPluginSettingsCommon
	{
		#region e-Mail logging

		public bool LoggingEnabled { get; set; } = false;

		#endregion e-Mail logging

		/* Inhalte aus P3D/2D */

		public bool ReOpenPlacePartDialog { set; get; } = false;

		public bool PartAsBlock               { set; get; } = true;
		public bool IgnoreDuplicateBlockName  { set; get; } = true;
	}

	/// <summary>
	/// The Tolerance values are plain doubles with no unit shown.
	/// </summary>
	public class XmlPluginSettings3D
	{
		/// <summary>
		/// Auto switches from paperspace to model space
		/// </summary>
		public bool ChangeToModelSpace                             { set; get; } = false;

		/// <summary>
		/// Defaults to the system temp folder at the time the instance is created.
		/// </summary>
		public string CurrentL3Dpath                               { set; get; } = Path.GetTempPath();
      public string ExportPath                                   { set; get; } = Path.GetTempPath();
      public int HangermarkFontHeight                            { set; get; } = 122;
      public string LayerHangermark                              { set; get; } = "0";
      public string LayerSupport                                 { set; get; } = "0";
      public bool SuppressEInvalidExceptions                     { set; get; } = false;
      public bool UseColorsFromCatalog                           { set; get; } = true;
      public bool ShowHangermark                                 { set; get; } = false;
      public bool SkipOverrideDialog                             { set; get; } = false;
      public bool L3DImportInteractive                           { set; get; } = false;
      public bool ZoomToSupport                                  { set; get; } = false;
		public bool InsertPortsForBuildingConnectionPoints         { set; get; } = false;

		#region Darstellung mit Metern / Fuß

		/// <summary>
		/// Not stored on this object: get and set forward to the static
		/// UnitConverter.UseMeasurement. Deserializing these settings therefore changes that shared
		/// value.
		/// </summary>
		public bool UseMeasurement                                 { set => UnitConverter.UseMeasurement = value; get => UnitConverter.UseMeasurement; }

		#endregion Darstellung mit Metern / Fuß

		#region Toleranzen für Verbindung zwischen Rohren / Trassen

		/// <summary>
		/// Toleranz Durchmesser von Rohren, die in koinzidenter Lage sind
		/// </summary>
		public double TolerancePipeDiameter       { set; get; } = 1.0;

		/// <summary>
		/// Position, die Rohre zueinander haben, bei denen verglichen wird
		/// </summary>
		public double TolerancePipePosition       { set; get; } = 1.0;

		/// <summary>
		/// Toleranz für eine Winkeldifferenz zwischen den Rohren, die verglichen werden
		/// </summary>
		public double TolerancePipeAngle          { set; get; } = 5.0;

		#endregion Toleranzen für Verbindung zwischen Rohren / Trassen
	}
}
