using System.Windows.Controls;

namespace DRALAVIK.Support.OLE.WPF.Views
{
	/// <summary>
	/// Interaction logic for TestUserControl1.xaml
	/// </summary>
	public partial class TestUserControl1 : UserControl
	{
		/// <summary>
		/// Empty control that only loads its XAML.
		/// </summary>
		public TestUserControl1()
		{
			InitializeComponent();
		}
	}
}
