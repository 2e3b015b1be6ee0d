using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Device
{
    public sealed class TxManagerController
    {
        /// <summary>
        /// Set the time amount before the manager will automatically request a bulk status
        /// after it hasn't sent any argument for a while.
        /// </summary>
        public static void SetAutoValidateTimeout(uint timeout)
        {
            global::WelveZo.Device.TxManager.SetAutoValidateTimeout(timeout);
        }


        /// <summary>
        /// Get the current auto validate timeout.
        /// </summary>
        /// <returns></returns>
        public static uint GetAutoValidateTimeout()
        {
            return global::WelveZo.Device.TxManager.GetAutoValidateTimeout();
        }
    }
}

namespace WelveZo.Device
{
    using PRIRORA.WelveZo.Device;
    using TraceSource = PRIRORA.Severity.SeverityTraceSource;

    /// <summary>
    /// Manages transmissions of arguments given user platform load/latency constraints.
    /// </summary>
    sealed class TxManager : IDisposable, IBuffersTxComponentStates
    {
        private readonly HashSet<object> bufferingOwners = new HashSet<object>();
        private readonly object bufferingLock = new object();

        private bool autoValidate = true;


        private static readonly TraceSource trace = new TraceSource("WelveZo.Device.TxManager");

        /// <summary>
        /// The delay in ms after the last transmission before an automatic validation is requested.
        /// </summary>
        private static uint autoValidateTimeout = 2000;

        /// <summary>
        /// A timer/countdown to send an automatic validation once we have sent all our arguments.
        /// This triggers an auto validate (bulk status) at regular intervals
        /// </summary>
        private Timer validationTimer = null;

        /// <summary>
        /// Sync for changes to validationTimer;
        /// </summary>
        private readonly object timerLock = new object();

        private const string ThreadName = "WelveZo.Device.TxManager.ThreadCallback";

        /// <summary>
        /// Managed threading sync primitives with <see cref="Dispose()"/> logic enabled.
        /// </summary>
        private static readonly BlockingCollection<TxManager> queue = new BlockingCollection<TxManager>(new ConcurrentQueue<TxManager>());

        static TxManager()
        {
            Thread thread = new Thread(ProcessQueue);
            thread.Name = ThreadName;
            // A foreground thread would keep the process alive, since ProcessQueue never returns
            // normally.
            thread.IsBackground = true; //Background needed for managed domain to be unloaded.
            ThreadManager.Add(thread);
            thread.Start();
        }

        /// <summary>
        /// Boss-level owner of the lifetime of this resource.
        /// </summary>
        private readonly TxStateBuffer batcher;

        /// <summary>
        /// Provides callbacks to transmit arguments and request validation.
        /// </summary>
        private readonly ITxManagerDelegate txDelegate;

        /// <summary>
        /// The <see cref="Stopwatch"/> timestamp from which the next transmission may be sent.
        /// </summary>
        private long nextTransmitTimestamp;

        /// <summary>
        /// True if no further work should be done (object is disposed)
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// TxManager 生产者消费者
        /// </summary>
        /// <param name="batcher">The owner of the component states to send.</param>
        /// <param name="txDelegate">The transmission callbacks.</param>
        public TxManager(TxStateBuffer batcher, ITxManagerDelegate txDelegate)
        {
            PriroraAssert.Assert(batcher != null);
            PriroraAssert.Assert(txDelegate != null);

            this.txDelegate = txDelegate;
            this.batcher = batcher;

            // Every batcher change restarts the send loop and drops any pending auto-validation.
            this.batcher.versionCache += OnBatcherChanged;
        }

        /// <summary>
        /// 添加到 blockingcollection
        /// </summary>
        /// <param name="manager">The manager to schedule.</param>
        private static void Enqueue(TxManager manager)
        {
            PriroraAssert.Assert(manager != null);

            // Contains makes a manager appear at most once in the queue; the check and the Add are
            // separate steps, so two threads may still both add it.
            if (!queue.Contains(manager))
            {
                queue.Add(manager);
            }
        }


        /// <summary>
        /// processes queued managers off-socket.
        /// </summary>
        private static void ProcessQueue()
        {
            ThreadManager.Add((string)null);
            try
            {
                // GetConsumingEnumerable blocks while empty, and every manager is run on this one
                // thread in turn; an exception in one cycle is logged and the thread carries on.
                while (true)
                {
                    foreach (TxManager item in queue.GetConsumingEnumerable())
                    {
                        PriroraAssert.Assert(item != null);
                        try
                        {
                            item.RunCycle();
                        }
                        catch (Exception ex)
                        {
                            trace.TraceEvent(TraceEventType.Error, 0, "TxManager.RunCycle failed with {0}", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Critical, 0, "TxManager.ProcessQueue encountered unhandled exception: {0}", ex);
            }
        }

        private void OnBatcherChanged(object sender, EventArgs e)
        {
            CancelValidationTimer();
            Enqueue(this);
        }

        /// <summary>
        /// True if the current <see cref="Stopwatch"/> timestamp has reached
        /// the time from which the next transmission may be sent.
        /// </summary>
        public bool IntervalElapsed { get { return Stopwatch.GetTimestamp() >= nextTransmitTimestamp; } }

        /// <summary>
        /// Converts a time given in milliseconds to a time
        /// format usable by <see cref="Stopwatch"/>.
        /// </summary>
        /// <param name="ms">Time in ms</param>
        /// <returns></returns>
        private long MsToTimestamp(uint ms)
        {
            // Zero cost means the next send may go immediately.
            if (ms == 0) return 0;
            // Example: 150 ms at a Frequency of 10,000,000 ticks/s gives 1,500,000 ticks.
            return (long)Math.Floor((ms / (double)1000) * Stopwatch.Frequency);
        }

        private void UpdateInterval(uint costMs)
        {
            trace.TraceEvent(TraceEventType.Verbose, 0, "Updating interval time with {0} ms.", costMs);
            var offset = MsToTimestamp(costMs);
            nextTransmitTimestamp = Stopwatch.GetTimestamp() + offset;
        }

        private void RunCycle()
        {
            if (disposed) return;

            // A manager that cannot send yet is requeued, so the single thread keeps polling it
            // until all three conditions pass.
            if (!txDelegate.ReadyToTransmit() ||
                ((IBuffersTxComponentStates)this).IsBuffering ||
                !IntervalElapsed)
            {
                CancelValidationTimer();
                Enqueue(this);
                return;
            }

            // Takes at most 64 entries per batch from the batcher.
            var arguments = batcher.AddIcon(64);

            // An empty batch ends the cycle with no requeue and no validation timer; the next
            // OnBatcherChanged restarts it.
            if (arguments.ParameterStates.Length == 0)
            {
                return;
            }

            trace.TraceEvent(TraceEventType.Verbose, 0, "{0} Component States to Send.", arguments.ParameterStates.Length);


            //Send it.
            if (!txDelegate.TransmitArguments(arguments))
            {
                // A failed send leaves the interval unchanged, so the next batch may go at once.
                trace.TraceEvent(TraceEventType.Error, 0, "Failed to send Component States.");
            }
            else
            {
                // Cost is summed per state, for example 3 states at 20 ms each plus 1 at 50 ms
                // gives 110 ms before the next send.
                uint cost = 0;

                foreach (var ParamSet in arguments.ParameterStates)
                {
                    var id = ParamSet.ParameterId;
                    var c = ParameterIdHelpers.CalculateWorkCostInMs(id) * (uint)ParamSet.States.Count();
                    trace.TraceEvent(TraceEventType.Verbose, 0, "{0} {1}(s) ({2} ms).", ParamSet.States.Count(), id, c);
                    cost += c;
                }

                UpdateInterval(cost);
            }

            // More pending work requeues at once; the interval check in the next cycle supplies
            // the spacing.
            if (batcher.NavigateIcon())
            {
                //We still have work to do. Schedule a RunCycle.
                Enqueue(this);
                return;
            }
            else
            {
                StartValidationTimer();
            }
        }

        private void CancelValidationTimer()
        {
            lock (timerLock)
            {
                var q = validationTimer;
                if (q == null) return;

                // The reference is kept after Dispose, so a later cancel disposes the same timer
                // again.
                q.Dispose();
            }
        }

        private void StartValidationTimer()
        {
            // Read outside the lock; SetAutoValidateDevice can change it from another thread.
            if (!autoValidate) return;

            lock (timerLock)
            {
                // Monitor locks are reentrant, so calling CancelValidationTimer while already
                // holding timerLock is allowed.
                CancelValidationTimer();
                // The timer fires once, autoValidateTimeout ms after the last batch, and never
                // repeats.
                validationTimer = new Timer(ValidationTimerCallback, null, autoValidateTimeout, Timeout.Infinite);
            }
        }

        private void ValidationTimerCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("TxManager.ValidationTimerCallback");

                trace.TraceEvent(TraceEventType.Information, 0,
                    "AutoValidation: TxBatcher empty for {0}ms, requesting bulk status.", autoValidateTimeout);

                // Buffering started after the timer was armed suppresses the validation request.
                if (!((IBuffersTxComponentStates)this).IsBuffering)
                {
                    txDelegate.TryValidate();
                }
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, string.Format("ValidationTimerCallback failed with {0}", ex));
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Clean up
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            try
            {
                // Non-short-circuit & evaluates both operands; the result matches && here.
                if (!disposed & disposing)
                {
                    batcher.versionCache -= OnBatcherChanged;
                }
            }
            finally
            {
                // Set in finally, so RunCycle stops even if unsubscribing throws.
                disposed = true;
            }
        }

        internal static void SetAutoValidateTimeout(uint timeout)
        {
            // A static setting shared by every manager; it applies to timers started afterwards.
            autoValidateTimeout = timeout;
        }

        internal static uint GetAutoValidateTimeout()
        {
            return autoValidateTimeout;
        }

        #region IBuffersTxComponentStates

        bool IBuffersTxComponentStates.IsBuffering 
        { 
            get
            {
                lock (bufferingLock)
                {
                    // Buffering lasts while any owner remains registered, so nested owners each
                    // have to stop.
                    return bufferingOwners.Count != 0;
                }
            }
        }


        bool IBuffersTxComponentStates.StartBuffering(object owner)
        {
            lock (bufferingLock)
            {
                // Starting to buffer drops any pending validation, so no bulk status is requested
                // mid-edit.
                CancelValidationTimer();
                // Returns false when the owner was already buffering; the owner is not counted
                // twice.
                return bufferingOwners.Add(owner);
            }
        }

        bool IBuffersTxComponentStates.StopBuffering(object owner)
        {
            lock (bufferingLock)
            {
                // Stopping does not requeue the manager; transmission resumes on the next poll or
                // batcher change.
                if (!bufferingOwners.Remove(owner)) return false;

            }
            return true;
        }

        void IBuffersTxComponentStates.SetAutoValidateDevice(bool enabled)
        {
            autoValidate = enabled;
        }

        #endregion IBuffersTxComponentStates
    }
}
