/*
 * Code-behind for a group box that only loads its content from markup.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.PathLiveSetup
{
	public partial class PathLiveSourcesGroupBoxView : GroupBox
	{
		public PathLiveSourcesGroupBoxView()
		{
			InitializeComponent();
		}
	}
}
