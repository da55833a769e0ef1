using System.Windows.Controls;

namespace DRALAVIK.Plugin.UserControls
{
    /// <summary>
    /// Interaktionslogik für SettingsDrawing.xaml
    /// </summary>
    public partial class SettingsDrawing : UserControl
    {
    }
}
