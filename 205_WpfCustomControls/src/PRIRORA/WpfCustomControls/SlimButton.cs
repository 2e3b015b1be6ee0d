using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A light button for screens that show many of them (the overview's strips): it draws itself, filled with
    /// <see cref="CheckedBackgroundBrush"/> while checked (<see cref="SetCheckState"/>), and a press by mouse or touch
    /// calls <see cref="SendPress"/>.
    /// </summary>
    public class SlimButton : FrameworkElement
    {
        public static readonly DependencyProperty CheckedBackgroundBrushProperty =
            DependencyProperty.Register(nameof(CheckedBackgroundBrush), typeof(Brush), typeof(SlimButton),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        private bool isChecked;

        /// <summary>
        /// The font size, as WPF's controls hold it (inherited by what the button holds).
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty = TextElement.FontSizeProperty.AddOwner(typeof(SlimButton));

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// The button's place in the canvas that holds it (the overview strip's, 132): its left and top.
        /// </summary>
        public double XOffset
        {
            get { return Canvas.GetLeft(this); }
            set { Canvas.SetLeft(this, value); }
        }

        public double YOffset
        {
            get { return Canvas.GetTop(this); }
            set { Canvas.SetTop(this, value); }
        }

        public Brush CheckedBackgroundBrush
        {
            get { return (Brush)GetValue(CheckedBackgroundBrushProperty); }
            set { SetValue(CheckedBackgroundBrushProperty, value); }
        }

        public void SetCheckState(bool isChecked)
        {
            if (this.isChecked == isChecked)
            {
                return;
            }

            this.isChecked = isChecked;
            InvalidateVisual();
        }

        /// <summary>
        /// What a press does; a derived button sends it on.
        /// </summary>
        protected virtual void SendPress()
        {
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            SendPress();
            e.Handled = true;
        }

        /// <summary>
        /// A touch is handled here, so it does not come back as a mouse press.
        /// </summary>
        protected override void OnTouchDown(TouchEventArgs e)
        {
            base.OnTouchDown(e);
            SendPress();
            e.Handled = true;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // A transparent fill while unchecked keeps the whole button hit-testable.
            var fill = isChecked ? CheckedBackgroundBrush ?? Brushes.Transparent : Brushes.Transparent;
            drawingContext.DrawRectangle(fill, null, new Rect(RenderSize));
        }
    }
}
