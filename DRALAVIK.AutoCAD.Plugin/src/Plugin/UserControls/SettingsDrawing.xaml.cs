/*
 * A WPF control with two bool dependency properties that mirror drawing options in the shared
 * Settings2D object. Each property's default is read from Settings2D, and each change writes back
 * to it.
 */
using System.Windows;
using System.Windows.Controls;
using DRALAVIK.AutoCAD.Plugin;

namespace DRALAVIK.Plugin.UserControls;

/// <summary>
/// Interaction logic for SettingsDrawing.xaml
/// </summary>
public partial class SettingsDrawing : UserControl
{
    public SettingsDrawing()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The default is read once, when the type is first initialized, so later edits to Settings2D
    /// do not change it.
    /// </summary>
    public static readonly DependencyProperty MakeBlockProperty = DependencyProperty.Register("MakeBlock", typeof(bool), typeof(SettingsDrawing), new PropertyMetadata(Settings.Instance.Settings2D.MakeBlock, MakeBlockChanged));
    public static readonly DependencyProperty UseLayerProperty = DependencyProperty.Register("UseLayer", typeof(bool), typeof(SettingsDrawing), new PropertyMetadata(Settings.Instance.Settings2D.UseLayer, UseLayerChanged));

    private static void MakeBlockChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // WPF calls this only when the value actually changes.
        Settings.Instance.Settings2D.MakeBlock = (bool)e.NewValue;
    }

    private static void UseLayerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        Settings.Instance.Settings2D.UseLayer = (bool)e.NewValue;
    }
}
