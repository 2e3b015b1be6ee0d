/*
 * Turns MCU channel-pressure meter messages into meter, peak-hold and overload updates for eight
 * channels, and runs its own decay so meters fall back to zero when the DAW stops sending.
 * McuChannelPressureChange decodes the channel and level, updates the per-channel MeterDecay state
 * and restarts a timer. The timer callback steps each signal down, clears stale peak holds, and
 * parks the timer once no channel holds a value. Both paths share m_MeterState under syncRoot, and
 * all output goes through the handler's InvokeActionHandler using the Left meter messages.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    public class McuMetersHandler : IDisposable
    {
        #region MeterDecaySettings
        // Milliseconds between update of signal/peakhold meters.
        private const int meterDecayPeriod = 300;

        // DecayTimeout milliseconds before a meter is forcibly brought to zero.
        private const int forceMeterZeroTimeout = 300;

        // DecayTimeout milliseconds before a peakhold meter is forcibly brought to zero.
        private const int forcePeakHoldZeroTimeout = 1500;
        #endregion

        // Channel pressure values sent by the DAW.
        private const int overloadPressureValue = 14;
        private const int clearOverloadPressureValue = 15;
        /// <summary>
        /// Levels 0 to 12 are signal values; level 13 matches none of these constants and only
        /// refreshes the channel's timestamp.
        /// </summary>
        private const int maxSignalPressureValue = 12;

        // Timer to Manage the mcu decay timer of the mcu meters.
        private readonly Timer updateMeterDecayTimer;

        private readonly McuProtocolHandler mcuProtocolHandler;

        // Studio One also needs the signal meter driven to its maximum when an overload is reported.
        private readonly bool mcuDawHasDuplicateMidiMessageIssue;

        // Toggle to show/hide Peak hold lights.
        public bool DisplayPeakHolds { get; }

        // Set once the handler has been disposed.
        private bool m_Disposed;

        // Thread safety lock.
        private readonly object syncRoot = new object();

        // Per-channel meter state.
        private readonly MeterDecay[] m_MeterState = new MeterDecay[8];

        private static readonly SeverityTraceSource trace = new SeverityTraceSource(nameof(McuMetersHandler), SourceLevels.Error);

        /// <summary>
        /// All eight MeterDecay slots start at zero with zero timestamps. The decay timer is
        /// created parked, with an int.MaxValue due time and period, until a signal change restarts
        /// it.
        /// </summary>
        public McuMetersHandler(McuProtocolHandler handler, bool displayPeakHolds = true)
        {
            DisplayPeakHolds = displayPeakHolds;
            mcuProtocolHandler = handler;
            // True only for DawType.StudioOne; in that case an overload also pushes the signal to
            // 12.
            mcuDawHasDuplicateMidiMessageIssue = mcuProtocolHandler.DawType == DawType.StudioOne; // Studio One only.

            // Create the decay timer, but hold it off until we need it.
            updateMeterDecayTimer = new Timer(UpdateMeterDecay, null, int.MaxValue, int.MaxValue);

            for (var i = 0; i < m_MeterState.Length; i++)
            {
                m_MeterState[i] = new MeterDecay();
            }
        }

        public void McuChannelPressureChange(int pressureValue)
        {
            lock (syncRoot)
            {
                var now = EnvironmentEx.TickCount64;
                // Bits 4 to 6 give the channel, always 0 to 7, so it fits m_MeterState, and the
                // low nibble gives the level. For example, 0x3C is channel 3 at level 12, 0x2E is
                // channel 2 with overload, and 0x1F is channel 1 with overload cleared.
                var channel = (pressureValue & 0x70) >> 4;
                var value = (pressureValue & 0x0F);
                if (trace.Switch.ShouldTrace(TraceEventType.Information))
                {
                    trace.TraceEvent(TraceEventType.Information, 0, "McuChannelPressureChange called with ch={0:x} {1:x}", channel, value);
                }

                bool? overload = null;
                int? signalValue = null;

                if (value == overloadPressureValue)
                {
                    overload = true;
                    // The forced 12 then goes through the same change check as a normal level.
                    if (mcuDawHasDuplicateMidiMessageIssue)
                    {
                        signalValue = maxSignalPressureValue;
                    }
                }
                else if (value == clearOverloadPressureValue)
                {
                    overload = false;
                }
                else if (value <= maxSignalPressureValue)
                {
                    signalValue = value;
                }
                // Stamped for every message, including overload, clear and level 13, which holds
                // off decay even when the level does not change.
                m_MeterState[channel].LastSignalUpdateTicks = now;
                // Only update if the value has changed.
                if (signalValue != null && signalValue != m_MeterState[channel].CurrentSignalValue)
                {
                    // Peak hold only rises here; it is lowered only when the decay callback clears
                    // it 1500 ms after it was last raised.
                    if (DisplayPeakHolds && signalValue > m_MeterState[channel].CurrentPeakHoldValue)
                    {
                        m_MeterState[channel].CurrentPeakHoldValue = signalValue.Value;
                        m_MeterState[channel].LastPeakHoldUpdateTicks = now;
                        mcuProtocolHandler.InvokeActionHandler(DawControlMessage.MeterPeakHoldLeft, channel, new IntDawControlValue(m_MeterState[channel].CurrentPeakHoldValue));
                    }

                    if (trace.Switch.ShouldTrace(TraceEventType.Information))
                    {
                        trace.TraceEvent(TraceEventType.Information, 0, "Setting signal on meter {0} to new value {1}.", channel, signalValue.Value);
                    }
                    m_MeterState[channel].CurrentSignalValue = signalValue.Value;
                    mcuProtocolHandler.InvokeActionHandler(DawControlMessage.MetersLeft, channel, new IntDawControlValue(m_MeterState[channel].CurrentSignalValue));

                    // A due time of 0 runs the callback at once and then every 300 ms, restarting
                    // the schedule on each change.
                    updateMeterDecayTimer.Change(0, meterDecayPeriod);
                }

                // Overload state is forwarded on every overload or clear message, even when it
                // repeats.
                if (overload != null)
                {
                    mcuProtocolHandler.InvokeActionHandler(DawControlMessage.MeterOverloadLeft, channel, new BoolDawControlValue(overload.Value));
                }
            }
        }

        // Callback to update the meters to decay the signal.
        private void UpdateMeterDecay(object unused)
        {
            try
            {
                MidiHandler midiHandler = mcuProtocolHandler.MidiHandler;
                // Checked before taking the lock; returning here still runs the finally block,
                // which clears the debug name.
                if (m_Disposed || LifetimeManagement.ApplicationHasBegunShuttingDown || midiHandler == null)
                    return;

                ThreadManager.AddAndSetDebugName($"MCU UpdateMeterDecay Port {midiHandler.MidiPort.Index}");

                lock (syncRoot)
                {
                    var now = EnvironmentEx.TickCount64;
                    bool hasValue = false;
                    for (var i = 0; i < m_MeterState.Length; i++)
                    {
                        // HasValue is read before this tick's changes, so a channel that reaches
                        // zero now keeps the timer running for one more tick.
                        bool hasValueChannel = m_MeterState[i].HasValue;
                        if (hasValueChannel)
                        {
                            // One step per tick once more than 300 ms have passed without a
                            // message, so a level of 12 needs twelve ticks, about 3.6 s, to reach
                            // zero once decay starts.
                            if (m_MeterState[i].CurrentSignalValue > 0 && now - m_MeterState[i].LastSignalUpdateTicks > forceMeterZeroTimeout)
                            {
                                --m_MeterState[i].CurrentSignalValue;
                                mcuProtocolHandler.InvokeActionHandler(DawControlMessage.MetersLeft, i, new IntDawControlValue(m_MeterState[i].CurrentSignalValue));
                            }
                            // Clears the peak hold 1500 ms after it was last raised; while the
                            // channel still has a signal, 0 is sent again on each later tick.
                            if (DisplayPeakHolds && now - m_MeterState[i].LastPeakHoldUpdateTicks > forcePeakHoldZeroTimeout)
                            {
                                m_MeterState[i].CurrentPeakHoldValue = 0;
                                mcuProtocolHandler.InvokeActionHandler(DawControlMessage.MeterPeakHoldLeft, i, new IntDawControlValue(m_MeterState[i].CurrentPeakHoldValue));
                            }
                        }

                        hasValue |= hasValueChannel;
                    }

                    if (!hasValue)
                    {
                        // No channel held a value at the start of this pass, so the timer is
                        // parked until the next signal change.
                        updateMeterDecayTimer.Change(int.MaxValue, int.MaxValue);
                    }

                }
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Unhandled exception in UpdateMeterDecay callback: {0}", ex);
                // Errors are always traced, but they are rethrown only when
                // ProcessUtil.UnhandledExceptionsTerminateProcess is set.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>Internal class to record the state of the meters so we can do our own decay timing.</summary>
        private class MeterDecay
        {
            public int CurrentPeakHoldValue { get; set; }
            public int CurrentSignalValue { get; set; }
            public ulong LastSignalUpdateTicks { get; set; }
            public ulong LastPeakHoldUpdateTicks { get; set; }

            /// <summary>
            /// Controls timer shutdown: a channel counts as active while either its signal or its
            /// peak hold is above zero.
            /// </summary>
            public bool HasValue => CurrentSignalValue > 0 || CurrentPeakHoldValue > 0;

            public override string ToString()
            {
                return $"sig={CurrentSignalValue} peak={CurrentPeakHoldValue} sigticks={LastSignalUpdateTicks} phticks={LastPeakHoldUpdateTicks}";
            }
        }

        /// <summary>
        /// The public setter lets callers set the flag directly; setting it true makes the decay
        /// callback return early without disposing the timer.
        /// </summary>
        public bool Disposed
        {
            get { return m_Disposed; }
            set { m_Disposed = value; }
        }

        /// <summary>Implement IDisposable.</summary>
        public void Dispose()
        {
            Dispose(true);
            // ReSharper disable once GCSuppressFinalizeForTypeWithoutDestructor
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer is disposed under the same lock the callback uses, and only then is
                // the flag set that makes later callbacks return early.
                lock (syncRoot)
                {
                    // Dispose mcu decay timer object first.
                    updateMeterDecayTimer.Dispose();
                }
                m_Disposed = true;
            }
        }
    }
}
