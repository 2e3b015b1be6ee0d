using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOManagement
{
	/// <HTML>
	/// Interaction logic for IoManagementView.xaml
	/// </HTML>
	public partial class IoManagementView : UserControl
	{
		/// <summary>
		/// The markup declares no content, so this view starts empty.
		/// </summary>
		public IoManagementView()
		{
			InitializeComponent();
		}
	}
}
