using System.Windows.Controls;

using DRALAVIK.Support.OLE.WPF.Model;

namespace DRALAVIK.Support.OLE.WPF.Views
{
	/// <summary>
	/// Interaction logic for ProjectConfigCtrl.xaml
	/// </summary>
	public partial class ProjectConfigCtrl : UserControl
	{
		/// <summary>
		/// The data context is the ProjectConfigCtrl model declared in XAML, exposed as the public
		/// field Model.
		/// </summary>
		public ProjectConfigCtrl()
		{
			InitializeComponent();
		}
	}
}
