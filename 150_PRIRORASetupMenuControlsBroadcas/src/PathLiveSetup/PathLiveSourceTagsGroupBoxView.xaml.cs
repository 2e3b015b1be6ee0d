/*
 * Code-behind for a group box that only loads its markup-defined content.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.PathLiveSetup
{
	public partial class PathLiveSourceTagsGroupBoxView : GroupBox
	{
		public PathLiveSourceTagsGroupBoxView()
		{
			InitializeComponent();
		}
	}
}
