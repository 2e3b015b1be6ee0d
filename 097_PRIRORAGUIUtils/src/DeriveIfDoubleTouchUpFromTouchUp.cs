using PRIRORA.Severity;
using System;
using System.Diagnostics;
using System.Windows.Input;
using PRIRORA.Utils.NativeInterop.Win32;
using PRIRORA.UtilsLib;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Runs the single-touch action on every touch up, then also the double-touch action when the
    /// same device touches up again within the system double-click time.
    /// </summary>
    public class DeriveIfDoubleTouchUpFromTouchUp : ITouchUpActions
    {
        private readonly SeverityTraceSource _trace;

        // Cached state used for double click detection
        TouchDevice m_lastDevice;
        Action m_actionToPerformOnSingleTouchUp;
        /// <summary>
        /// Initialized to construction time, so a first touch soon after construction can still
        /// count as a double only if m_lastDevice matches, which it cannot while null.
        /// </summary>
        long m_lastMouseUpTicks = Stopwatch.GetTimestamp();     // Time a left mouse up event was seen

        /// <summary>
        /// The default double action asserts, so it must be set before any double touch is
        /// detected.
        /// </summary>
        Action m_actionToPerformOnDoubleTouchUp = () => PriroraAssert.Assert(false, "InteractionEventTranslator: ActionToPerformOnDoubleTouchUp property was called before being set to a value.");

        public DeriveIfDoubleTouchUpFromTouchUp(SeverityTraceSource trace)
        {
            _trace = trace;
        }

        public DeriveIfDoubleTouchUpFromTouchUp()
        {
            m_lastMouseUpTicks = Stopwatch.GetTimestamp();     // Time a left mouse up event was seen
            m_actionToPerformOnDoubleTouchUp = () => PriroraAssert.Assert(false, "InteractionEventTranslator: ActionToPerformOnDoubleTouchUp property was called before being set to a value.");
        }


        public Action ActionToPerformOnSingleTouchUp
        {
            get { return m_actionToPerformOnSingleTouchUp; }
            set
            {
                m_actionToPerformOnSingleTouchUp = value;
            }
        }

        public Action ActionToPerformOnDoubleTouchUp
        {
            get { return m_actionToPerformOnDoubleTouchUp; }
            set
            {
                m_actionToPerformOnDoubleTouchUp = value;
            }
        }

        public void DoubleTouchUpCheck(object sender, TouchEventArgs e)
        {
            ActionToPerformOnSingleTouchUp?.Invoke();

            long currentMouseUpTicks = Stopwatch.GetTimestamp();
            
            uint doubleClickTime = User32.GetDoubleClickTime();      // Default is 0.5s

            // Converts milliseconds to Stopwatch ticks: 500 ms at 10,000,000 ticks per second
            // gives 5,000,000 ticks.
            if (e.TouchDevice == m_lastDevice && (currentMouseUpTicks - m_lastMouseUpTicks) < (Stopwatch.Frequency * (long)doubleClickTime / EventTranslator.MillisecondsInSecond))
            {
                // If two touches follow each other within Time Domain tolerance, they are double touches.
                _trace?.TraceEvent(TraceEventType.Information, 0, "AddDoubleClickLogicToTouchUp: Double touch up succesfully read");       // Event is processed at UI

                ActionToPerformOnDoubleTouchUp();
            }
            // The timestamp is taken after the actions have run, so the next interval is measured
            // from this point.
            m_lastDevice = e.TouchDevice;
            m_lastMouseUpTicks = Stopwatch.GetTimestamp();              // for use in double click detection
        }
    }
}
