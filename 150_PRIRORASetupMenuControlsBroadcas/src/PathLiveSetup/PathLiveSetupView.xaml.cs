/*
 * Code-behind for a view whose only logic is InitializeComponent loading markup.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.PathLiveSetup
{
	public partial class PathLiveSetupView : UserControl
	{
		public PathLiveSetupView()
		{
			InitializeComponent();
		}
	}
}
