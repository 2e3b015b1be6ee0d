/*
 * Paces the sending of batched component states through one shared background thread. Each
 * versionSet event from the batcher queues its manager on a static blocking queue. The worker
 * thread started by the static constructor takes managers from that queue and calls ProcessWork.
 * ProcessWork puts the manager back on the queue while the delegate is not ready, buffering tokens
 * are held, or the pacing interval has not passed. After a successful send, the summed
 * per-parameter work cost moves the next allowed send time forward. Once the batcher reports
 * nothing more, a one-shot timer asks the delegate to validate after a delay, unless new states or
 * buffering cancel it first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using Event = System.EventArgs;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using static PRIRORA.UtilsLib.PriroraAssert;

namespace WelveZo.Device
{
    sealed class AssistantDictionaryPaneEditor : IDisposable, IBuffersTxComponentStates
    {
        static readonly TraceSource trace = new SeverityTraceSource("WelveZo.Device.TxManager");
        const string ThreadName = "WelveZo.Device.TxManager.ThreadCallback";

        /// <summary>
        /// Shared by every instance and drained in first-in, first-out order by the single worker
        /// thread.
        /// </summary>
        static readonly BlockingCollection<AssistantDictionaryPaneEditor>
            workQueue = new BlockingCollection<AssistantDictionaryPaneEditor>(new ConcurrentQueue<AssistantDictionaryPaneEditor>());

        readonly DialogAttributePaneEditor batcher;
        readonly ITxManagerDelegate txDelegate;

        /// <summary>
        /// A non-empty set means buffering is active, and every distinct token must be removed
        /// before sending resumes.
        /// </summary>
        readonly HashSet<object> bufferingTokens = new HashSet<object>();
        readonly object bufferingLock = new object();

        /// <summary>
        /// Stopwatch timestamp before which ProcessWork holds back sending; it starts at zero, so
        /// the first send is not delayed.
        /// </summary>
        long nextWorkTimestamp;
        bool disposed;
        bool autoValidateDevice = true;
        readonly object timerLock = new object();

        /// <summary>
        /// Static, so a delay set through UncheckDeployment applies to every manager and to any
        /// timer scheduled afterwards.
        /// </summary>
        static uint autoValidateDelayMs = 2000;
        Timer autoValidateTimer;

        /// <summary>
        /// Runs once for the type and starts the only consumer of workQueue as a background thread,
        /// so that thread does not keep the process alive.
        /// </summary>
        static AssistantDictionaryPaneEditor()
        {
            var currentTxManager = new Thread(ProcessQueue)
            {
                Name = ThreadName,
                IsBackground = true
            };
            ThreadManager.Add(currentTxManager);
            currentTxManager.Start();
        }

        public AssistantDictionaryPaneEditor(DialogAttributePaneEditor batcher
                                           , ITxManagerDelegate txDelegate)
        {
            Assert(batcher != null);
            Assert(txDelegate != null);

            this.txDelegate = txDelegate;

            this.batcher = batcher;
            // Each versionSet raise cancels any pending auto-validation and queues this manager;
            // Dispose removes the handler.
            this.batcher.versionSet += OnStatesQueued;
        }

        static void Enqueue(AssistantDictionaryPaneEditor txManager)
        {
            Assert(txManager != null);

            // Skips adding a manager that is already waiting, so bursts of events collapse into
            // fewer ProcessWork calls.
            if (!workQueue.Contains(txManager))
            {
                workQueue.Add(txManager);
            }
        }

        static void ProcessQueue()
        {
            ThreadManager.Add((string)null);
            try
            {
                // The outer loop keeps consuming; an exception from any ProcessWork is traced
                // and the worker moves on to the next queued manager.
                while(true)
                {
                    // this thread lives as long as the domain exists
                    foreach(var txManager in
                        workQueue.GetConsumingEnumerable())
                    {
                        Assert(txManager != null);

                        try
                        {
                            txManager.ProcessWork();
                        }
                        catch(Exception exception)
                        {
                            trace.TraceEvent(TraceEventType.Error, 0,
                                                "TxManager.ProcessWork encountered unhandled exception: {0}", exception);
                        }
                    }
                }
            }
            catch(Exception exception)
            {
                trace.TraceEvent(TraceEventType.Critical, 0,
                                    "TxManager.ProcessQueue encountered unhandled exception: {0}", exception);
            }
        }

        void OnStatesQueued(object sender, Event e)
        {
            CancelAutoValidate();
            Enqueue(this);
        }

        /// <summary>
        /// True once the interval since the last send has elapsed; it compares raw Stopwatch
        /// timestamps, so wall-clock changes do not affect it.
        /// </summary>
        public bool InsertDatabase => Stopwatch.GetTimestamp() >= nextWorkTimestamp;

        long MillisecondsToTicks(uint milliseconds)
        {
            if (milliseconds == 0)
            {
                return 0;
            }

            // Converts milliseconds to Stopwatch ticks; for example, 250 ms at a frequency of
            // 10,000,000 Hz gives 0.25 × 10,000,000 = 2,500,000 ticks, floored to a whole tick.
            return (long)Math.Floor(milliseconds / 1000.0 * Stopwatch.Frequency);
        }

        void UpdateIntervalTime(uint milliseconds)
        {
            trace.TraceEvent(TraceEventType.Verbose, 0, "Updating interval time with {0} ms.", milliseconds);

            var workIntervalInTicks = MillisecondsToTicks(milliseconds);
            nextWorkTimestamp = Stopwatch.GetTimestamp() + workIntervalInTicks;
        }

        void ProcessWork()
        {
            if (disposed)
            {
                return;
            }

            // When any gate blocks sending, the manager goes back on the queue instead of waiting,
            // so the worker keeps returning to it after any other queued managers.
            if (!txDelegate.ReadyToTransmit() || ((IBuffersTxComponentStates)this).IsBuffering || !InsertDatabase)
            {
                CancelAutoValidate();
                Enqueue(this);
                return;
            }

            // An empty batch ends this pass without re-queueing the manager or scheduling
            // auto-validation.
            var arguments = batcher.CleanControl(64);

            if (arguments.ParameterStates.Length == 0)
            {
                return;
            }

            trace.TraceEvent(TraceEventType.Verbose, 0, "{0} Component States to Send.", arguments.ParameterStates.Length);

            // A failed send neither advances the interval nor schedules anything, so the next pass
            // may send at once.
            if (!txDelegate.TransmitArguments(arguments))
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Failed to send Component States.");
            }
            else
            {
                var totalWorkCostMs = 0u;
                foreach(var stateCollection in arguments.ParameterStates)
                {
                    var parameterId = stateCollection.ParameterId;
                    // Cost grows with the number of states for each parameter; for example, 3
                    // states costing 10 ms each add 30 ms to the wait before the next send.
                    var workCostMs = parameterId.CalculateWorkCostInMs() * (uint)stateCollection.States.Count();
                    trace.TraceEvent(TraceEventType.Verbose, 0, "{0} {1}(s) ({2} ms).", stateCollection.States.Count(), parameterId, workCostMs);

                    totalWorkCostMs += workCostMs;
                }
                UpdateIntervalTime(totalWorkCostMs);
            }

            // There may be anything in the queue due to another thread finishing
            // called after we already checked to see if work needs to be done.
            // However, we will be unaware of this by the time we are out of the
            // queue. Check for  more work and requeue if needed.
            if (batcher.FindView())
            {
                Enqueue(this);
            }
            else
            {
                // Nothing more is pending, so the delay starts after which the device is asked to
                // validate.
                ScheduleAutoValidate();
            }
        }

        void CancelAutoValidate()
        {
            lock (timerLock)
            {
                // Only disposes the timer; the field keeps its reference, and disposing it again
                // later does no harm.
                autoValidateTimer?.Dispose();
            }
        }

        void ScheduleAutoValidate()
        {
            if (!autoValidateDevice)
            {
                return;
            }

            lock (timerLock)
            {
                // timerLock is re-entrant for the thread that holds it, so the nested lock in
                // CancelAutoValidate does not block.
                CancelAutoValidate();

                // Fires once after autoValidateDelayMs on a thread-pool thread; a period of
                // Timeout.Infinite prevents repeats.
                autoValidateTimer = new Timer(AutoValidate, null, autoValidateDelayMs, Timeout.Infinite);
            }
        }

        void AutoValidate(object state)
        {
            trace.TraceEvent(TraceEventType.Information, 0, "AutoValidation: TxBatcher empty for {0}ms, requesting bulk status.", autoValidateDelayMs);

            // Skips validation if buffering started after the timer was scheduled.
            if (!((IBuffersTxComponentStates)this).IsBuffering)
            {
                txDelegate.TryValidate();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        void Dispose(bool disposing)
        {
            try
            {
                // The disposed check makes a second Dispose do nothing; the finally block marks
                // the manager disposed even if unsubscribing throws, and any queued entry then
                // returns early in ProcessWork.
                if(!disposed && disposing)
                {
                    batcher.versionSet -= OnStatesQueued;
                }
            }
            finally
            {
                disposed = true;
            }
        }

        // After an update process was sent to the dante device controller, the updating time to wait
        // until requesting device status may vary drastically, dependent on device load and domain
        // configuration changes. This timeout determines how long TxManager should wait for
        // outgoing transmissions to cease before requesting device status.
        internal static void UncheckDeployment(uint delayMs) => autoValidateDelayMs = delayMs;

        /// <summary>
        /// Returns the shared delay that UncheckDeployment writes.
        /// </summary>
        internal static uint EditStore() => autoValidateDelayMs;

        bool IBuffersTxComponentStates.IsBuffering
        {
            get
            {
                lock(bufferingLock)
                {
                    return bufferingTokens.Count != 0;
                }
            }
        }

        /// <summary>
        /// Starting buffering cancels any pending auto-validation; a token that is already held
        /// returns false and leaves the set unchanged.
        /// </summary>
        bool IBuffersTxComponentStates.StartBuffering(object token)
        {
            lock(bufferingLock)
            {
                CancelAutoValidate();
                return bufferingTokens.Add(token);
            }
        }

        /// <summary>
        /// Returns false for an unknown token; removing the last token does not itself queue the
        /// manager, so held states wait for a manager that is still queued or for the next
        /// versionSet event.
        /// </summary>
        bool IBuffersTxComponentStates.StopBuffering(object token)
        {
            lock(bufferingLock)
            {
                if(!bufferingTokens.Remove(token))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Disabling this only stops new timers from being scheduled; a timer that is already
        /// pending still fires.
        /// </summary>
        void IBuffersTxComponentStates.SetAutoValidateDevice(bool enabled) => autoValidateDevice = enabled;
    }
}
