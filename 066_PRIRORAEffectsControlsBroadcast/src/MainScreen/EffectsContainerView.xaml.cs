/*
 * Lets the user pick a source from ViewSourceButton's context menu and passes the chosen entry's
 * SlaveNum to the view model's SourceView. Toggling the button opens the menu to its left or
 * closes it, and any close of the menu unchecks the button, keeping both in step. Menu items act
 * on click, or on touch-up when ProcessUtil.ShouldHandleTouchEvents is set; both routes end in
 * DeployAddin.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PRIRORA.Effects.ViewModels.Broadcast;
using PRIRORA.Effects.ViewModels;
using PRIRORA.WpfCustomControls;
using PRIRORA.TempestUtils;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen
{
    public partial class EffectsContainerView
    {
        public EffectsContainerView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A ContextMenu is outside the visual tree and does not inherit DataContext, so it is
            // copied here whenever it changes.
            ViewSourceButton.ContextMenu.DataContext = DataContext;
        }

        private void ViewSourceButton_OnClick(object sender, RoutedEventArgs e)
        {
            ViewSourceButton.Checked = !ViewSourceButton.Checked;
        }

        private void ViewSourceButton_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            // Without an EffectsContainerViewModel the menu is left as it is, whatever the button
            // state.
            if (!(DataContext is EffectsContainerViewModel))
            {
                return;
            }

            if (ViewSourceButton.Checked)
            {
                ViewSourceButton.ContextMenu.PlacementTarget = ViewSourceButton;
                ViewSourceButton.ContextMenu.Placement = PlacementMode.Left;
                ViewSourceButton.ContextMenu.IsOpen = true;
            }
            else
            {
                ViewSourceButton.ContextMenu.IsOpen = false;
            }
        }

        private void ViewSourceContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            // Covers closes the button did not cause, so the button is not left checked with no
            // menu open.
            ViewSourceButton.Checked = false;
        }

        private void ViewSourceMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            DeployAddin(sender);
        }

        private void ViewSourceMenuItem_OnTouchUp(object sender, TouchEventArgs e)
        {
            if (!ProcessUtil.ShouldHandleTouchEvents)
            {
                return;
            }

            DeployAddin(sender);
        }

        private void DeployAddin(object sender)
        {
            var vm = DataContext as EffectsContainerViewModel;
            if (vm == null)
            {
                return;
            }

            var menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            // Each menu item's DataContext is taken as a SlaveAndLabel entry; closing the menu
            // next also unchecks the button through the Closed handler.
            var sourceItem = (EffectsViewSourceViewModel.SlaveAndLabel)(menuItem).DataContext;
            vm.SourceView.SetSlaveRegular(sourceItem.SlaveNum);
            ViewSourceButton.ContextMenu.IsOpen = false;
        }
    }
}
