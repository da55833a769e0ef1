/*
 * Holds per-model plugin options, serialized as XML to Settings.xml in a DRALAVIK folder under the
 * current Tekla model's directory. Load reads that file, or creates defaults and writes them
 * immediately. Save writes the current instance back. The path is worked out again on each access
 * from a static Model, and the folder is created when it is missing.
 */
using DRALAVIK.Support.OLE.Project;
using DRALAVIK.Support.OLE.WPF.Model;
using DRALAVIK.Utilities.Logging;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Tekla.Structures.Model;

namespace DRALAVIK.TeklaStructures.Settings
{
	[XmlRoot("PluginSettings")]
	public class Settings
	{
		#region constants

		private const string DRALAVIK_FOLDER = "DRALAVIK";
		private const string FILENAME = "Settings.xml";

		#endregion constants

		#region p r o p e r t i e s

		public bool ShowInsertionPosition { get; set; }

		public bool ShowHangermark { get; set; }

		public int HangermarkFontHeight { get; set; }

		/// <summary>
		/// XmlSerializer keeps initializer values for elements missing from the file, so this stays
		/// true for new files and for older files that lack it.
		/// </summary>
		public bool UseColorsFromCatalog { get; set; } = true;

		public bool ReOpenPlacePartDialog { get; set; }

		public bool SkipOverrideDialog { get; set; }

		public bool L3DImportInteractive { get; set; }

		public bool ZoomToSupport { get; set; }

		/// <summary>
		/// Defaults to the system temp folder until a stored value replaces it.
		/// </summary>
		public string CurrentL3Dpath { get; set; } = Path.GetTempPath();

		public bool LoggingEnabled { get; set; }

		public bool SuppressEInvalidExceptions { get; set; }

		/// <summary>
		/// Defaults to the data of a freshly constructed ProjectConfigCtrl.
		/// </summary>
		public ProjectConfiguration ProjectConfiguration { get; set; } = new ProjectConfigCtrl().Data;

		#endregion p r o p e r t i e s

		#region F i e l d s

		/// <summary>
		/// Created once, when the type is first used, and shared by every path lookup.
		/// </summary>
		private static Model Model { get; } = new Model();

		#endregion Fields

		#region p u b l i c   m e t h o d s

		/// <summary>
		/// If a settings file exists, then we load it. Otherwise, we create a new file.
		/// </summary>
		public static Settings Load()
		{
			if (File.Exists(SettingsFilename))
			{
				try
				{
					var serializer = new XmlSerializer(typeof(Settings));

					using (var fileStream = File.OpenRead(SettingsFilename))
					{
						var xmlReader = new XmlTextReader(fileStream);
						// DTDs are rejected and no external resources are resolved while the file
						// is read.
						xmlReader.DtdProcessing = DtdProcessing.Prohibit;
						xmlReader.XmlResolver = null;

						return (Settings)serializer.Deserialize(xmlReader);
					}
				}
				catch (Exception exception)
				{
					Logger.ShowExceptionMessage(exception);	// If you don't see an error dialog here, you have probably changed the settings file layout!!
					// The exception is rethrown after the dialog, so an unreadable file is
					// reported to the caller rather than replaced with defaults.
					throw;
				}
			}

			/*
			 * create new settings object and save it
			 */
			var settingsNew = new Settings();
			// Save handles its own errors, so Load still returns the defaults if writing fails.
			settingsNew.Save();
			return settingsNew;
		}

		public void Save()
		{
			try
			{
				var serializer = new XmlSerializer(typeof(Settings));
				var settingsFilename = SettingsFilename;
				// Opening by path creates or overwrites the file, and UTF8Encoding() writes
				// without a byte-order mark.
				using (var xmlTextWriter = new XmlTextWriter(settingsFilename, new UTF8Encoding()))
				{
					xmlTextWriter.Formatting = Formatting.Indented;
					xmlTextWriter.Indentation = 1;
					xmlTextWriter.IndentChar = '\t';
					serializer.Serialize(xmlTextWriter, this);
				}
			}
			catch (Exception exception)
			{
				// Errors are only shown, not rethrown, so the caller carries on after a failed
				// write.
				Logger.ShowExceptionMessage(exception);
			}
		}

		#endregion p u b l i c   m e t h o d s

		#region p r i v a t e   m e t h o d s

		static string SettingsFilename => Path.Combine(Folder, FILENAME);

		static string Folder
		{
			get
			{
				try
				{
					return DralavikFolder().FullName;
				}
				catch (Exception)
				{
					throw;
				}
			}
		}

		static DirectoryInfo DralavikFolder()
		{
			// A model at <model> gives <model>\DRALAVIK, and the settings file then lands at
			// <model>\DRALAVIK\Settings.xml.
			var result = new DirectoryInfo(Path.Combine(Model.GetInfo().ModelPath, DRALAVIK_FOLDER));
			if (result.Exists == false) result.Create();

			return result;
		}

		#endregion p r i v a t e   m e t h o d s
	}
}
