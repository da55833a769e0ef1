using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.DgnEC;
using Bentley.ECObjects.Schema;
using Bentley.MstnPlatformNET;
using DRALAVIK.Support.Classes;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace DRALAVIK.MicroStation.AddIn
{
    /// <summary>
    /// DRALAVIK plugin settings
    /// </summary>
    public sealed class Settings
    {
		private const string cmdName = "DRALAVIK ADDIN SETTINGS";


		/// <summary>
		/// Our instance of the settings dialog
		/// </summary>
		static Views.SettingsDialog SettingsDlg;

		/// <summary>
		/// Key-in registration. It accepts at most one argument, which the method does not read.
		/// </summary>
		[DgnPlatformNET.Function("DRALAVIK ADDIN SETTINGS", DisplayName = "DRALAVIK", LocalizeID = "70720", MinArgs = 0, MaxArgs = 1)]
		public static void StartOpenDlgCommand(string unparsed)
		{
			// Only one settings dialog exists at a time. While it is open this command does
			// nothing.
			if (SettingsDlg == null)
			{


				string currentMethod = MethodBase.GetCurrentMethod().Name;
				GlobalFunctions.LogAndPrint("Command \"" + cmdName +
					"\" / method \"" + currentMethod + "\" ) called");

				// write notes on command line if logging is enabled
				if (PluginSettings.Instance.LoggingEnabled == true)
				{
					// Failing to post the log-file note is ignored, so the dialog still opens.
					try
					{
						GlobalFunctions.AddMessageCenterWarnMsg(
							string.Format(
								Properties.Resources.LoggingInformationWillBeWrittenToTheFileX0,
								PluginSettings.Instance.FullLogfilePathName));
					}
					catch (Exception ex)
					{
						if (ex.Message != "") ;
					}
				}

				try
				{
					SettingsDlg = new Views.SettingsDialog();
					// make the Settings dialog child of our MicroStation window
					SettingsDlg.Owner = Application.Current.MainWindow;
					// Topmost keeps the dialog above the application window it is owned by.
					SettingsDlg.Topmost = true;
					// and close the viewer when Mstn application closes
					SettingsDlg.Closed += ClosedHandler;

					SettingsDlg?.Show();
				}
				catch (Exception ex)
				{
					SettingsDlg = null;
					GlobalFunctions.ShowExceptionMessage(
						"=========================================================================" + GlobalConsts.CRLF +
						"MicroStation version information: MS CONNECT Upd13 " + GlobalConsts.CRLF + GlobalConsts.CRLF +
						"DRALAVIK plugin command \"" + cmdName + "\" caused exception" + GlobalConsts.CRLF +
						"=========================================================================" + GlobalConsts.CRLF,
						ex);
				}
			}
		}


		/// <summary>
		/// Remove our Settings dialog from global window singleton
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		static void ClosedHandler(object sender, EventArgs e)
		{
			// Clearing the field lets the next command create a fresh dialog.
			SettingsDlg = null;
		}
	}
}
