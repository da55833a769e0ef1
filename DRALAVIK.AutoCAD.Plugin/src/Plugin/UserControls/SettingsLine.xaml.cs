/*
 * Edits one of three line styles in the shared 2D settings, chosen by Key: Part, CenterLine or
 * HelpLine. Setting Key copies the stored color, line type, layer flag and layer name into the
 * control's dependency properties and enables the control. After that, each change callback writes
 * the new value back to the matching Settings2D member. Because the callbacks switch on Key,
 * values changed while Key is empty or unknown are not stored. Such a Key also leaves the control
 * disabled.
 */
using Autodesk.AutoCAD.Runtime;
using DRALAVIK.AutoCAD.Painter.Interface2D;
using DRALAVIK.AutoCAD.Plugin;
using System.Windows;
using System.Windows.Controls;

namespace DRALAVIK.Plugin.UserControls
{
    /// <summary>
    /// Interaction logic for SettingsLine.xaml
    /// </summary>
    public partial class SettingsLine : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// The empty default matches none of the three keys, so a control without a Key stays
        /// disabled and inert.
        /// </summary>
        public static readonly DependencyProperty KeyProperty =
            DependencyProperty.Register("Key", typeof(string), typeof(SettingsLine), new PropertyMetadata(string.Empty, KeyChanged));
        public string Key
        {
            get { return (string)GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        /// <summary>
        /// Defaults to true. Its changes are written to the per-key flag in UseActualLayerChanged.
        /// </summary>
        public static readonly DependencyProperty UseActualLayerProperty =
            DependencyProperty.Register("UseActualLayer", typeof(bool), typeof(SettingsLine), new PropertyMetadata(true, UseActualLayerChanged));

        public static readonly DependencyProperty DefinedLayerProperty =
            DependencyProperty.Register("DefinedLayer", typeof(string), typeof(SettingsLine), new PropertyMetadata(string.Empty, DefinedLayerChanged));

        /// <summary>
        /// The default is read from Settings once, when this type is first initialized. There is no
        /// change callback, so edits are not written back.
        /// </summary>
        public static readonly DependencyProperty UseLayerProperty =
            DependencyProperty.Register("UseLayer", typeof(bool), typeof(SettingsLine), new PropertyMetadata(Settings.Instance.Settings2D.UseLayer));
        public bool UseLayer
        {
            get { return (bool)GetValue(UseLayerProperty); }
            set { SetValue(UseLayerProperty, value); }
        }

        /// <summary>
        /// Defaults to the default value of LineColor until KeyChanged loads the stored color.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(LineColor), typeof(SettingsLine), new PropertyMetadata(default(LineColor), ColorChanged));

        public static readonly DependencyProperty SelectedLineTypeProperty =
            DependencyProperty.Register("SelectedLineType", typeof(LineType), typeof(SettingsLine), new PropertyMetadata(default(LineType), LineTypeChanged));

        #endregion Dependency Properties

        #region Constructor

        public SettingsLine()
        {
            InitializeComponent();
            // Disabled until KeyChanged recognises one of the three keys.
            IsEnabled = false;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Writes the new color to the settings member for this control's Key; any other Key,
        /// including empty, is ignored.
        /// </summary>
        private static void ColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SettingsLine control = d as SettingsLine;
            switch (control.Key)
            {
                case "Part":
                    Settings.Instance.Settings2D.PartColor = (LineColor)e.NewValue;
                    break;
                case "CenterLine":
                    Settings.Instance.Settings2D.CenterLineColor = (LineColor)e.NewValue;
                    break;
                case "HelpLine":
                    Settings.Instance.Settings2D.HelpLineColor = (LineColor)e.NewValue;
                    break;
            }
        }//e: ColorChanged

        /// <summary>
        /// Works like ColorChanged, but writes the line type.
        /// </summary>
        private static void LineTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SettingsLine control = d as SettingsLine;
            switch (control.Key)
            {
                case "Part":
                    Settings.Instance.Settings2D.PartLineType = (LineType)e.NewValue;
                    break;
                case "CenterLine":
                    Settings.Instance.Settings2D.CenterLineLineType = (LineType)e.NewValue;
                    break;
                case "HelpLine":
                    Settings.Instance.Settings2D.HelpLineLineType = (LineType)e.NewValue;
                    break;
            }
        }//e: LineTypeChanged

        /// <summary>
        /// Stores whether this line style uses the current layer instead of the named one.
        /// </summary>
        private static void UseActualLayerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SettingsLine control = d as SettingsLine;
            switch (control.Key)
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
            }
        }// UseActualLayerChanged

        /// <summary>
        /// Stores the layer name for the line style selected by Key; the value is written without
        /// being checked.
        /// </summary>
        private static void DefinedLayerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SettingsLine control = d as SettingsLine;
            switch (control.Key)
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
            }
        }//e:DefinedLayerChanged

        /// <summary>
        /// Loads the four stored values for the new key into the control. Each SetValue fires that
        /// property's change callback, which immediately writes the value it was just given back to
        /// Settings.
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
                    // An unknown key returns before enabling; values loaded for an earlier key
                    // stay as they were.
                    return;
            }
            // Enabled only after all four values for a known key have been loaded.
            if (d as SettingsLine is SettingsLine thisControl)
                thisControl.IsEnabled = true;
        }//e: KeyChanged

        #endregion Methods
    }// class SettingsLine
}//ns: DRALAVIK.Plugin.UserControls
