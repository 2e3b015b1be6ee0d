using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips;
using PRIRORA.TempestUtils;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.UpperContextDisplays
{
    /// <summary>
    /// Interaction logic for StemItemView.xaml
    /// </summary>
    public partial class StemItemView : Control
    {
        public StemItemView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Mouse release on the background selects and toggles routing for this stem.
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
                // Touch acts on touch-down, not touch-up, so the toggle fires as soon as the
                // finger lands.
                PublishQueue();
            }
        }

        private void PublishQueue()
        {
            // Does nothing when the data context is missing or not a bus display, so a click
            // before binding is ignored.
            if (this.DataContext is BusDisplayViewModel instance)
            {
                // Selects this bus and flips its routed state in one command; each mouse-up or
                // qualifying touch-down toggles once.
                instance.SelectAndToggleIsRoutedCommand.Execute(null);
            }
        }
    }
}
