/*
 * Code-behind for an Eyeconix details panel. Clicking MuteOnStateButton opens its context menu to
 * the left, but only while the button is unchecked.
 */
namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
#pragma warning disable RCS1029 // Missing XML comment for publicly visible type or member.
    public partial class ChannelDetailsEyeconixView : UserControl
    {
        public ChannelDetailsEyeconixView()
        {
            this.InitializeComponent();
        }

        private void MuteOnStateButton_Click(object sender, RoutedEventArgs e)
        {
            // A checked button ends the click here, so the menu opens only from the unchecked
            // state.
            if (this.MuteOnStateButton.Checked)
            {
                return;
            }

            // A button with no ContextMenu is skipped.
            if (this.MuteOnStateButton.ContextMenu != null)
            {
                this.MuteOnStateButton.ContextMenu.Placement = PlacementMode.Left;
                this.MuteOnStateButton.ContextMenu.IsOpen = true;
            }
        }
    }
}
