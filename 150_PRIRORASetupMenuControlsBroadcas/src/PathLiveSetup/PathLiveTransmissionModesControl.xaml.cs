/*
 * Code-behind for a user control that only loads its markup-defined content.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.PathLiveSetup
{
	public partial class PathLiveTransmissionModesControl : UserControl
	{
		public PathLiveTransmissionModesControl()
		{
			InitializeComponent();
		}
	}
}
