using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
    /// <summary>
    /// Interaction logic for AuxesView.xaml
    /// </summary>
    public partial class AuxesView
    {
        /// <summary>
        /// Aux routing display is defined entirely in XAML.
        /// </summary>
        public AuxesView()
        {
            InitializeComponent();
        }
    }
}
