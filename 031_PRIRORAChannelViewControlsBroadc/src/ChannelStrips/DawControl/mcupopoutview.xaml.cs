/*
 * Code-behind for the MCU popout view; the constructor only loads the markup, which supplies all
 * content.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.DawControl
{
    /// <summary>
    /// Interaction logic for McuPopoutView.xaml
    /// </summary>
    public partial class McuPopoutView : UserControl
    {
        public McuPopoutView()
        {
            InitializeComponent();
        }
    }
}
