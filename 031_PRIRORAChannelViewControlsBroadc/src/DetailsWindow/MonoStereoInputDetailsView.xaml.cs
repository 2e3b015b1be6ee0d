/*
 * The mono/stereo input details view is defined entirely in XAML; the constructor only loads it.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{

    /// <summary>
    /// Interaction logic for MonoStereoInputDetailsView.xaml
    /// </summary>
    public partial class MonoStereoInputDetailsView : UserControl
    {

        public MonoStereoInputDetailsView()
        {
            InitializeComponent();
        }
    }
}
