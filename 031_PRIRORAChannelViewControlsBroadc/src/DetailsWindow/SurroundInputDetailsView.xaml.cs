/*
 * Code-behind holding no logic: the surround input details come wholly from the XAML definition.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
    /// <summary>
    /// Interaction logic for SurroundInputDetailsView.xaml
    /// </summary>
    public partial class SurroundInputDetailsView : UserControl
    {
        public SurroundInputDetailsView()
        {
            InitializeComponent();
        }
    }
}
