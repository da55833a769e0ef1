using DRALAVIK.Support.OLE.WPF.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
#if AUTOCAD
using Autodesk.AutoCAD.ApplicationServices;
using Exception = System.Exception;
using DRALAVIK.AutoCAD.Plugin.Properties;
using DRALAVIK.Plugin.Utilities;
using Autodesk.AutoCAD.DatabaseServices;
using BricsCAD = DRALAVIK.AutoCAD;
using Bricscad = Autodesk.AutoCAD;
#else
using Bricscad.ApplicationServices;
using Exception = System.Exception;
using DRALAVIK.BricsCAD.Plugin.Properties;
using DRALAVIK.Plugin.Utilities;
using Teigha.DatabaseServices;
#endif

namespace DRALAVIK.Plugin.Views
{
    /// <summary>
    /// Interaction logic for SettingsDialog.xaml
    /// </summary>
    public partial class SettingsDialog
    {
        public List<string> LayerSupport { get; private set; } = new List<string>();
        public List<string> LayerHangermark { get; private set; } = new List<string>();
        /// <summary>
        /// The order is a rule: index 0 stands for MEASUREMENT and index 1 for INSUNITS.
        /// UsedSysVar4ScalingSelectedItem maps by these indices.
        /// </summary>
        public List<string> UsedSysVar4Scaling { get; private set; } = new List<string>(2) { "MEASUREMENT", "INSUNITS" };

        public SettingsDialog()
        {
            Has2D = true;
            IsPlant3D = false;

            if (BricsCAD.Plugin.Properties.Resources.Culture == null)
            { }

            InitializeComponent();

            InitializeCommands();

            // Layer lists are filled before DataContext is set. These are plain lists, so items
            // added after binding would not appear.
            Initialize();

            // Any close reloads the user settings. Edits made through the bound Settings3D and
            // SettingsCommon objects are dropped unless they were saved first.
            Closed += (sender, e) => { BricsCAD.Plugin.Settings.Instance.LoadUserSettings(); };
            root.DataContext = this;
        }

        public CommandBase CommandSave { get; set; }

        private void InitializeCommands()
        {
            CommandSave = new CommandBase(CommandSave_Executed);
        }

        private void CommandSave_Executed(object sender, EventArgs e)
        {
            try
            {
                // User settings are saved first. The project configuration is copied only when the
                // current drawing has settings. On an exception the dialog stays open and the
                // message is shown.
                BricsCAD.Plugin.Settings.Instance.SaveUserSettings();
                var ds = Configuration.CurrentDrawingSettings;
                if (ds != null)
                    ds.ProjectConfiguration = projectConfigCtrl.Model.Data;

                Close();
            }
            catch (Exception ex)
            {
                BricsCAD.Plugin.GlobalFunctions.ShowExceptionMessage(ex);
            }

        }

        public bool Has2D { get; private set; }

        public bool IsPlant3D { get; private set; }

        public BricsCAD.Plugin.Settings3D Settings3D { get { return BricsCAD.Plugin.Settings.Instance.Settings3D; } }

        public BricsCAD.Plugin.SettingsCommon SettingsCommon { get { return BricsCAD.Plugin.Settings.Instance.SettingsCommon; } }

        public BricsCAD.Plugin.Configuration Configuration { get { return BricsCAD.Plugin.Configuration.Instance; } }

        
        private void Initialize()
        {
            try
            {
                Document doc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                using (var DA = BricsCAD.Plugin.DatabaseAccess.Create(doc, true))
                {
                    LayerTable LayerTable4Layer = (LayerTable)DA.GetObject(DA.Database.LayerTableId, OpenMode.ForRead);

                    // The same layer names, in table order, fill both lists.
                    foreach (ObjectId id in LayerTable4Layer)
                    {
                        LayerTableRecord ltr = (LayerTableRecord)DA.GetObject(id, OpenMode.ForRead);
                        LayerSupport.Add(ltr.Name);
                        LayerHangermark.Add(ltr.Name);
                    }
                    // An exception here is shown to the user, and the dialog still opens with the
                    // layers already read.
                    projectConfigCtrl.Model.Data = BricsCAD.Plugin.Configuration.Instance.CurrentDrawingSettings.ProjectConfiguration;
                }
            }
            catch (Exception ex)
            {
                BricsCAD.Plugin.GlobalFunctions.ShowExceptionMessage(ex);
            }
        }

        public string Version
        {
            get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public string PluginDescription
        {
            get
            {
#if AUTOCAD
                string strFormat = DRALAVIK.AutoCAD.Plugin.Properties.Resources.SetDlg_Description;
                string probj = $"AutoCAD Plant 3D";
                string supp = $"R25";
#else
                string strFormat = DRALAVIK.BricsCAD.Plugin.Properties.Resources.SetDlg_Description;
                // The product name and the supported versions fill the first and second
                // placeholders of the resource format.
                string probj = $"BricsCAD";
                string supp = $"V24/V25";
#endif
                var desc = string.Format(strFormat, probj, supp);
                return (desc);
            }
        }
        public string AssemblyDescription
        {
            get
            {
                AssemblyDescriptionAttribute desc = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false).OfType<AssemblyDescriptionAttribute>().FirstOrDefault();
                // Returns an empty string when the assembly has no description attribute.
                return desc?.Description ?? string.Empty;
            }
        }

        /// <summary>
        /// The pack URI uses this assembly's name, so the image is looked up in the add-in's
        /// resources rather than the host's. Each read creates a new bitmap.
        /// </summary>
        public ImageSource DralavikLogo => new BitmapImage(new Uri("pack://application:,,,/" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ";component/Images/Dralavik.png"));

        public string UsedSysVar4ScalingSelectedItem
        {
            // True shows "MEASUREMENT" and false shows "INSUNITS". Setting any string other than
            // "MEASUREMENT" selects INSUNITS.
            get { return BricsCAD.Plugin.Settings.Instance.Settings3D.UseMeasurement ? UsedSysVar4Scaling[0] : UsedSysVar4Scaling[1]; }
            set { BricsCAD.Plugin.Settings.Instance.Settings3D.UseMeasurement = (value.Equals(UsedSysVar4Scaling[0])); }
        }
    }
}
