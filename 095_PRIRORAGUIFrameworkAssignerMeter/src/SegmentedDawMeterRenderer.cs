/*
 * Draws a vertical column of equal-height meter segments directly in OnRender, filling each with
 * its on brush or its off brush. Callers on any thread drive it through four update methods; each
 * re-posts itself to the control's dispatcher and logs exceptions rather than passing them on.
 * Brush, margin and size changes recompute every segment rectangle from the shared meterSize and
 * segmentMargin before redrawing, while LED state changes only flip flags and redraw. Segment
 * rectangles stay zero-sized until UpdateMeterDimensions supplies a size, so nothing visible
 * appears before that call.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Custom WPF control capable of efficient rendering of segmented meter visuals
    /// </summary>
    public class SegmentedDawMeterRenderer : Control, IHandlesSegmentedDawMeterUpdates
    {
        #region Constructor and Initialiser Methods

        /// <summary>
        /// The segment count is fixed here, and every later array passed to the brush and state
        /// updates must have exactly this length, or that update is logged and dropped.
        /// </summary>
        public SegmentedDawMeterRenderer(int numMeterSegments)
        {
            // Aliased edges draw segment boundaries hard, without anti-aliased blending into the
            // gaps between segments.
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);

            numSegments = numMeterSegments;
            segments = new MeterSegment[numSegments];
            for (var i = 0; i < numSegments; i++)
            {
                // Until UpdateSegmentBrushes runs, lit segments draw grey and unlit ones
                // transparent.
                segments[i] = new MeterSegment(i, Brushes.Gray, Brushes.Transparent);
            }
        }
        #endregion Constructor and Initialiser Methods

        #region Private Data

        private static readonly PRIRORA.Severity.SeverityTraceSource traceSource = new PRIRORA.Severity.SeverityTraceSource(nameof(SegmentedDawMeterRenderer));
        private const double DefaultSegmentMargin = 1;
        private readonly int numSegments;
        private readonly MeterSegment[] segments;
        private Size meterSize = new Size(0, 0);
        private Thickness segmentMargin = new Thickness(DefaultSegmentMargin);
        #endregion Private Data

        #region IHandlesSegmentedDawMeterUpdates Implementation

        public void UpdateSegmentBrushes(Brush[] segmentBrushes, Brush backgroundBrush)
        {
            // BeginInvoke queues the call and returns at once, so the caller cannot tell whether
            // it succeeded; the lambda captures the caller's array itself, not a copy.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => UpdateSegmentBrushes(segmentBrushes, backgroundBrush)));  // Invoke this method on GUI thread
                return;
            }
            try
            {
                // This exception is caught just below and only traced, so a wrong-length or null
                // array leaves every segment's brushes unchanged.
                if (segmentBrushes.Length != numSegments)
                {
                    throw new InvalidOperationException("Brush array length must match the expected number of meter segments.");
                }
                for (var i = 0; i < segmentBrushes.Length; i++)
                {
                    segments[i].OnBrush = segmentBrushes[i];
                    // One shared off brush serves every segment, while the on brushes can differ
                    // per segment.
                    segments[i].OffBrush = backgroundBrush;
                }
                // Rectangles do not depend on brushes, but recalculating also invalidates the
                // visual so the new colours get drawn.
                RecalculateSegmentRectangles();
            }
            catch (Exception theException)
            {
                traceSource.TraceEvent(TraceEventType.Error,0,"UpdateSegmentBrushes threw {0}",theException);
            }
        }

        public void UpdateSegmentLedStates(bool[] segmentStates)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => UpdateSegmentLedStates(segmentStates)));  // Invoke this method on GUI thread
                return;
            }
            try
            {
                if (segmentStates.Length != numSegments)
                {
                    throw new InvalidOperationException("Segment state array length must match the expected number of meter segments.");
                }
                for (var i = 0; i < segments.Length; i++)
                {
                    segments[i].IsOn = segmentStates[i];
                }
                // Only the on/off flags change, so the existing rectangles are reused and just a
                // redraw is requested.
                InvalidateVisual();
            }
            catch (Exception theException)
            {
                traceSource.TraceEvent(TraceEventType.Error,0,"UpdateSegmentLedStates threw {0}", theException);
            }
        }

        public void UpdateSegmentMargin(Thickness thickness)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => UpdateSegmentMargin(thickness)));  // Invoke this method on GUI thread
                return;
            }
            try
            {
                // Top and Bottom are charged once per segment, while Left and Right are charged
                // once across the column width.
                segmentMargin = thickness;
                RecalculateSegmentRectangles();
            }
            catch (Exception theException)
            {
                traceSource.TraceEvent(TraceEventType.Error,0,"UpdateSegmentSpacing threw {0}", theException);
            }
        }

        public void UpdateMeterDimensions(double width, double height)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => UpdateMeterDimensions(width, height)));  // Invoke this method on GUI thread
                return;
            }
            try
            {
                // A negative width or height is ignored, leaving the previous size and rectangles
                // in place.
                if (width >= 0 && height >= 0)
                {
                    meterSize = new Size(width, height);
                    RecalculateSegmentRectangles();
                }
            }
            catch (Exception theException)
            {
                traceSource.TraceEvent(TraceEventType.Error,0,"UpdateMeterDimensions threw {0}", theException);
            }
        }
        #endregion IHandlesSegmentedDawMeterUpdates Implementation

        #region Implementation

        private void RecalculateSegmentRectangles()
        {
            foreach (var segment in segments)
            {
                CalculateSegmentRectangle(segment);
            }
            InvalidateVisual();
        }

        /// <summary>
        /// Segments stack top to bottom by Index, each taking an equal 1/segmentCount slot of the
        /// height with the margins cut from inside it. Example: a 20 x 100 meter with 10 segments
        /// and margin 1 gives width 20-1-1 = 18, height (100-10*2)/10 = 8, and for Index 3 a top of
        /// 100/10*3+1 = 31, so it covers y 31 to 39 with 2-pixel gaps to its neighbours.
        /// </summary>
        private void CalculateSegmentRectangle(MeterSegment segment)
        {
            // Only the all-zero size is skipped; the segment then keeps its current rectangle,
            // which is zero-sized from construction.
            if (meterSize == new Size(0, 0))
            {
                return;
            }

            var segmentCount = segments.Length;

            var segmentWidth = meterSize.Width - segmentMargin.Left - segmentMargin.Right;
            var segmentHeight = (meterSize.Height - (segmentCount * (segmentMargin.Top + segmentMargin.Bottom))) / segmentCount;
            var segmentTop = meterSize.Height / segmentCount * segment.Index + segmentMargin.Top;

            // Margins larger than the available space would give a negative size, which Size
            // rejects, so both are clamped to zero.
            if (segmentHeight < 0)
            {
                segmentHeight = 0;
            }
            if (segmentWidth < 0)
            {
                segmentWidth = 0;
            }
            var size = new Size(segmentWidth, segmentHeight);
            var topLeft = new Point(segmentMargin.Left, segmentTop);
            segment.RenderRectangle = new Rect(topLeft, size);
        }

        #endregion Implementation

        #region Overrides

        /// <summary>
        /// Every segment is drawn on every render, with a null pen so only the fill shows and the
        /// margins remain as gaps.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            foreach (var segment in segments)
            {
                dc.DrawRectangle(segment.CurrentBrush, null, segment.RenderRectangle);
            }
        }

        #endregion Overrides

        #region MeterSegment Class

        /// <summary>
        /// Per-segment state: a fixed Index that sets its vertical position, its last computed
        /// rectangle, and the brush pair that IsOn chooses between.
        /// </summary>
        private class MeterSegment
        {
            #region Constructor

            public MeterSegment(int index, Brush onBrush, Brush offBrush)
            {
                this.index = index;
                OnBrush = onBrush;
                OffBrush = offBrush;
                RenderRectangle = new Rect(new Size(0, 0));
            }
            #endregion Constructor

            #region Public Properties

            public int Index
            {
                get { return index; }
            }

            public Rect RenderRectangle
            {
                get { return renderRectangle; }
                set { renderRectangle = value; }
            }

            public Brush OnBrush
            {
                get { return onBrush; }
                set { onBrush = value; }
            }

            public Brush OffBrush
            {
                get { return offBrush; }
                set { offBrush = value; }
            }

            public bool IsOn
            {
                get { return isOn; }
                set { isOn = value; }
            }

            public Brush CurrentBrush
            {
                // Resolved at draw time, so flipping IsOn needs no brush work, only a redraw.
                get { return IsOn ? OnBrush : OffBrush; }
            }
            #endregion Public Properties

            #region Private Data

            private readonly int index;
            private Rect renderRectangle;
            private Brush onBrush;
            private Brush offBrush;
            private bool isOn;
            #endregion Private Data
        }

        #endregion MeterSegment Class
    }
}
