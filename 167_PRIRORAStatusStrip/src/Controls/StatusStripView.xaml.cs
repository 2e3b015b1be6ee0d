/*
 * Code-behind for the status strip that turns mouse and touch input into calls on its
 * StatusStripViewModel data context. A double-click or double-tap on the message area toggles the
 * shared history window. A mouse or touch release there acknowledges the current message, and a
 * release on the time area toggles the time display. Each action does nothing when the data
 * context is not a StatusStripViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.StatusStrip.Controls;
using PRIRORA.StatusStrip.Data;
using PRIRORA.TempestUtils;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.StatusStrip.Controls
{
    /// <summary>
    ///     Interaction logic for StatusStripView.xaml
    /// </summary>
    public partial class StatusStripView : UserControl
    {
        public StatusStripView()
        {
            InitializeComponent();
        }

        private void MessageArea_OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ToggleMessageHistoryWindow();
        }

        private void MessageArea_OnDoubleTap(object sender, RoutedEventArgs routedEventArgs)
        {
            ToggleMessageHistoryWindow();
        }

        private void MessageArea_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            AcknowledgeCurrentMessage();
        }

        private void MessageArea_OnTouchUp(object sender, TouchEventArgs e)
        {
            // Touch release acts only while this process flag allows touch handling; otherwise it
            // does nothing.
            if (ProcessUtil.ShouldHandleTouchEvents)
            {
                AcknowledgeCurrentMessage();
            }
        }

        private void ToggleMessageHistoryWindow()
        {
            // The shared history window gets its data context only once, from the first view model
            // seen, so later toggles keep that collection even if this view's data context
            // changes.
            if (StatusMessageHistoryWindow.Instance.DataContext == null)
            {
                if (DataContext is StatusStripViewModel vm)
                {
                    StatusMessageHistoryWindow.Instance.DataContext = vm.AllStatusMessages;
                }
            }
            StatusMessageHistoryWindow.Instance.ToggleState();
        }

        private void AcknowledgeCurrentMessage()
        {
            if (DataContext is StatusStripViewModel vm)
            {
                vm.CurrentStatusMessage.AcknowledgeMessage();
            }
        }

        private void TimeDisplayAreaMouseUpHandler(object sender, MouseButtonEventArgs e)
        {
            ToggleTimeDisplay();
        }

        private void TimeDisplayAreaTouchUpHandler(object sender, TouchEventArgs e)
        {
            if (ProcessUtil.ShouldHandleTouchEvents)
            {
                ToggleTimeDisplay();
            }
        }

        private void ToggleTimeDisplay()
        {
            if (DataContext is StatusStripViewModel vm)
            {
                vm.ToggleTimeDisplay();
            }
        }
    }
}
