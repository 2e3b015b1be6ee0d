/*
 * Code-behind for the monitor source selection popup: it loads its markup and closes itself when
 * the close button is clicked.
 */
using System.Windows;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.Monitor
{
    /// <summary>
    /// Interaction logic for MonitorSourceSelectionPopupView.xaml
    /// </summary>
    public partial class MonitorSourceSelectionPopupView
    {
        public MonitorSourceSelectionPopupView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes the popup by setting IsOpen to false.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            IsOpen = false;
        }
    }
}
