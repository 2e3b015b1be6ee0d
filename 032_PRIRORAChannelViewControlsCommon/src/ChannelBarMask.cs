using System.Windows;
using System.Windows.Media;

namespace PRIRORA.ChannelView.Controls.Common
{
    /// <summary>
    /// The mask over a channel strip's bar (031 ChannelStripView, through <see cref="BarMaskWrapper"/>): clear while the
    /// strip is selected, the strip's background at <see cref="UnselectBarMaskOpacity"/> while it is not, the whole
    /// background while the bar is hidden; an outline in the strip's select colour while its select or spill switch is on.
    /// Lives on the wrapper's own dispatcher thread, where it is changed.
    /// </summary>
    public class ChannelBarMask : FrameworkElement
    {
        public enum State
        {
            Hidden,
            InactiveUnselected,
            ActiveSelected,
        }

        private const double OutlineThickness = 2;

        private State barMaskState = State.InactiveUnselected;
        private double unselectBarMaskOpacity = 1;
        private SolidColorBrush backgroundBrush = Brushes.Black;
        private bool outlineOn;
        private SolidColorBrush outlineBrush = Brushes.Transparent;

        /// <summary>How much of the background covers the bar of a strip that is not selected.</summary>
        public double UnselectBarMaskOpacity
        {
            get { return unselectBarMaskOpacity; }
            set
            {
                unselectBarMaskOpacity = value;
                InvalidateVisual();
            }
        }

        public void SetBackgroundBrush(SolidColorBrush brush)
        {
            backgroundBrush = brush ?? Brushes.Black;
            InvalidateVisual();
        }

        public void SetBarMaskState(State state)
        {
            barMaskState = state;
            InvalidateVisual();
        }

        public void SetMaskOutlineState(bool on, SolidColorBrush brush)
        {
            outlineOn = on;
            outlineBrush = brush ?? Brushes.Transparent;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var area = new Rect(RenderSize);

            double maskOpacity = barMaskState == State.Hidden ? 1 : barMaskState == State.InactiveUnselected ? UnselectBarMaskOpacity : 0;
            if (maskOpacity > 0)
            {
                drawingContext.PushOpacity(maskOpacity);
                drawingContext.DrawRectangle(backgroundBrush, null, area);
                drawingContext.Pop();
            }

            if (outlineOn && area.Width > OutlineThickness && area.Height > OutlineThickness)
            {
                area.Inflate(-OutlineThickness / 2, -OutlineThickness / 2);
                drawingContext.DrawRectangle(null, new Pen(outlineBrush, OutlineThickness), area);
            }
        }
    }
}
