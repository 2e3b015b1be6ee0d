/*
 * Refreshes the level of every registered meter on a timer, with one instance per process
 * published through Instance. The timer starts stopped; AddMeter registers meters, and StartMeters
 * and StopMeters turn polling on and off. AddMeter and each tick share the rootManager lock, so
 * the list never changes while a tick walks it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
    public class PriroraDeviceMeterManager : IDisposable
    {
        /// <summary>
        /// Tick interval in milliseconds; 20 ms gives about 50 level updates per second.
        /// </summary>
        private const int UpdatePeriod = 20;

        private readonly List<MeterAssignerControl> meters = new List<MeterAssignerControl>();
        private readonly Timer updateTimer;
        private readonly object rootManager = new object();

        public PriroraDeviceMeterManager()
        {
            PriroraAssert.Assert(Instance == null, "PriroraDeviceMeterManager already configured");
            Instance = this;
            // Due time and period are both Infinite, so no tick fires before StartMeters.
            updateTimer = new Timer(MeterUpdateTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
        }

        private static readonly SeverityTraceSource log = new SeverityTraceSource("PriroraDeviceMeters", SourceLevels.Information);

        public static PriroraDeviceMeterManager Instance { get; protected set; }

        private void MeterUpdateTimerCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("MeterUpdateTimerCallback");
                // Timer ticks run on thread-pool threads and can overlap when one runs past the
                // period; the lock serializes them.
                lock (rootManager)
                {
                    foreach (MeterAssignerControl meter in meters)
                    {
                        meter.UpdateLevel();
                    }
                }
            }
            catch (Exception ex)
            {
                log.TraceEvent(TraceEventType.Error, 0, $"MeterUpdateTimerCallback failed with {ex}");
                // Otherwise the error is only logged and later ticks keep running.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        public void AddMeter(MeterAssignerControl meter)
        {
            lock (rootManager)
            {
                meters.Add(meter);
            }
        }

        public void StartMeters()
        {
            // Due time 0 runs the first update at once, then every UpdatePeriod ms.
            updateTimer.Change(0, UpdatePeriod);
        }

        public void StopMeters()
        {
            updateTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                updateTimer.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
