using System;
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A mask laid over a meter bar's picture: it covers the top <see cref="Value"/> pixels of its area, hiding the
    /// part of the bar above the level.
    /// </summary>
    public class OpacityRectangle : FrameworkElement
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(OpacityRectangle),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>The covered height from the top, in device independent pixels.</summary>
        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double height = Math.Max(0.0, Math.Min(Value, ActualHeight));
            drawingContext.DrawRectangle(Brushes.Black, null, new Rect(0.0, 0.0, ActualWidth, height));
        }
    }
}
