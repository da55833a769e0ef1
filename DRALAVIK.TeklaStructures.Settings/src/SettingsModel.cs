/*
 * View model for the settings dialog. Construction loads the settings and copies their project
 * configuration into the dialog's project-config control. The Save command copies that
 * configuration back, writes the file and closes the window. It also exposes the executing
 * assembly's logo, version and description for display.
 */
using DRALAVIK.Support.OLE.WPF.Model;
using DRALAVIK.Utilities.Logging;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DRALAVIK.TeklaStructures.Settings
{
	public class SettingsModel
	{
		#region F i e l d s

		private readonly Window window;

		#endregion

		#region p r o p e r t i e s

		public Settings Settings { get; private set; }

		/// <summary>
		/// Resolved anew on each access; it is null when the window is not a SettingsDialog or the
		/// control's data context is not a ProjectConfigCtrl, and both copy steps are then skipped.
		/// </summary>
		ProjectConfigCtrl ProjectConfigModel => (window as SettingsDialog)?.projectConfigCtrl.DataContext as ProjectConfigCtrl;

		#endregion p r o p e r t i e s

		#region p u b l i c   m e t h o d s

		public SettingsModel(Window window)
		{
			this.window = window;
			InitializeCommands();

			Settings = Settings.Load();
			// SettingsDialog calls InitializeComponent before creating this model, so
			// projectConfigCtrl already exists here.
			if(ProjectConfigModel != null) ProjectConfigModel.Data = Settings.ProjectConfiguration;
		}

		public ImageSource DralavikLogo
		{
			get
			{
				var currentAssembly = Assembly.GetExecutingAssembly();
				var propAssemblyName = currentAssembly.GetName().Name;
				// Pack URI to the Images/Dralavik.png resource compiled into this assembly.
				return new BitmapImage(new Uri($"pack://application:,,,/{propAssemblyName};component/Images/Dralavik.png"));
			}
		}

		public string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();

		public string AssemblyDescription
		{
			get
			{
				// Get all attributes of this assembly:
				var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
				// Gives "(text)" when the attribute is present, or an empty string when it is
				// absent.
				var assemblyDescriptionAttribute = attributes.OfType<AssemblyDescriptionAttribute>().FirstOrDefault();

				// Get the AssemblyDescription:
				if (assemblyDescriptionAttribute != null)
					return "(" + assemblyDescriptionAttribute.Description + ")";

				return string.Empty;
			}
		}

		#endregion p u b l i c   m e t h o d s

		#region c o m m a n d s

		public CommandBase CommandSave { get; set; }

		private void InitializeCommands()
		{
			CommandSave = new CommandBase(CommandSave_Executed);
		}

		private void CommandSave_Executed(object sender, EventArgs e)
		{
			try
			{
				if(ProjectConfigModel != null) Settings.ProjectConfiguration = ProjectConfigModel.Data;
				Settings.Save();

				// The window closes only after Save returns, and because Save reports its own
				// errors, a failed write does not keep it open.
				window.Close();
			}
			catch (Exception exception)
			{
				Logger.ShowExceptionMessage(exception);
			}

		}

		#endregion commands
	}
}
