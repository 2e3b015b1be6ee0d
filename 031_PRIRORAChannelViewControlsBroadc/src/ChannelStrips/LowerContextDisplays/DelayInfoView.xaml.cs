/*
 * Code-behind for the delay information display; its constructor only loads the markup, which
 * defines everything shown.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.LowerContextDisplays
{
    /// <summary>
    /// Interaction logic for DelayInfoView.xaml
    /// </summary>
    public partial class DelayInfoView : UserControl
    {
        public DelayInfoView()
        {
            InitializeComponent();
        }
    }
}
