/*
 * Code-behind that opens and closes a popout window from a popout button by mouse or touch,
 * keeping the button's Checked state and the window's IsPresentingPopout in step. Both input
 * handlers go through TogglePopout, which flips Checked and then copies it to the window. When the
 * window's presenting state changes, the change handler unchecks the button only if the window is
 * closed and no pointer is over the button.
 */
using System.Windows;
using System.Windows.Input;
using PRIRORA.FrontPanel.Shared.Controls.FFTOverlay;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel
{
    /// <summary>
    /// Interaction logic for ChannelDetailsEQFiltersView.xaml
    /// </summary>
    public partial class ChannelDetailsEQFiltersView
    {
        public ChannelDetailsEQFiltersView()
        {
            InitializeComponent();
        }

        private void Mouse_Down_Handler(object sender, RoutedEventArgs e)
        {
            if (this.popoutButton.IsMouseOver)
            {
                TogglePopout();
            }
        }

        private void Touch_Down_Handler(object sender, TouchEventArgs e)
        {
            // Touch only toggles when ProcessUtil.ShouldHandleTouchEvents is true; otherwise
            // touches over the button are ignored here.
            if (this.popoutButton.AreAnyTouchesOver && ProcessUtil.ShouldHandleTouchEvents)
            {
                TogglePopout();
            }
        }

        private void OnIsPresentingPopoutChanged(object sender, BoolValueEventArgs e)
        {
            // The pointer checks leave the button alone while it is being pressed, so TogglePopout
            // stays in charge of its state then.
            if (!this.popoutWindow.IsPresentingPopout && 
                !this.popoutButton.IsMouseOver &&
                !this.popoutButton.AreAnyTouchesOver)
            {
                this.popoutButton.Checked = false;
            }
        }

        private void TogglePopout()
        {
            this.popoutButton.Checked = !popoutButton.Checked;
            // The window follows the new button state: checked means presenting.
            this.popoutWindow.IsPresentingPopout = popoutButton.Checked;
        }
    }
}
