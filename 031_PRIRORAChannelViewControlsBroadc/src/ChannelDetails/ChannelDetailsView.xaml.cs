using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelDetails
{
    /// <summary>
    /// The channel view window's details view (its pop-out parent's <c>DetailsView</c>): hidden until the window asks
    /// it to show (a strip's details request), hidden again by its close button.
    /// </summary>
    public partial class ChannelDetailsView : UserControl
    {
        public ChannelDetailsView()
        {
            InitializeComponent();
        }

        /// <summary>Shows the details view.</summary>
        public void RequestShow()
        {
            Visibility = Visibility.Visible;
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
