/*
 * Code-behind for an output panel that opens context menus to the left of their buttons and
 * applies the output-mute-follow choice from a menu to the InputViewModel in DataContext, sending
 * on or off only when the choice differs from the current LED state.
 */
using System.Windows.Controls;
using System.Windows;
using PRIRORA.WpfCustomControls;
using PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow;
using System.Windows.Input;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
    /// <summary>
    /// Interaction logic for OutputPanelView.xaml
    /// </summary>
    public partial class OutputPanelView : UserControl
    {
        public OutputPanelView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ignores senders that are not a Button; setting PlacementTarget to the button anchors the
        /// menu beside it.
        /// </summary>
        private void ButtonWithContextMenu_OpenContext(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                button.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.IsOpen = true;
            }
            
        }

        private void MuteOnStateButton_Click(object sender, RoutedEventArgs e)
        {
            // When the button is checked the handler returns without opening the menu;
            // PlacementTarget is not set here.
            if (MuteOnStateButton.Checked) return;
            MuteOnStateButton.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            MuteOnStateButton.ContextMenu.IsOpen = true;
        }

        private void ApplyOutputMuteFollowSelection(object obj)
        {
            var item = obj as MenuItem;
            var inputViewModel = DataContext as InputViewModel;

            if (item != null && inputViewModel != null)
            {
                // Example: parameter true while BoolLedState is false sends on; a parameter equal
                // to the state, or one that is not a bool, sends nothing.
                if (item.CommandParameter is bool &&
                    (bool)item.CommandParameter != inputViewModel.OutputMuteFollow.BoolLedState)
                {
                    if ((bool)item.CommandParameter)
                    {
                        inputViewModel.OutputMuteFollow.SendOn();
                    }
                    else
                    {
                        inputViewModel.OutputMuteFollow.SendOff();
                    }
                }
            }
            
        }
        private void OutputMuteFollowMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            ApplyOutputMuteFollowSelection(sender);
        }

        /// <summary>
        /// Touch-up goes to the same method as click, so touch input applies the selection as well.
        /// </summary>
        private void OutputMuteFollowMenuItem_OnTouchUp(object sender, TouchEventArgs e)
        {
            ApplyOutputMuteFollowSelection(sender);
        }
    }
}
