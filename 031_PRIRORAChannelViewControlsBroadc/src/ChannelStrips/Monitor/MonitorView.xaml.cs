using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.Monitor
{
	/// <summary>
	/// Interaction logic for MonitorView.xaml
	/// </summary>

	public partial class MonitorView : UserControl
	{
		/// <summary>
		/// InitializeComponent must run first so markup-declared content exists before the control
		/// is used.
		/// </summary>
		public MonitorView()
		{
			InitializeComponent();
		}
	}
}
