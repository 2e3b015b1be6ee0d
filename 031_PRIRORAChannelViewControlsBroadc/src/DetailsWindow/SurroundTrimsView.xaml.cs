/*
 * Surround trims need nothing beyond loading the XAML, which the constructor does.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{

    /// <summary>
    /// Interaction logic for SurroundTrimsView.xaml
    /// </summary>
    public partial class SurroundTrimsView : UserControl
    {

        public SurroundTrimsView()
        {
            InitializeComponent();
        }
    }
}
