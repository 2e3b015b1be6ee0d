/*
 * The constructor only loads the XAML content; stereo panning adds no code-behind behaviour.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
    /// <summary>
    /// Interaction logic for StereoPanningView.xaml
    /// </summary>
    public partial class StereoPanningView : UserControl
    {
        public StereoPanningView()
        {
            InitializeComponent();
        }
    }
}
