/*
 * Shows one part in WPF. The constructor stores the part and makes it the root layout's
 * DataContext, so the XAML bindings read its properties.
 */
using DRALAVIK.Support.Interface;
using System.Windows;
using System.Windows.Controls;

namespace DRALAVIK.TeklaStructures.Support
{
    public partial class PartControl : UserControl
    {
        public IPart Part { get; private set; }
        public PartControl(IPart part)
        {
            this.InitializeComponent();

            Part = part;

            rootLayout.DataContext = Part;
        }
    }
}
