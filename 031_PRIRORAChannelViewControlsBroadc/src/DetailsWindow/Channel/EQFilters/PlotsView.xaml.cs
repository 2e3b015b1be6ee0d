/*
 * WPF content control code-behind; its visual content is defined in the paired XAML markup.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.EQFilters
{
    /// <summary>
    /// Interaction logic for PlotsView.xaml
    /// </summary>
    public partial class PlotsView : ContentControl
    {
        public PlotsView()
        {
            // Loads the XAML-defined content; without this call the control shows nothing.
            InitializeComponent();
        }
    }
}
