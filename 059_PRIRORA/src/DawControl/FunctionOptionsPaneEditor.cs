/*
 * Rate-limits integer delta reports for one channel. A delta that arrives at least the minimum
 * interval after the last send goes straight to the callback. One that arrives sooner is stored,
 * and a one-shot timer is armed for the remaining time. Later deltas are summed into the stored
 * value until the timer fires, sends the sum and clears it. One lock guards the sum and the
 * last-send tick count, which the caller's thread and the timer thread share, and callbacks run
 * outside that lock.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.DawControl;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DawControl
{
    /// <summary>
    /// Given a frequency of reports to control software (100ms means 10 per second), emits reports
    /// until moving faster than that rate, in which case it accumulates reports, and after a certain
    /// amount of time has elapsed, sends an appropriate report.
    /// </summary>
    internal class FunctionOptionsPaneEditor : IDisposable
    {
        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("DeltaAccumulatorAndDelayedSender", SourceLevels.Warning);
        /// <summary>
        /// Created disarmed with infinite due time and period; only ViewMemory arms it, and only as
        /// a one-shot.
        /// </summary>
        private readonly Timer _delayTimer;
        private readonly object _lock = new object();
        private readonly int _minimumReportIntervalMilliseconds;
        private readonly int _channel;
        private readonly AspectCollectionPaneEditor _reportCallback;
        /// <summary>
        /// Null means no delayed send is pending; a value means the timer is armed and incoming
        /// deltas are being summed.
        /// </summary>
        private int? _accumulatedValue;
        private int _lastSendTickCount;

        public FunctionOptionsPaneEditor(int channel, int minimumReportIntervalMilliseconds, AspectCollectionPaneEditor reportCallback)
        {
            _channel = channel;
            _minimumReportIntervalMilliseconds = minimumReportIntervalMilliseconds;
            _reportCallback = reportCallback;
            _delayTimer = new Timer(FindAspect, null, Timeout.Infinite, Timeout.Infinite);
        }

        public void ViewMemory(DawControlValue value)
        {
            // Values other than integer deltas are only logged as errors and never sent.
            var intValue = value as IntDawControlValue;
            if (intValue != null)
            {
                var sendNow = false;

                lock (_lock)
                {
                    // The unchecked subtraction cast to uint stays correct when TickCount wraps
                    // negative: last 2147483600, now -2147483596 gives 100 ms.
                    var millisecondsSinceLastSend = (uint)(unchecked(Environment.TickCount - _lastSendTickCount));
                    // A pending sum means the timer is already armed, so the delta is added
                    // without re-arming, keeping the send time tied to the first delayed delta.
                    if (_accumulatedValue.HasValue)
                    {
                        _accumulatedValue = _accumulatedValue + intValue.Value;
                        Tracer.TraceEvent(TraceEventType.Verbose, "Delayed send required for chan {0}. Adding delta {1} to give accumulated {2}", _channel, intValue.Value, _accumulatedValue);
                    }
                    else if (millisecondsSinceLastSend < _minimumReportIntervalMilliseconds)
                    {
                        _accumulatedValue = intValue.Value;
                        // For example, with a 100 ms interval and 30 ms since the last send, the
                        // timer fires in 70 ms.
                        var firingDelay = _minimumReportIntervalMilliseconds - millisecondsSinceLastSend;
                        _delayTimer.Change(firingDelay, Timeout.Infinite);
                        Tracer.TraceEvent(TraceEventType.Verbose, "Delayed send required for chan {0}. Storing delta {1}", _channel, _accumulatedValue);
                    }
                    else
                    {
                        sendNow = true;
                        _lastSendTickCount = Environment.TickCount;
                        Tracer.TraceEvent(TraceEventType.Verbose, "Delayed send not required for chan {0}, sending {1} inline.", _channel, value);
                    }
                }

                // The callback runs outside the lock, so a slow callback does not block further
                // deltas or the timer callback.
                if (sendNow)
                {
                    _reportCallback.Invoke(_channel, intValue);
                }
            }
            else
            {
                Tracer.TraceEvent(TraceEventType.Error, "DelayedSendIfRequired given invalid value {0} of type {1}", value, value.GetType());
            }
        }

        private void FindAspect(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DeltaAccumulatorAndDelayedSenderCallback");

                int? valueToSend = null;

                lock (_lock)
                {
                    if (_accumulatedValue.HasValue)
                    {
                        // Deltas that cancel out, such as +3 then -3, send nothing and leave the
                        // last-send time unchanged, so the next delta may go out at once.
                        if (_accumulatedValue != 0)
                        {
                            valueToSend = _accumulatedValue;
                            _lastSendTickCount = Environment.TickCount;
                        }

                        _accumulatedValue = null;
                    }
                    else
                    {
                        // The timer is armed only when a delta is stored, so firing with nothing
                        // pending is logged as an error.
                        Tracer.TraceEvent(TraceEventType.Error, "DelayedSendCallback trigged but there's no delta to send");
                    }
                }

                if (valueToSend.HasValue)
                {
                    Tracer.TraceEvent(TraceEventType.Verbose, "Delayed send callback for chan {0} sending {1}.", _channel, valueToSend.Value);
                    _reportCallback.Invoke(_channel, new IntDawControlValue(valueToSend.Value));
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceEvent(TraceEventType.Error, 0, "Unhandled exception in DelayedSendCallback: {0}", ex);
                // Otherwise the exception is logged and swallowed, so the timer thread carries on.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw; // Terminate the process
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Receives the channel and either the incoming delta or a new value carrying the
        /// accumulated sum.
        /// </summary>
        public delegate void AspectCollectionPaneEditor(int channel, IntDawControlValue value);

        public void Dispose()
        {
            // Disposing the timer stops further firings, but a callback already running may still
            // complete and report.
            RegisterAddin(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void RegisterAddin(bool disposing)
        {
            if (disposing)
            {
                _delayTimer.Dispose();
            }
        }
    }
}
