using System;
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.FrontPanel.Shared.Controls
{
    /// <summary>
    /// The overlay a strip shows while its path's DSP is deallocated (interop mode): diagonal hatching over the whole
    /// element and, at IconMargin from its top left, a "not allocated" icon (a struck-through circle). Zoom mode
    /// doubles the icon and the hatching's spacing, as the zoomed strips (132's overview) are twice the size.
    /// </summary>
    public class InteropHatchingWithIcon : FrameworkElement
    {
        private const double HatchSpacing = 6;
        private const double IconSize = 10;

        public static readonly DependencyProperty ZoomModeProperty = DependencyProperty.Register(
            nameof(ZoomMode), typeof(bool), typeof(InteropHatchingWithIcon),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty IconMarginProperty = DependencyProperty.Register(
            nameof(IconMargin), typeof(Thickness), typeof(InteropHatchingWithIcon),
            new FrameworkPropertyMetadata(default(Thickness), FrameworkPropertyMetadataOptions.AffectsRender));

        private static readonly Brush s_brush = MakeFrozenBrush(Color.FromArgb(0x99, 0x80, 0x80, 0x80));

        public bool ZoomMode
        {
            get => (bool)GetValue(ZoomModeProperty);
            set => SetValue(ZoomModeProperty, value);
        }

        public Thickness IconMargin
        {
            get => (Thickness)GetValue(IconMarginProperty);
            set => SetValue(IconMarginProperty, value);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var scale = ZoomMode ? 2.0 : 1.0;
            var pen = new Pen(s_brush, scale);
            var width = RenderSize.Width;
            var height = RenderSize.Height;

            // Lines from bottom left to top right, one every HatchSpacing along the top edge, clipped to the element.
            drawingContext.PushClip(new RectangleGeometry(new Rect(RenderSize)));
            for (var x = -height; x < width; x += HatchSpacing * scale)
            {
                drawingContext.DrawLine(pen, new Point(x, height), new Point(x + height, 0));
            }
            drawingContext.Pop();

            var radius = IconSize * scale / 2;
            var centre = new Point(IconMargin.Left + radius, IconMargin.Top + radius);
            var iconPen = new Pen(Brushes.White, scale);
            drawingContext.DrawEllipse(null, iconPen, centre, radius, radius);
            var offset = radius / Math.Sqrt(2);
            drawingContext.DrawLine(iconPen, new Point(centre.X - offset, centre.Y + offset), new Point(centre.X + offset, centre.Y - offset));
        }

        private static Brush MakeFrozenBrush(Color colour)
        {
            var brush = new SolidColorBrush(colour);
            brush.Freeze();
            return brush;
        }
    }
}
