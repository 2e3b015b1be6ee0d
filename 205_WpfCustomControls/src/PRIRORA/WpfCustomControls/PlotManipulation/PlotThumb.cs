using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRIRORA.WpfCustomControls.PlotManipulation
{
    /// <summary>
    /// A thumb on a plot (in a <see cref="DragPanel"/>) that the user drags with the mouse or a finger: it is placed by
    /// its left and top margin from the panel's top-left corner, and a drag moves it by the distance dragged. A derived
    /// thumb that is placed from elsewhere overrides the input handlers to take no drag.
    /// </summary>
    public class PlotThumb : ContentControl
    {
        private Point? dragStart;
        private Thickness dragStartMargin;

        static PlotThumb()
        {
            HorizontalAlignmentProperty.OverrideMetadata(typeof(PlotThumb), new FrameworkPropertyMetadata(HorizontalAlignment.Left));
            VerticalAlignmentProperty.OverrideMetadata(typeof(PlotThumb), new FrameworkPropertyMetadata(VerticalAlignment.Top));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (CaptureMouse())
            {
                StartDrag(e.GetPosition(Parent as IInputElement));
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsMouseCaptured)
            {
                Drag(e.GetPosition(Parent as IInputElement));
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }
            dragStart = null;
        }

        protected override void OnTouchDown(TouchEventArgs e)
        {
            base.OnTouchDown(e);
            if (CaptureTouch(e.TouchDevice))
            {
                StartDrag(e.GetTouchPoint(Parent as IInputElement).Position);
                e.Handled = true;
            }
        }

        protected override void OnTouchMove(TouchEventArgs e)
        {
            base.OnTouchMove(e);
            if (e.TouchDevice.Captured == this)
            {
                Drag(e.GetTouchPoint(Parent as IInputElement).Position);
                e.Handled = true;
            }
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {
            base.OnTouchUp(e);
            if (e.TouchDevice.Captured == this)
            {
                ReleaseTouchCapture(e.TouchDevice);
            }
            dragStart = null;
        }

        private void StartDrag(Point point)
        {
            dragStart = point;
            dragStartMargin = Margin;
        }

        private void Drag(Point point)
        {
            if (dragStart is Point start)
            {
                Margin = new Thickness(dragStartMargin.Left + point.X - start.X, dragStartMargin.Top + point.Y - start.Y,
                    dragStartMargin.Right, dragStartMargin.Bottom);
            }
        }
    }
}
