namespace PRIRORA.DeviceManagement.IO.Faders
{
    using PRIRORA.Severity;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using PRIRORA.TempestSerialProtocol;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Class to hold the logic for controlling the Fader motor via a Tile.
    /// </summary>
    public class FaderMotorEnable : TileOutput
    {
        /// <summary>
        /// Assigned in the static constructor.
        /// </summary>
        private static readonly SeverityTraceSource Ts;

        /// <summary>
        /// Message id of the fader motor enable command.
        /// </summary>
        private const byte MsgFaderMotorEnable = 29;

        /// <summary>
        /// The time interval (ms) to leave the motor active after a new message is sent.
        /// </summary>
        private const int MotorDisableInterval = 500;

        /// <summary>
        /// The time interval (ms) between sweeps of the collection of motor objects to
        /// see which motors may have been left active and need disabling.
        /// </summary>
        private const int TimerInterval = 100; 

        private bool enable;

        private long lastEnableChange;

        /// <summary>
        /// The number of Ticks in <see cref="MotorDisableInterval"/>
        /// </summary>
        private static readonly long OneSecondInTicks = (long)(MotorDisableInterval / 1000.0 * Stopwatch.Frequency);

        /// <summary>
        /// Static field initialisers, including listLockObject declared below, run before this
        /// body, so the lock object exists here.
        /// </summary>
        static FaderMotorEnable()
        {
            Ts = new SeverityTraceSource("FaderMotorEnable");
            lock(listLockObject)
            {
                motorList = new List<FaderMotorEnable>();
            }

            // Every 100 ms, the callback disables motors that have been enabled for more than 500
            // ms since their last enable.
            periodicTimer = new Timer(DisableMotorTimerCallback, null, TimerInterval, TimerInterval);
        }

        /// <summary>
        /// Constructor to create a FaderMotorEnable object for the passed in Tile and fader number.
        /// </summary>
        /// <param name="tile">The Tile to send messages to.</param>
        /// <param name="num">The Number of the fader.</param>
        public FaderMotorEnable(PriroraDevice tile, int num) :
            base(tile, num)
        {
            enable = false;

            lock(listLockObject)
            {
                motorList.Add(this);
            }
        }

        /// <summary>
        /// The Current state of the fader motor
        /// </summary>
        public bool Enable
        {
            get { return enable; }

            set
            {
                // A message is sent on every assignment, even when the value is unchanged.
                // Re-enabling also restarts the 500 ms window.
                lock(m_lockObject)
                {
                    enable = value;

                    if (enable)
                    {
                        lastEnableChange = Stopwatch.GetTimestamp();
                    }

                    TxMessage txMessage = TxMessage.Allocate(MsgFaderMotorEnable);

                    txMessage.AddByte((byte)m_num);
                    txMessage.AddBool(enable);

                    txMessage.End();

                    // The key includes the state, so enable and disable messages are queued under
                    // different keys.
                    string key = GetMessageKey(MsgFaderMotorEnable) + enable;

                    m_tile.QueueForSend(key, txMessage, false);
                }
            }
        }

        /// <summary>
        /// Resends the Fader motor state to the tile.
        /// </summary>
        public override void Resend()
        {
            lock(m_lockObject)
            {
                // Assigning to itself sends the current state again. If it is enabled, this also
                // restarts the timeout.
                Enable = enable;
            }
        }

        /// <summary>
        /// This callback is run on a separate thread at an interval <see cref="TimerInterval"/>
        /// and disables any fader motors that have been on for more than <see cref="OneSecondInTicks"/>
        /// </summary>
        /// <param name="state">Unused</param>
        private static void DisableMotorTimerCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("MotorDisableTimerCallback");

                lock(listLockObject)
                {
                    // The setter takes each motor's own lock while the list lock is held, so the
                    // list lock is always taken first.
                    foreach (FaderMotorEnable faderMotorEnable in motorList)
                    {
                        if (faderMotorEnable.enable)
                        {
                            if (Stopwatch.GetTimestamp() - faderMotorEnable.lastEnableChange > OneSecondInTicks)
                            {
                                faderMotorEnable.Enable = false;
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Ts.TraceEvent(TraceEventType.Error, 0, "Unhandled exception in fader motor disable callback: {0}", ex);

                // Rethrowing on a timer thread terminates the process. Otherwise the error is
                // logged and the timer keeps running.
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

        private static readonly object listLockObject = new object();
        private static readonly List<FaderMotorEnable> motorList;
        private static readonly Timer periodicTimer;
    }
}
