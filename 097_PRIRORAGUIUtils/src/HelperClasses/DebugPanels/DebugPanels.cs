/*
 * Replaces Grid, Canvas and StackPanel with subclasses that run the normal WPF measure and arrange
 * passes unchanged, then write the pass name, the panel's Name and the elapsed time to a trace
 * source. Each class has its own static source, so the three can be filtered separately. Layout
 * results are returned as the base class computed them, so using one of these instead of the
 * standard panel changes only the trace output.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.Severity;

namespace PRIRORA.GUIUtils.HelperClasses.DebugPanels
{
    public class Grid : System.Windows.Controls.Grid
    {
        /// <summary>
        /// Shared by every Grid instance; the Information level lets the per-pass timing messages
        /// through.
        /// </summary>
        private static readonly SeverityTraceSource tracer = new SeverityTraceSource("DebugGrid", SourceLevels.Information);

        protected override Size MeasureOverride(Size constraint)
        {
            // TickCount counts whole milliseconds, so a pass shorter than one tick is reported as
            // 0ms, and an unnamed panel shows as ''.
            Int32 startTick = Environment.TickCount;
            // The timing covers only the base call; if that call throws, nothing is traced and the
            // exception propagates.
            var result = base.MeasureOverride(constraint);
            tracer.TraceEvent(TraceEventType.Information, 0, string.Format("MeasureOverride on Grid '{0}' took {1}ms", Name, Environment.TickCount - startTick));
            return result;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            Int32 startTick = Environment.TickCount;
            var result = base.ArrangeOverride(arrangeSize);
            tracer.TraceEvent(TraceEventType.Information, 0, string.Format("ArrangeOverride on Grid '{0}' took {1}ms", Name, Environment.TickCount - startTick));
            return result;
        }
    }

    public class Canvas : System.Windows.Controls.Canvas
    {
        /// <summary>
        /// Same pattern as the Grid tracer, under its own source name.
        /// </summary>
        private static readonly SeverityTraceSource tracer = new SeverityTraceSource("DebugCanvas", SourceLevels.Information);

        protected override Size MeasureOverride(Size constraint)
        {
            Int32 startTick = Environment.TickCount;
            var result = base.MeasureOverride(constraint);
            tracer.TraceEvent(TraceEventType.Information, 0, string.Format("MeasureOverride on Canvas '{0}' took {1}ms", Name, Environment.TickCount - startTick));
            return result;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            Int32 startTick = Environment.TickCount;
            var result = base.ArrangeOverride(arrangeSize);
            tracer.TraceEvent(TraceEventType.Information, 0, string.Format("ArrangeOverride on Canvas '{0}' took {1}ms", Name, Environment.TickCount - startTick));
            return result;
        }
    }

    public class StackPanel : System.Windows.Controls.StackPanel
    {
        private static readonly SeverityTraceSource tracer = new SeverityTraceSource("DebugStackPanel", SourceLevels.Information);

        protected override Size MeasureOverride(Size constraint)
        {
            Int32 startTick = Environment.TickCount;
            var result = base.MeasureOverride(constraint);
            tracer.TraceEvent(TraceEventType.Information, 0, string.Format("MeasureOverride on StackPanel '{0}' took {1}ms", Name, Environment.TickCount - startTick));
            return result;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            Int32 startTick = Environment.TickCount;
            var result = base.ArrangeOverride(arrangeSize);
            tracer.TraceEvent(TraceEventType.Information, 0, string.Format("ArrangeOverride on StackPanel '{0}' took {1}ms", Name, Environment.TickCount - startTick));
            return result;
        }
    }
}
