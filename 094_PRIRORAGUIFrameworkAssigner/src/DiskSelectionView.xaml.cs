/*
 * Shows the disk list as a horizontal strip with left and right scroll buttons. ShowHideButtons
 * enables each button only while there is room to scroll that way, and hides both when neither is
 * enabled. It runs when the list loads, after every scroll click and whenever the item collection
 * changes.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.FileBrowser;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for DiskSelectionView
    /// </summary>
    public partial class DiskSelectionView
    {
        public DiskSelectionView()
        {
            InitializeComponent();
        }

        // ReSharper disable once SuggestBaseTypeForParameter
        private void DiskList_OnLoaded(object sender, RoutedEventArgs e)
        {
            ShowHideButtons();

            // ItemsSource must be a RangeEnabledObservableCollection of
            // SelectableDiskInfoViewModel, or the cast throws; item changes alter the scrollable
            // width, so the buttons are recomputed.
            if (DiskList.ItemsSource != null)
            {
                ((RangeEnabledObservableCollection<SelectableDiskInfoViewModel>)DiskList.ItemsSource).CollectionChanged +=
                    (s, eventArgs) => ShowHideButtons();
            }
        }
        
        private void ScrollLeftButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Moves one unit left; with no ScrollViewer the position falls back to 0.
            double position = (DiskList.ScrollViewer?.ContentHorizontalOffset - 1) ?? 0;
            DiskList.ScrollViewer?.ScrollToHorizontalOffset(position);
            ShowHideButtons(position);
        }

        private void ScrollRightButton_OnClick(object sender, RoutedEventArgs e)
        {
            double position = (DiskList.ScrollViewer?.ContentHorizontalOffset + 1) ?? 0;
            DiskList.ScrollViewer?.ScrollToHorizontalOffset(position);
            ShowHideButtons(position);
        }

        private void ShowHideButtons(double? position = null)
        {
            if (DiskList.ItemsSource == null)
            {
                ScrollLeftButton.Visibility = ScrollRightButton.Visibility = Visibility.Hidden;
                return;
            }

            // Forces layout so ScrollableWidth reflects the current items before it is compared.
            DiskList.ScrollViewer?.UpdateLayout();
            // After a scroll click the requested position is used in place of the viewer's current
            // offset.
            double? horizontalOffset = position ?? DiskList.ScrollViewer?.ContentHorizontalOffset;
            double? scrollableWidth = DiskList.ScrollViewer?.ScrollableWidth;
            // Right is enabled only while there is width left to scroll; e.g. offset 3 against
            // scrollable width 3 disables it.
            ScrollRightButton.IsEnabled = (horizontalOffset < scrollableWidth) && (horizontalOffset != null && scrollableWidth != null);
            ScrollLeftButton.IsEnabled = horizontalOffset != 0;
            // When every disk fits, ScrollableWidth and offset are both 0, so both buttons are
            // hidden.
            ScrollLeftButton.Visibility = ScrollRightButton.Visibility = ScrollLeftButton.IsEnabled || ScrollRightButton.IsEnabled ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
