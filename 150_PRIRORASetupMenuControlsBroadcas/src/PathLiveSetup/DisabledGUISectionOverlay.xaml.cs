/*
 * Code-behind that only loads this overlay's markup-defined content through InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.PathLiveSetup
{
	public partial class DisabledGUISectionOverlay : UserControl
	{
		public DisabledGUISectionOverlay()
		{
			InitializeComponent();
		}
	}
}
