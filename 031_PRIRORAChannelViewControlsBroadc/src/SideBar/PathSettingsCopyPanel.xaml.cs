using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.SideBar
{
    /// <summary>
    /// The path copy pop-out's panel for copying path settings, beside the bus feed copy panel (PathCopyPanel shows
    /// one or the other).
    /// </summary>
    public partial class PathSettingsCopyPanel : UserControl
    {
        public PathSettingsCopyPanel()
        {
            InitializeComponent();
        }
    }
}
