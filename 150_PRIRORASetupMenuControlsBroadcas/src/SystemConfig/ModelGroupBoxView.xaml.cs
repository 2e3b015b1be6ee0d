/*
 * Code-behind for a group box that only loads its markup.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.SystemConfig
{
	public partial class ModelGroupBoxView : GroupBox
	{
		public ModelGroupBoxView()
		{
			InitializeComponent();
		}
	}
}
