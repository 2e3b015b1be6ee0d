using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
	/// <summary>
	/// Interaction logic for NetworkIpSettingView.xaml
	/// </summary>
	public partial class NetworkIpSettingView : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NetworkIpSettingView"/> class.
		/// </summary>
		public NetworkIpSettingView()
		{
			// All content comes from the markup; this view adds no behavior.
			InitializeComponent();
		}
	}
}
