/*
 * Code-behind for the band parameter labels view; its constructor only loads the content defined
 * in XAML.
 */
using System.Windows;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.EQFilters
{
    /// <summary>
    /// Interaction logic for BandParameterLabelsView.xaml
    /// </summary>
    public partial class BandParameterLabelsView
    {
        public BandParameterLabelsView()
        {
            InitializeComponent();
        }
    }
}
