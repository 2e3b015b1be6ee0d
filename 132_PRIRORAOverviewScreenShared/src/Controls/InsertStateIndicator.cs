/*
 * Draws one of two images for an insert's on or off state, chosen by the State dependency
 * property. The image is sized and placed by plain Width, Height and offset properties instead of
 * by the layout container.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PRIRORA.GUIUtils.Images;

namespace PRIRORA.OverviewScreen.Shared.Controls
{
    public class InsertStateIndicator : UIElement
    {
        public static readonly DependencyProperty StateProperty;

        private static readonly BitmapImage s_offBitmap;
        private static readonly BitmapImage s_onBitmap;

        /// <summary>
        /// Both bitmaps are loaded and frozen once for the type and shared by every instance,
        /// alongside the registration of State with its change callback.
        /// </summary>
        static InsertStateIndicator()
        {
            StateProperty = DependencyProperty.Register(nameof(State), typeof(bool), typeof(InsertStateIndicator), 
                new FrameworkPropertyMetadata(default(bool), OnStateChanged));
            
            s_offBitmap = BitmapImageEx.MakeFrozenBitmapImage("pack://application:,,,/OverviewScreen.Shared;component/Images/DummyUI/Strip_InsertUnselected@2x.png");
            s_onBitmap = BitmapImageEx.MakeFrozenBitmapImage("pack://application:,,,/OverviewScreen.Shared;component/Images/DummyUI/Strip_InsertSelected@2x.png");
        }

        public double Width { get; set; }
        public double Height { get; set; }
        public double XOffset { get; set; }
        public double YOffset { get; set; }
        
        public bool State
        {
            get => (bool) GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }
        
        public InsertStateIndicator()
        {

        }

        /// <summary>
        /// A State change only needs a repaint; neither size nor position depends on it.
        /// </summary>
        private static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((InsertStateIndicator) d).InvalidateVisual();
        }

        protected override void ArrangeCore(Rect finalRect)
        {
            // Shifts the slot the parent hands over by the offsets, so the element sits at a fixed
            // position within it.
            finalRect.X += XOffset;
            finalRect.Y += YOffset;
            
            base.ArrangeCore(finalRect);
        }

        protected override Size MeasureCore(Size availableSize)
        {
            // Ignores the available size and asks for exactly Width by Height.
            return new Size(Width, Height);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawImage(State ? s_onBitmap : s_offBitmap, new Rect(new Point(), RenderSize));
        }
    }
}
