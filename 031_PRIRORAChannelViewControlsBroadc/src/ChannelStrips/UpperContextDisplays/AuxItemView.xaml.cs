using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips;
using PRIRORA.TempestUtils;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.UpperContextDisplays
{
    /// <summary>
    /// Interaction logic for AuxItemView.xaml
    /// </summary>
    public partial class AuxItemView : Control
    {
        public AuxItemView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Mouse release anywhere on the aux grid toggles routing for this aux bus.
        /// </summary>
        private void AuxGridMouseUpHandler(object sender, MouseButtonEventArgs e)
        {
            PublishQueue();
        }

        private void AuxGridTouchDownHandler(object sender, TouchEventArgs e)
        {
            // Check whether we should handle the touch events our selves (this will be false if the elements
            // below the touch down will do it themselves (when they are buttons for example).
            if (ProcessUtil.ShouldHandleTouchEvents)
            {
                // Reacts on touch-down, so routing changes as soon as the finger lands.
                PublishQueue();
            }
        }

        private void PublishQueue()
        {
            // Skips silently unless the data context is a bus display, so nothing runs before
            // binding.
            if (this.DataContext is BusDisplayViewModel instance)
            {
                // Each call flips the routed state, so one gesture must reach here exactly once.
                instance.SelectAndToggleIsRoutedCommand.Execute(null);
            }
        }

    }
}
