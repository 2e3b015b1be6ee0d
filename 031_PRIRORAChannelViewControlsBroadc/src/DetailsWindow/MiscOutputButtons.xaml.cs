/*
 * Code-behind that exposes the talkback route button from its XAML so code holding this control
 * can reach it.
 */
using System.Windows.Controls;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
    /// <summary>
    /// Interaction logic for MiscOutputButtons.xaml
    /// </summary>
    public partial class MiscOutputButtons : UserControl
    {
        public MiscOutputButtons()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read-only; refers to the element InitializeComponent creates.
        /// </summary>
        public PriroraButton RouteLocalTalkbackButton
        {
            get { return TalkbackRouteButton; }
        }
    }
}
