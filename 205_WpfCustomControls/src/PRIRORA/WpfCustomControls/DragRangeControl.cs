using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A range control set by dragging over it with the mouse or a finger: moving up or right raises
    /// <see cref="RangeBase.Value"/>, down or left lowers it, <see cref="DragPixelsForFullRange"/> pixels covering the
    /// whole range. The range is the control positions' 0..10 unless set otherwise.
    /// </summary>
    public class DragRangeControl : RangeBase
    {
        private const double DragPixelsForFullRange = 200.0;

        private Point? dragStart;
        private double dragStartValue;

        static DragRangeControl()
        {
            MaximumProperty.OverrideMetadata(typeof(DragRangeControl), new FrameworkPropertyMetadata(10.0));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (CaptureMouse())
            {
                StartDrag(e.GetPosition(this));
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsMouseCaptured)
            {
                Drag(e.GetPosition(this));
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
                e.Handled = true;
            }
            dragStart = null;
        }

        protected override void OnTouchDown(TouchEventArgs e)
        {
            base.OnTouchDown(e);
            if (CaptureTouch(e.TouchDevice))
            {
                StartDrag(e.GetTouchPoint(this).Position);
                e.Handled = true;
            }
        }

        protected override void OnTouchMove(TouchEventArgs e)
        {
            base.OnTouchMove(e);
            if (e.TouchDevice.Captured == this)
            {
                Drag(e.GetTouchPoint(this).Position);
                e.Handled = true;
            }
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {
            base.OnTouchUp(e);
            if (e.TouchDevice.Captured == this)
            {
                ReleaseTouchCapture(e.TouchDevice);
                e.Handled = true;
            }
            dragStart = null;
        }

        /// <summary>
        /// Raised (bubbling) when the control is clicked or tapped twice within the system's double-click time (031's
        /// function panel presses the encoder's switch).
        /// </summary>
        public static readonly RoutedEvent DoubleClickEvent =
            EventManager.RegisterRoutedEvent(nameof(DoubleClick), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DragRangeControl));

        /// <summary>
        /// Raised (bubbling) when the control is pressed by the mouse or a finger and when it is released again, with
        /// <see cref="PressEventArgs.PressState"/> telling which (031's function panel touches the encoder).
        /// </summary>
        public static readonly RoutedEvent IsPressedChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(IsPressedChanged), RoutingStrategy.Bubble, typeof(PressEventHandler), typeof(DragRangeControl));

        public event RoutedEventHandler DoubleClick
        {
            add { AddHandler(DoubleClickEvent, value); }
            remove { RemoveHandler(DoubleClickEvent, value); }
        }

        public event PressEventHandler IsPressedChanged
        {
            add { AddHandler(IsPressedChangedEvent, value); }
            remove { RemoveHandler(IsPressedChangedEvent, value); }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // A mouse event promoted from a touch has a stylus device: the touch has already told the press.
            if (e.StylusDevice == null)
            {
                RaiseEvent(new PressEventArgs(IsPressedChangedEvent, this, true));
            }
            if (e.ClickCount == 2)
            {
                RaiseEvent(new RoutedEventArgs(DoubleClickEvent, this));
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            if (e.StylusDevice == null)
            {
                RaiseEvent(new PressEventArgs(IsPressedChangedEvent, this, false));
            }
        }

        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            base.OnPreviewTouchDown(e);
            RaiseEvent(new PressEventArgs(IsPressedChangedEvent, this, true));
        }

        protected override void OnPreviewTouchUp(TouchEventArgs e)
        {
            base.OnPreviewTouchUp(e);
            RaiseEvent(new PressEventArgs(IsPressedChangedEvent, this, false));
        }

        private void StartDrag(Point point)
        {
            dragStart = point;
            dragStartValue = Value;
        }

        private void Drag(Point point)
        {
            if (dragStart is Point start)
            {
                var pixels = (start.Y - point.Y) + (point.X - start.X);
                // RangeBase keeps the value within Minimum..Maximum.
                Value = dragStartValue + pixels * (Maximum - Minimum) / DragPixelsForFullRange;
            }
        }
    }
}
