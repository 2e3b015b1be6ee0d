using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
    /// <summary>
    /// Interaction logic for MastersView.xaml
    /// </summary>
    public partial class MastersView
    {
        /// <summary>
        /// Master routing display is defined entirely in XAML.
        /// </summary>
        public MastersView()
        {
            InitializeComponent();
        }
    }
}
