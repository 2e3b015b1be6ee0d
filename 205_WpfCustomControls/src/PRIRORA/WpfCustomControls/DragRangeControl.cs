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
