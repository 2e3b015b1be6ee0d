/*
 * Code-behind for the HUI popout view; the constructor only loads the markup, which supplies all
 * content.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.DawControl
{
    /// <summary>
    /// Interaction logic for HuiPopoutView.xaml
    /// </summary>
    public partial class HuiPopoutView : UserControl
    {
        public HuiPopoutView()
        {
            this.InitializeComponent();
        }
    }
}
