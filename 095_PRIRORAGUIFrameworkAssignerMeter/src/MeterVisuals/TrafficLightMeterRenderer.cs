/*
 * Draws a three-lamp meter as three equal rectangles that fill the control, each with its own
 * brush and opacity. Callers push orientation, size, brushes and opacities through the update
 * methods. A size or orientation change recomputes the rectangles, and every update invalidates
 * the visual so OnRender redraws. Horizontal layout runs closed, transition, open from left to
 * right, while vertical layout puts open at the top and closed at the bottom.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters.MeterVisuals
{
    public class TrafficLightMeterRenderer : Control, IHandlesTrafficLightMeterUpdates
    {
        /// <summary>
        /// Holds one lamp's state, which the update methods write and OnRender reads. Opacity
        /// starts at 0, so the lamps stay fully transparent until UpdateRectangleOpacities is
        /// called.
        /// </summary>
        private class LightRectangle
        {
            private Brush renderBrush;
            private Rect rectangle;
            private double opacity;

            public LightRectangle()
            {
                RenderBrush = Brushes.Aqua;
                Rectangle = new Rect(0, 0, 0, 0);
            }

            public Brush RenderBrush { get => renderBrush; set => renderBrush = value; }

            public Rect Rectangle { get => rectangle; set => rectangle = value; }
            public double Opacity { get => opacity; set => opacity = value; }
        }

        private readonly LightRectangle closedBox = new LightRectangle();
        private readonly LightRectangle transBox = new LightRectangle();
        private readonly LightRectangle openBox = new LightRectangle();

        private Orientation orientation;
        /// <summary>
        /// Starts as 0 by 0, so every rectangle has zero size until UpdateMeterDimensions succeeds.
        /// </summary>
        private Size meterSize;

        public TrafficLightMeterRenderer()
        {
            // Aliased edges keep the shared borders between adjacent lamps from being drawn as
            // blended, antialiased seams.
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);

            orientation = Orientation.Vertical;
        }

        public void UpdateOrientation(Orientation meterOrientation)
        {
            // Passing the current orientation again skips the relayout and the redraw.
            if (orientation != meterOrientation)
            {
                orientation = meterOrientation;

                CalculateRectangleSizesAndPositions();
            }
        }

        public void UpdateMeterDimensions(double width, double height)
        {
            // A negative width or height is ignored and the previous size is kept; the Size
            // constructor would throw on a negative value.
            if (width >= 0 && height >= 0)
            {
                meterSize = new Size(width, height);

                CalculateRectangleSizesAndPositions();
            }
        }

        public void UpdateRectangleBrushes(Brush closedBrush, Brush transitionBrush, Brush openBrush)
        {
            // Each brush is cloned with its current value, so later changes or animations on the
            // caller's brush don't reach the lamp. A null brush stays null and draws nothing.
            closedBox.RenderBrush = closedBrush?.CloneCurrentValue();
            transBox.RenderBrush = transitionBrush?.CloneCurrentValue();
            openBox.RenderBrush = openBrush?.CloneCurrentValue();
            // Schedules OnRender, because changing the brushes alone does not trigger a redraw.
            InvalidateVisual();
        }

        public void UpdateRectangleOpacities(double closedOpacity, double transitionOpacity, double openOpacity)
        {
            closedBox.Opacity = closedOpacity;
            transBox.Opacity = transitionOpacity;
            openBox.Opacity = openOpacity;
            InvalidateVisual();
        }

        /// <summary>
        /// Each draw is wrapped in PushOpacity and Pop, so one lamp's opacity never carries into
        /// the next. A null pen draws no outline.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            dc.PushOpacity(closedBox.Opacity);
            dc.DrawRectangle(closedBox.RenderBrush, null, closedBox.Rectangle);
            dc.Pop();

            dc.PushOpacity(transBox.Opacity);
            dc.DrawRectangle(transBox.RenderBrush, null, transBox.Rectangle);
            dc.Pop();

            dc.PushOpacity(openBox.Opacity);
            dc.DrawRectangle(openBox.RenderBrush, null, openBox.Rectangle);
            dc.Pop();
        }

        private void CalculateRectangleSizesAndPositions()
        {
            // For example, a 90 by 30 horizontal meter gives three 30 by 30 lamps at x = 0, 30 and
            // 60.
            if (orientation == Orientation.Horizontal)
            {
                double x = 0;
                double rectWidth = meterSize.Width / 3;

                closedBox.Rectangle = new Rect(new Point(x, 0), CalculateRectangleSize());
                x += rectWidth;
                transBox.Rectangle = new Rect(new Point(x, 0), CalculateRectangleSize());
                x += rectWidth;
                openBox.Rectangle = new Rect(new Point(x, 0), CalculateRectangleSize());
            }
            else
            {
                // For example, a 20 by 90 vertical meter places open at y = 0, transition at y =
                // 30 and closed at y = 60, each 20 by 30.
                double y = 0;
                double rectHeight = meterSize.Height / 3;

                openBox.Rectangle = new Rect(new Point(0, y), CalculateRectangleSize());
                y += rectHeight;
                transBox.Rectangle = new Rect(new Point(0, y), CalculateRectangleSize());
                y += rectHeight;
                closedBox.Rectangle = new Rect(new Point(0, y), CalculateRectangleSize());
            }

            InvalidateVisual();
        }

        private Size CalculateRectangleSize()
        {
            // Takes one third along the stacking axis and the full extent across it.
            if (orientation != Orientation.Horizontal)
            {
                return new Size(meterSize.Width, meterSize.Height / 3);
            }
            else
            {
                return new Size(meterSize.Width / 3, meterSize.Height);
            }
        }
    }
}
