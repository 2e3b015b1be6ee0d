/*
 * Scrolls a horizontal inputs list one offset unit at a time with left and right buttons, enabling
 * and disabling each button as the list reaches an end. The list's ScrollViewer is fetched on
 * Loaded and kept in _scrollViewer, which both button handlers use, so they rely on Loaded having
 * run first. When the list's DataContext changes, the list returns to the left end and the buttons
 * reset to left disabled and right enabled.
 */
using PRIRORA.WpfCustomControls;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine.StageBox
{
    /// <summary>
    /// Interaction logic for StageBoxFocusInputsView.xaml
    /// </summary>
    public partial class StageBoxFocusInputsView : UserControl
    {
        /// <summary>
        /// Assigned only in InputsViewListBox_OnLoaded and null before that.
        /// </summary>
        private ScrollViewer _scrollViewer;
		
        public StageBoxFocusInputsView()
        {
            InitializeComponent();
        }
		
        private void InputsViewListBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            _scrollViewer = InputsViewListBox.GetScrollViewer();
			
            // The int cast truncates, so any offset below 1 counts as the start.
            if ((int)_scrollViewer.HorizontalOffset == 0)
                GoLeftButton.IsEnabled = false;
        }
		
        private void GoLeftButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Example: offset 3 gives newOffset 2; the view scrolls there and the right button is
            // enabled again.
            double newOffset = _scrollViewer.HorizontalOffset - 1;
			
            // Move left
            if (_scrollViewer.HorizontalOffset > 0)
            {
                _scrollViewer.ScrollToHorizontalOffset(newOffset);
                GoRightButton.IsEnabled = true;
            }
			
            // Can't move left anymore
            if ((int)newOffset == 0)
                GoLeftButton.IsEnabled = false;
        }
		
        private void GoRightButton_OnClick(object sender, RoutedEventArgs e)
        {
            double newOffset = _scrollViewer.HorizontalOffset + 1;
            // Example: viewport 4 and offset 5 give newOffset 6 and nextViewportEnd 10; with
            // extent 10 the view scrolls, then the equal truncated widths disable the right
            // button.
            double nextViewportEnd = _scrollViewer.ViewportWidth + newOffset;
			
            // Move right
            if (_scrollViewer.ExtentWidth >= nextViewportEnd)
            {
                _scrollViewer.ScrollToHorizontalOffset(newOffset);
                GoLeftButton.IsEnabled = true;
            }
			
            // Can't move right anymore
            if ((int)_scrollViewer.ExtentWidth == (int)nextViewportEnd)
                GoRightButton.IsEnabled = false;
        }
		
        private void InputsViewListBox_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var senderListBox = sender as PriroraListBox;
			
            if (senderListBox is not null)
            {
                // Scrolls back only when the list has items and is not already at the start; the
                // buttons below are reset in every case, even if the sender is not a
                // PriroraListBox.
                if (senderListBox.HasItems && senderListBox.ScrollViewer.HorizontalOffset > 0)
                    senderListBox.ScrollViewer.ScrollToLeftEnd();
            }
			
            GoLeftButton.IsEnabled = false;
            GoRightButton.IsEnabled = true;
        }
    }
}
