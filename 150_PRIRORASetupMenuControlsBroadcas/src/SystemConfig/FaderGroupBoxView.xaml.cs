/*
 * Code-behind that drives a toggle button whose context menu lists tile test mode choices and
 * forwards the chosen one to the fader view model. Checking the button opens the menu to its right
 * and unchecking it closes the menu. Closing the menu unchecks the button, so the two stay in
 * step. A mouse or touch press on a menu item is remembered in _previousMenuItem. A click or touch
 * release on that same item then sends the item's value through DeployAddin.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig;
using PRIRORA.TempestUtils;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.SystemConfig
{
    /// <summary>
    ///     Interaction logic for FaderGroupBoxView.xaml
    /// </summary>
    public partial class FaderGroupBoxView
    {
        /// <summary>
        /// Item last pressed; a later click or touch release counts as a selection only when it
        /// lands on this same item.
        /// </summary>
        private object _previousMenuItem;

        public FaderGroupBoxView()
        {
            InitializeComponent();
        }

        private void TtmtButton_OnClick(object sender, RoutedEventArgs e)
        {
            TileTestModeButton.Checked = !TileTestModeButton.Checked;
        }

        private void TtmtButton_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            if (TileTestModeButton.Checked)
            {
                TileTestModeButton.ContextMenu.PlacementTarget = TileTestModeButton;
                TileTestModeButton.ContextMenu.Placement = PlacementMode.Right;
                TileTestModeButton.ContextMenu.IsOpen = true;
                return;
            }

            TileTestModeButton.ContextMenu.IsOpen = false;
        }

        private void TtmtButtonContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            TileTestModeButton.Checked = false;
        }

        private void TtmtButtonContextMenuItem_OnPreviewMouseDown(object sender, RoutedEventArgs e)
        {
            _previousMenuItem = sender;
        }

        private void TtmtButtonContextMenuItem_OnTouchDown(object sender, RoutedEventArgs e)
        {
            _previousMenuItem = sender;
        }

        private void TtmtButtonContextMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (_previousMenuItem != null && _previousMenuItem.Equals(sender))
                DeployAddin(sender);
        }

        private void TtmtButtonContextMenuItem_OnTouchUp(object sender, RoutedEventArgs e)
        {
            // Touch releases are ignored unless the process is set to handle touch events.
            if (!ProcessUtil.ShouldHandleTouchEvents)
                return;

            if (_previousMenuItem != null && _previousMenuItem.Equals(sender))
                DeployAddin(sender);

            // Closes the item's menu after a touch release.
            if (sender is MenuItem item && item.Parent is ContextMenu parent)
                parent.IsOpen = false;
        }

        private void DeployAddin(object sender)
        {
            //Hack. This should be a command within a button template. Templates don't allow the use of RelativeSource,
            //Using a DataContextProxy could be used to set the DataContext manually. However, it's just not worth the effort
            if (!(DataContext is FaderViewModel viewModel))
                return;
            if (!(sender is MenuItem item)) return;

            // The item's DataContext must hold a TileTestModeType for this cast, and a DataContext
            // of any other type than FaderViewModel makes the method return without sending
            // anything.
            viewModel.TileTestModeTypeVm.RequestSetValue((NetworkTypes.TileTestModeType)item.DataContext);
        }
    }
}
