using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.Monitor
{
	/// <summary>
	/// Interaction logic for MiscMonitorView.xaml
	/// </summary>

	public partial class MiscMonitorView : UserControl
	{
		/// <summary>
		/// Builds the named elements declared in the markup; they are null until
		/// InitializeComponent runs.
		/// </summary>
		public MiscMonitorView()
		{
			InitializeComponent();
		}
	}
}
