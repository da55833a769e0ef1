/*
 * WPF control that edits one line style of the 2D settings: colour, line type, whether to use the
 * actual layer, and a layer name. The group is chosen by Key, one of "Part", "CenterLine" or
 * "HelpLine". Setting Key loads that group's values from Settings.Instance.Settings2D into the
 * dependency properties and enables the control. After that, each property-change callback writes
 * the new value back into the same group of Settings2D. Until a known key has been set, the
 * control stays disabled.
 */
using DRALAVIK.BricsCAD.Painter;
using DRALAVIK.BricsCAD.Plugin;
using System.Windows;
using System.Windows.Controls;

namespace DRALAVIK.Plugin.UserControls
{
    /// <summary>
    /// Interaktionslogik für SettingsLine.xaml
    /// </summary>
    public partial class SettingsLine : UserControl
    {

        #region public static readonly DependencyProperty

        /// <summary>
        /// Key drives everything else: its callback loads the matching settings group into the
        /// other properties.
        /// </summary>
        public static readonly DependencyProperty KeyProperty =
            DependencyProperty.Register(
                nameof(Key),
                typeof(string),
                typeof(SettingsLine),
                new PropertyMetadata(string.Empty, new PropertyChangedCallback(KeyChanged)));


        /// <summary>
        /// Defaults to true; changes are written back to Settings2D for the current Key.
        /// </summary>
        public static readonly DependencyProperty UseActualLayerProperty =
            DependencyProperty.Register(
                "UseActualLayer",
                typeof(bool),
                typeof(SettingsLine),
                new PropertyMetadata(true, new PropertyChangedCallback(UseActualLayerChanged)));

        public static readonly DependencyProperty DefinedLayerProperty =
            DependencyProperty.Register(
                "DefinedLayer",
                typeof(string),
                typeof(SettingsLine),
                new PropertyMetadata(string.Empty, new PropertyChangedCallback(DefinedLayerChanged)));

        /// <summary>
        /// The default is read from Settings once, when the class is first initialised, and there
        /// is no change callback, so this value is never written back to Settings2D.
        /// </summary>
        public static readonly DependencyProperty UseLayerProperty =
            DependencyProperty.Register(
                nameof(UseLayer),
                typeof(bool),
                typeof(SettingsLine),
                new PropertyMetadata(Settings.Instance.Settings2D.UseLayer));

        /// <summary>
        /// The defaults of this property and of the line type are the enum value 0, and they are
        /// replaced as soon as Key loads real values.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register(
                "SelectedColor",
                typeof(DRALAVIK.BricsCAD.Painter.Interface2D.LineColor),
                typeof(SettingsLine),
                new PropertyMetadata((DRALAVIK.BricsCAD.Painter.Interface2D.LineColor)0, new PropertyChangedCallback(ColorChanged)));

        public static readonly DependencyProperty SelectedLineTypeProperty =
            DependencyProperty.Register(
                "SelectedLineType",
                typeof(DRALAVIK.BricsCAD.Painter.Interface2D.LineType),
                typeof(SettingsLine),
                new PropertyMetadata((DRALAVIK.BricsCAD.Painter.Interface2D.LineType)0, new PropertyChangedCallback(LineTypeChanged)));

        #endregion

        #region PROPERTIES

        public SettingsLine()
        {
            InitializeComponent();
            // Starts disabled; KeyChanged enables the control only for a known key.
            IsEnabled = false;
        }

        public string Key
        {
            get { return (string)GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        public bool UseLayer
        {
            get { return (bool)GetValue(UseLayerProperty); }
            set { SetValue(UseLayerProperty, value); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// The cast cannot fail because the property is registered only on SettingsLine; for an
        /// unknown Key the new colour is not stored anywhere.
        /// </summary>
        private static void ColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            switch ((d as SettingsLine).Key)
            {
                case "Part":
                    Settings.Instance.Settings2D.PartColor = (DRALAVIK.BricsCAD.Painter.Interface2D.LineColor)e.NewValue;
                    break;
                case "CenterLine":
                    Settings.Instance.Settings2D.CenterLineColor = (DRALAVIK.BricsCAD.Painter.Interface2D.LineColor)e.NewValue;
                    break;
                case "HelpLine":
                    Settings.Instance.Settings2D.HelpLineColor = (DRALAVIK.BricsCAD.Painter.Interface2D.LineColor)e.NewValue;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same dispatch on Key as ColorChanged, but for the line type of the group.
        /// </summary>
        private static void LineTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            switch ((d as SettingsLine).Key)
            {
                case "Part":
                    Settings.Instance.Settings2D.PartLineType = (DRALAVIK.BricsCAD.Painter.Interface2D.LineType)e.NewValue;
                    break;
                case "CenterLine":
                    Settings.Instance.Settings2D.CenterLineLineType = (DRALAVIK.BricsCAD.Painter.Interface2D.LineType)e.NewValue;
                    break;
                case "HelpLine":
                    Settings.Instance.Settings2D.HelpLineLineType = (DRALAVIK.BricsCAD.Painter.Interface2D.LineType)e.NewValue;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Stores the flag in the group's UseActualLayer setting; note that the setting names
        /// differ in case between CenterLine and Centerline.
        /// </summary>
        private static void UseActualLayerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            switch ((d as SettingsLine).Key)
            {
                case "Part":
                    Settings.Instance.Settings2D.PartUseActualLayer = (bool)e.NewValue;
                    break;
                case "CenterLine":
                    Settings.Instance.Settings2D.CenterlineUseActualLayer = (bool)e.NewValue;
                    break;
                case "HelpLine":
                    Settings.Instance.Settings2D.HelplineUseActualLayer = (bool)e.NewValue;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Stores the typed layer name in the group's layer-name setting; an unknown Key leaves
        /// Settings2D unchanged.
        /// </summary>
        private static void DefinedLayerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            switch ((d as SettingsLine).Key)
            {
                case "Part":
                    Settings.Instance.Settings2D.PartLayerName = (string)e.NewValue;
                    break;
                case "CenterLine":
                    Settings.Instance.Settings2D.CenterlineLayerName = (string)e.NewValue;
                    break;
                case "HelpLine":
                    Settings.Instance.Settings2D.HelplineLayerName = (string)e.NewValue;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each SetValue here fires the matching change callback whenever the value differs, and
        /// that callback writes the same value back into Settings2D because Key already holds the
        /// new group name.
        /// </summary>
        private static void KeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            switch ((string)e.NewValue)
            {
                case "Part":
                    d.SetValue(SelectedColorProperty, Settings.Instance.Settings2D.PartColor);
                    d.SetValue(SelectedLineTypeProperty, Settings.Instance.Settings2D.PartLineType);
                    d.SetValue(UseActualLayerProperty, Settings.Instance.Settings2D.PartUseActualLayer);
                    d.SetValue(DefinedLayerProperty, Settings.Instance.Settings2D.PartLayerName);
                    break;
                case "CenterLine":
                    d.SetValue(SelectedColorProperty, Settings.Instance.Settings2D.CenterLineColor);
                    d.SetValue(SelectedLineTypeProperty, Settings.Instance.Settings2D.CenterLineLineType);
                    d.SetValue(UseActualLayerProperty, Settings.Instance.Settings2D.CenterlineUseActualLayer);
                    d.SetValue(DefinedLayerProperty, Settings.Instance.Settings2D.CenterlineLayerName);
                    break;
                case "HelpLine":
                    d.SetValue(SelectedColorProperty, Settings.Instance.Settings2D.HelpLineColor);
                    d.SetValue(SelectedLineTypeProperty, Settings.Instance.Settings2D.HelpLineLineType);
                    d.SetValue(UseActualLayerProperty, Settings.Instance.Settings2D.HelplineUseActualLayer);
                    d.SetValue(DefinedLayerProperty, Settings.Instance.Settings2D.HelplineLayerName);
                    break;
                default:
                    // An unknown key returns before IsEnabled is set, so loading and enabling are
                    // both skipped.
                    return;
            }
            (d as SettingsLine).IsEnabled = true;
        }
        #endregion
    }
}
