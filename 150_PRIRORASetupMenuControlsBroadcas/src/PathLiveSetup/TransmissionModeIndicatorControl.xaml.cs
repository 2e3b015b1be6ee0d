/*
 * Code-behind for an indicator control that only loads its markup.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.PathLiveSetup
{
	public partial class TransmissionModeIndicatorControl : UserControl
	{
		public TransmissionModeIndicatorControl()
		{
			InitializeComponent();
		}
	}
}
