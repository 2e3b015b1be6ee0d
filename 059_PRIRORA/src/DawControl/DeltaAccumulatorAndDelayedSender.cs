/*
 * Limits how often integer deltas for one channel are sent. The first delta that arrives at least
 * holdMilliseconds after the previous send goes out at once on the caller's thread. A delta that
 * arrives sooner starts a one-shot timer for the rest of the hold period, and later deltas are
 * added to it until the timer sends their sum. pendingDelta and lastSendTicks are shared between
 * the caller and the timer thread, so both are read and written only under syncRoot. The action is
 * always invoked outside that lock.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.DawControl;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DawControl
{
    class DeltaAccumulatorAndDelayedSender : IDisposable
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource(nameof(DeltaAccumulatorAndDelayedSender),
            SourceLevels.Warning);

        public delegate void DelayedSendAction(int channel, IntDawControlValue value);

        private readonly Timer timer;
        private readonly object syncRoot = new object();
        /// <summary>
        /// Null means nothing is waiting and the timer is not armed. Non-null means the timer is
        /// armed and is adding up deltas for one delayed send.
        /// </summary>
        private int? pendingDelta;
        /// <summary>
        /// Environment.TickCount at the last send. It is compared by unsigned subtraction, so
        /// wraparound of the tick counter does not break the elapsed-time check.
        /// </summary>
        private int lastSendTicks;
        private readonly int holdMilliseconds;

        private readonly DelayedSendAction action;
        private readonly int channel;


        public DeltaAccumulatorAndDelayedSender(int channel, int holdMilliseconds, DelayedSendAction action)
        {
            this.channel = channel;
            this.holdMilliseconds = holdMilliseconds;
            this.action = action;
            // The timer is created disabled (infinite due time and period) and fires only after
            // DelayedSendIfRequired arms it with Change.
            this.timer = new Timer(this.DelayedSendCallback, null, Timeout.Infinite, Timeout.Infinite);
        }


        public void DelayedSendIfRequired(DawControlValue dawValue)
        {
            if (dawValue is IntDawControlValue value)
            {
                bool sendNow = false;
                lock (syncRoot)
                {
                    // The unsigned cast keeps elapsed time correct across TickCount wraparound.
                    // For example, last = 2147483600 and now = -2147483646 give 50 ms.
                    uint msElapsed = unchecked((uint)(Environment.TickCount - lastSendTicks));
                    if (pendingDelta != null)
                    {
                        // The timer is already armed, so it is not rearmed here. The send time
                        // stays fixed by the first delayed delta, and later deltas only change the
                        // amount.
                        pendingDelta += value.Value;
                        trace.TraceEvent(TraceEventType.Verbose,
                            "Delayed send required for chan {0}. Adding delta {1} to give accumulated {2}",
                            channel, value.Value, pendingDelta);
                    }
                    else if (msElapsed < holdMilliseconds)
                    {
                        pendingDelta = value.Value;
                        // Only the rest of the hold period is waited. For example, hold 35 and
                        // elapsed 10 make the timer fire in 25 ms.
                        long dueTime = holdMilliseconds - msElapsed;
                        timer.Change(dueTime, Timeout.Infinite);
                        trace.TraceEvent(TraceEventType.Verbose,
                            "Delayed send required for chan {0}. Storing delta {1}",
                            channel, pendingDelta);
                    }
                    else
                    {
                        // lastSendTicks is updated inside the lock before the send, so a
                        // concurrent caller already sees the new hold period.
                        sendNow = true;
                        lastSendTicks = Environment.TickCount;
                        trace.TraceEvent(TraceEventType.Verbose,
                            "Delayed send not required for chan {0}, sending {1} inline.",
                            channel, value);
                    }
                }

                // The action runs after the lock is released, so other callers and the timer
                // callback are not blocked while it sends.
                if (sendNow)
                    action(channel, value);
            }
            else
            {
                // Values that are not IntDawControlValue are logged and dropped. Nothing is sent
                // or accumulated for them.
                trace.TraceEvent(TraceEventType.Error,
                    "DelayedSendIfRequired given invalid value {0} of type {1}",
                    dawValue, dawValue.GetType());
            }
        }


        private void DelayedSendCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName(nameof(DeltaAccumulatorAndDelayedSender) + "Callback");
                int? value = null;
                lock (syncRoot)
                {
                    if (pendingDelta != null)
                    {
                        // Deltas that cancel out (for example +3 then -3) send nothing and leave
                        // lastSendTicks unchanged, so the next delta can go out inline.
                        if (pendingDelta != 0)
                        {
                            value = pendingDelta;
                            lastSendTicks = Environment.TickCount;
                        }

                        // Clearing the pending delta lets the next delta take either the inline
                        // path or a fresh timer.
                        pendingDelta = null;
                    }
                    else
                    {
                        trace.TraceEvent(TraceEventType.Error,
                            "DelayedSendCallback trigged but there's no delta to send");
                    }
                }

                if (value != null)
                {
                    trace.TraceEvent(TraceEventType.Verbose,
                        "Delayed send callback for chan {0} sending {1}.",
                        channel, value.Value);
                    action(channel, new IntDawControlValue(value.Value));
                }
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, "Unhandled exception in DelayedSendCallback: {0}", ex);
                // The exception is rethrown only when the process is configured to end on
                // unhandled exceptions. Otherwise it is logged and swallowed.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        protected virtual void Dispose(bool disposing)
        {
            // Only the managed timer is released, and only when called from Dispose().
            if (!disposing) return;
            this.timer.Dispose();
        }
    }
}
