using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips;
using PRIRORA.TempestUtils;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.UpperContextDisplays
{
    /// <summary>
    /// Interaction logic for MasterItemView.xaml
    /// </summary>
    public partial class MasterItemView : Control
    {
        public MasterItemView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Mouse release on the background toggles routing for the master bus.
        /// </summary>
        private void BackgroundCanvasMouseUpHandler(object sender, MouseButtonEventArgs e)
        {
            PublishQueue();
        }

        private void BackgroundCanvasTouchDownHandler(object sender, TouchEventArgs e)
        {
            // Check whether we should handle the touch events our selves (this will be false if the elements
            // below the touch down will do it themselves (when they are buttons for example).
            if (ProcessUtil.ShouldHandleTouchEvents)
            {
                // Fires on touch-down, so the toggle happens as soon as the finger lands.
                PublishQueue();
            }
        }

        private void PublishQueue()
        {
            // Ignores the gesture when the data context is absent or not a bus display.
            if (this.DataContext is BusDisplayViewModel instance)
            {
                // Selects the master bus and flips its routed state; a second gesture flips it
                // back.
                instance.SelectAndToggleIsRoutedCommand.Execute(null);
            }
        }
    }
}
