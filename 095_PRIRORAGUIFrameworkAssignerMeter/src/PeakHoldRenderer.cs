/*
 * Draws a peak hold marker as a horizontal line one pixel high across the control, placed
 * peakholdLevel pixels up from the bottom. The level, size and brush may be pushed from any
 * thread. Each update moves to the control's dispatcher if needed, stores the value, traces any
 * exception and invalidates the control so OnRender redraws.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using JetBrains.Annotations;
using PRIRORA.Severity;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class PeakHoldRenderer : Control, IHandlesMeterPeakHoldUpdates
    {
        private static SeverityTraceSource trace = new SeverityTraceSource("PeakHoldRenderer");

        /// <summary>
        /// The level is counted in pixels up from the bottom edge of the stored size.
        /// </summary>
        private double peakholdLevel;
        private Brush renderBrush = Brushes.White;
        /// <summary>
        /// The size stays 0 by 0 until UpdatePeakHoldDimensions runs, so the line has no width and
        /// nothing is visible.
        /// </summary>
        private Size controlSize = new Size(0.0, 0.0);

        public PeakHoldRenderer()
        {
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
        }

        [UsedImplicitly]
        public void UpdatePeakHoldLevel(double peakHoldLevel)
        {
            if (!Dispatcher.CheckAccess())
            {
                // The call is queued on the control's dispatcher and returns at once. The level is
                // applied when the dispatcher runs the queued call.
                Dispatcher.BeginInvoke(() => UpdatePeakHoldLevel(peakHoldLevel));
                return;
            }

            try
            {
                peakholdLevel = peakHoldLevel;
                InvalidateVisual();
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "UpdatePeakHoldLevel threw {0}", exception);
            }
        }

        public void UpdatePeakHoldDimensions(double width, double height)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(() => UpdatePeakHoldDimensions(width, height));
                return;
            }

            try
            {
                // A negative width or height is ignored, and the previous size is kept.
                if (height >= 0 && width >= 0)
                {
                    controlSize = new Size(width, height);
                    InvalidateVisual();
                }
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "UpdatePeakHoldDimensions threw {0}", exception);
            }
        }

        public void UpdatePeakHoldLineBrush(Brush brush)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(() => UpdatePeakHoldLineBrush(brush));
                return;
            }

            try
            {
                // The brush is stored as given, without freezing. A null brush makes OnRender draw
                // nothing.
                renderBrush = brush;
                InvalidateVisual();
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "UpdatePeakHoldLineBrush threw {0}", exception);
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            const double LINE_WIDTH = 1.0;

            //the width of the white peak hold bar in this meter type 

            var drawingCoord = new Point(0.0, controlSize.Height - peakholdLevel);
            // With a height of 100 and a level of 30, the line's top is at y=70. A level above the
            // height places the line above the control's top edge.
            dc.DrawRectangle(renderBrush, null, new Rect(drawingCoord, new Size(controlSize.Width, LINE_WIDTH)));
        }
    }
}
