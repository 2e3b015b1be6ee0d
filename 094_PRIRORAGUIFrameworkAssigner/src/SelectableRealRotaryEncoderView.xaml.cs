using System.Windows;
using System.Windows.Input;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for SelectableRealRotaryEncoderView.xaml.
    /// </summary>
    public class SelectableRealRotaryEncoderView : RealRotaryEncoderView
    {
        public static readonly DependencyProperty SelectViewModelProperty = DependencyProperty.Register("SelectViewModel", typeof(LedSwitchAssignerControlViewModel), typeof(SelectableRealRotaryEncoderView), new PropertyMetadata(null));

        public LedSwitchAssignerControlViewModel SelectViewModel
        {
            get { return (LedSwitchAssignerControlViewModel)GetValue(SelectViewModelProperty); }
            set { SetValue(SelectViewModelProperty, value); }
        }

        /// <summary>
        /// Handled on the preview (tunnelling) events so the select press goes out before the
        /// encoder's own handling, and the event is not marked handled, so the encoder still turns.
        /// </summary>
        public SelectableRealRotaryEncoderView()
        {
            PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            PreviewTouchDown += OnPreviewTouchDown;
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A mouse press promoted from touch was already sent by the touch handler.
            if (e.StylusDevice?.TabletDevice?.Type == TabletDeviceType.Touch)
            {
                return;
            }

            // With no select view model bound the press is dropped silently.
            SelectViewModel?.SendPress();
        }

        private void OnPreviewTouchDown(object sender, TouchEventArgs e)
        {
            // Unlike TempoButton, touch is not checked against
            // ProcessUtil.ShouldHandleTouchEvents; a mouse press promoted from touch is
            // skipped by the mouse handler instead.
            SelectViewModel?.SendPress();
        }
    }
}
