/*
 * Code-behind that only loads this user control's markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.PathLiveSetup
{
	public partial class PathLiveSetupControl : UserControl
	{
		public PathLiveSetupControl()
		{
			InitializeComponent();
		}
	}
}
