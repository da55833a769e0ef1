/*
 * Acts as a settings window that binds to itself. It exposes the global plugin settings and
 * configuration singletons, the assembly version and description, a logo and a save command.
 * Saving writes the user settings, copies the project-configuration control's data into the
 * current drawing's settings when one exists, and then closes the window. Window_Closed calls
 * LoadUserSettings on the same singleton, which reloads the stored settings.
 */
using DRALAVIK.AutoCAD3D.Plugin.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DRALAVIK.AutoCAD3D.Plugin.Views
{
    /// <summary>
    /// Interaktionslogik für Settings.xaml
    /// </summary>
    public partial class SettingsDialog : Window
    {
        public List<String> LayerSupport { get; private set; } = new List<string>();
        public List<String> LayerHangermark { get; private set; } = new List<string>();
        /// <summary>
        /// These are the two choices for the scaling source. Index 0 maps to UseMeasurement true
        /// and index 1 maps to false.
        /// </summary>
        public List<String> UsedSysVar4Scaling { get; private set; } = new List<string>() { "MEASUREMENT", "INSUNITS" };

        public SettingsDialog()
        {
            InitializeComponent();
            InitializeCommands();
            // The commands exist before DataContext is set, because CommandSave raises no change
            // notification and bindings only read it on their first evaluation.
            Initialize();

            try {
                this.DataContext = this;
            }
            catch
            {
            }
        }

        #region Commands
        public CommandBase CommandSave { get; set; }


        private void InitializeCommands()
        {
            this.CommandSave = new CommandBase(this.CommandSave_Executed);
        }

        private void CommandSave_Executed(object sender, EventArgs e)
        {
            try
            {
                // Settings are saved before the project configuration is copied. If saving throws,
                // nothing is copied, the window stays open and an error message is shown.
                PluginSettings.Instance.SaveUserSettings();
                DrawingSettings ds = Configuration.Instance.CurrentDrawingSettings;
                if (ds != null)
                {
                    // This runs only when the configuration has current drawing settings.
                    // Otherwise this method does not keep the control's data anywhere.
                    ds.ProjectConfiguration = projectConfigCtrl.Model.Data;
                }
                // The window closes only after every step above has succeeded.
                this.Close();
            }
            catch (Exception ex)
            {
                GlobalFunctions.ShowExceptionMessage(ex);
            }
        }


        #endregion

        // GUI
        public PluginSettings Settings
        {
            get
            {
                return PluginSettings.Instance;
            }
        }

        public Configuration Configuration
        {
            get
            {
                return Configuration.Instance;
            }
        }

        public String Version
        {
            // Returns the four-part version of the plugin assembly, for example 1.2.0.0.
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public String AssemblyDescription
        {
            get
            {
                // This is empty when the assembly has no description attribute. Otherwise the text
                // is wrapped in parentheses, for example "(Tools)".
                string retVal = string.Empty;
                var attributes = Assembly.GetExecutingAssembly()
                    .GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false)
                    .OfType<AssemblyDescriptionAttribute>();
                var descriptionAttribut = attributes.FirstOrDefault();
                if (descriptionAttribut != null)
                {
                    retVal = "(" + descriptionAttribut.Description + ")";
                }

                return retVal;
            }
        }

        /// <summary>
        /// Creates a new image on every read. The pack URI needs Images/Dralavik.png built as a
        /// resource of this assembly.
        /// </summary>
        public ImageSource DralavikLogo
        {
            get
            {
                string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                string uri = "pack://application:,,,/" + assemblyName + ";component/Images/Dralavik.png";
                return new BitmapImage(new Uri(uri));
            }
        }

        public String UsedSysVar4ScalingSelectedItem
        {
            get
            {
                // UseMeasurement is read on every get: false selects INSUNITS and true selects
                // MEASUREMENT.
                if (Settings.UseMeasurement == false)
                {
                    return UsedSysVar4Scaling[1];
                }
                else
                {
                    return UsedSysVar4Scaling[0];
                }
            }
            set
            {
                // Any item other than the first sets UseMeasurement to false. A null value throws
                // at Equals.
                Settings.UseMeasurement = value.Equals(UsedSysVar4Scaling[0]);
            }
        }

        void Window_Closed(object sender, EventArgs e)
        {
            //Einstellungen aktualisieren falls der User in der File rumgepfuscht hat
            PluginSettings.Instance.LoadUserSettings();
        }
    }
}
