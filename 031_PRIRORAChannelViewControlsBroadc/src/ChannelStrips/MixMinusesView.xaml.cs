/*
 * Turns a click or touch on a mix-minus bus background into that bus's select-and-toggle command.
 * Both input handlers share one helper that finds the bus view model through the sender's
 * DataContext, and touch-down acts only while ProcessUtil.ShouldHandleTouchEvents is true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips;
using PRIRORA.TempestUtils;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
    /// <summary>
    /// Interaction logic for MixMinusesView.xaml
    /// </summary>
    public partial class MixMinusesView
    {
        public MixMinusesView()
        {
            InitializeComponent();
        }

        private void BackgroundCanvasMouseUpHandler(object sender, MouseButtonEventArgs e)
        {
            this.PublishQueue(sender);
        }

        private void BackgroundCanvasTouchDownHandler(object sender, TouchEventArgs e)
        {
            if (ProcessUtil.ShouldHandleTouchEvents)
            {
                this.PublishQueue(sender);
            }
        }

        private void PublishQueue(object sender)
        {
            var senderElement = sender as FrameworkElement;
            if (senderElement != null)
            {
                // If the sender is not a FrameworkElement or its DataContext is another type, the
                // call does nothing.
                var viewModel = senderElement.DataContext as MixMinusBusDisplayViewModel;
                if (viewModel != null)
                {
                    // The command runs with a null parameter and without a CanExecute check.
                    viewModel.SelectAndToggleIsRoutedCommand.Execute(null);
                }
            }
        }
    }
}
