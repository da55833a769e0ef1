/*
 * Code-behind for the settings window, which builds a SettingsModel and binds it as the root
 * layout's data context.
 */
using System.Windows;

namespace DRALAVIK.TeklaStructures.Settings
{
	/// <summary>
	/// Interaktionslogik für SettingsDialog.xaml
	/// </summary>
	public partial class SettingsDialog
	{
		#region p r o p e r t i e s

		internal SettingsModel Settings { get; set; }

		#endregion p r o p e r t i e s

		#region c o n s t r u c t o r

		public SettingsDialog()
		{
			InitializeComponent();

			// If settings loading throws, the exception is dropped, leaving Settings null and the
			// layout without a data context.
			try
			{
				Settings = new SettingsModel(this);
				rootLayout.DataContext = Settings;
			}
			catch
			{ /* */ }
		}

		#endregion c o n s t r u c t o r

		#region e v e n t   h a n d l e r

		private void Window_Closed(object sender, System.EventArgs e)
		{
		}

		#endregion e v e n t   h a n d l e r
	}
}
