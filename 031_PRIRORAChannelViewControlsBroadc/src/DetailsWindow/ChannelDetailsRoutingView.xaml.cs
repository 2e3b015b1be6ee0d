/*
 * Code-behind without behaviour of its own; everything the routing view shows comes from its XAML.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{

    /// <summary>
    /// Interaction logic for ChannelDetailsRoutingView.xaml
    /// </summary>
    public partial class ChannelDetailsRoutingView : UserControl
    {

        public ChannelDetailsRoutingView()
        {
            InitializeComponent();
        }
    }
}
