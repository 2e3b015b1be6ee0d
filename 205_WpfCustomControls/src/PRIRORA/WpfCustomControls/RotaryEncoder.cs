using System;
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// An on-screen rotary encoder: a knob turned by dragging over it (<see cref="DragRangeControl"/>), its pointer
    /// sweeping 270 degrees from minimum to maximum. Unless <see cref="TouchGlowDisabled"/>, it glows while touched.
    /// </summary>
    public class RotaryEncoder : DragRangeControl
    {
        private const double SweepDegrees = 270.0;

        public static readonly DependencyProperty TouchGlowDisabledProperty =
            DependencyProperty.Register(nameof(TouchGlowDisabled), typeof(bool), typeof(RotaryEncoder), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool TouchGlowDisabled
        {
            get { return (bool)GetValue(TouchGlowDisabledProperty); }
            set { SetValue(TouchGlowDisabledProperty, value); }
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            InvalidateVisual();
        }

        protected override void OnGotTouchCapture(System.Windows.Input.TouchEventArgs e)
        {
            base.OnGotTouchCapture(e);
            InvalidateVisual();
        }

        protected override void OnLostTouchCapture(System.Windows.Input.TouchEventArgs e)
        {
            base.OnLostTouchCapture(e);
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            var radius = Math.Min(ActualWidth, ActualHeight) / 2.0;
            if (radius <= 0)
            {
                return;
            }

            var centre = new Point(ActualWidth / 2.0, ActualHeight / 2.0);
            var foreground = Foreground ?? Brushes.White;
            var glowing = AreAnyTouchesCaptured && !TouchGlowDisabled;
            var outline = new Pen(glowing ? Brushes.White : foreground, glowing ? 3.0 : 1.0);

            drawingContext.DrawEllipse(Background ?? Brushes.Transparent, outline, centre, radius - 1.5, radius - 1.5);

            var range = Maximum - Minimum;
            var proportion = range > 0 ? (Value - Minimum) / range : 0.0;
            // 0 points to the lower left (-135 degrees from the top), 1 to the lower right (+135 degrees).
            var angle = (proportion * SweepDegrees - SweepDegrees / 2.0) * Math.PI / 180.0;
            var tip = new Point(centre.X + (radius - 3) * Math.Sin(angle), centre.Y - (radius - 3) * Math.Cos(angle));
            drawingContext.DrawLine(new Pen(foreground, 2.0), centre, tip);
        }
    }
}
