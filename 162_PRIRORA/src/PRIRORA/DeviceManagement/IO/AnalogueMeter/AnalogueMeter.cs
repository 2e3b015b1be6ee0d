using System;
using System.Diagnostics;
using System.Timers;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.DeviceManagement.IO.AnalogueMeter
{
    /// <summary>
    /// Output driving an analogue meter and its backlight.
    /// </summary>
    public class AnalogueMeter : TileOutput
    {
        /// <summary>
        /// Hardware maps 0 to the lowest segment of the analogue meter and 220 to the highest.
        /// By writing a meter level that is out of the range [0,220] the meter value will be clamped to 0 or 220.
        /// </summary>
        public const double MaxMeterValue = 220.0;

        /// <summary>
        /// Maximum brightness in test mode.
        /// </summary>
        public const int MaxBrightness = 255;

        /// <summary>
        /// Maximum brightness when in normal mode (not test mode)
        /// </summary>
        public const int MaxNormalBrightness = 50;
        
        // The most recently set value of the meter (normal mode)
        private double m_meterValue;

        // Current backlight brightness as a fraction of the maximum brightness.
        private double m_backlightBrightness;

        // Interval in milliseconds at which the meter value is re-sent in test mode.
        private const int ValueReplayIntervalMs = 75;

        // Message id of the meter backlight message.
        private const byte MeterBacklightMessageId = 92;

        // Message id of the meter value message.
        private const byte MeterValueMessageId = 91;

        // Whether the meter is in test mode.
        private bool m_inTestMode;

        #region static

        // Single trace source for whole class because there may be multiple instances of this class.
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AnalogueMeter", SourceLevels.Information);

        // This is used to repeatedly send value messages.
        private static readonly Timer s_valueReplayTimer = new Timer(ValueReplayIntervalMs);

        #endregion

        #region constructor

        /// <summary>
        /// Constructs meter.
        /// </summary>
        public AnalogueMeter(PriroraDevice tile, int num)
            : base(tile, num)
        {
            m_meterValue = 0.0;
            m_backlightBrightness = 0.0;
            // The replay timer is static and shared by every meter, so each instance subscribes
            // here and a timer enabled by one meter re-sends the value of every meter.
            s_valueReplayTimer.Elapsed += OnValueReplayTimerElapsed;
        }
        #endregion

        #region timer handling

        /// <summary>
        /// Timer callback method.
        /// </summary>
        private void OnValueReplayTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The handler runs on a timer thread, so exceptions are caught and traced as warnings
            // rather than escaping from the callback.
            try
            {
                ThreadManager.AddAndSetDebugName("ResendValueTimerElapsed_Elapsed");
                
                // Re-send the same value we last sent.
                ResendMeterValue();
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format("ResendValueTimerElapsed threw exception {0}", ex));
            }
        }

        /// <summary>
        /// Called implicitly by AssignerLib when device is reconnected.
        /// </summary>
        public override void Resend()
        {
            // Holding the lock keeps a reconnection resend from interleaving with a setter
            // updating the stored value or brightness.
            lock (m_lockObject)
            {
                SendMeterValueMessage();
                SendBacklightMessage();
            }
        }

        /// <summary>
        /// Switches the meter between normal and test mode.
        /// In test mode the backlight may use the full brightness range and the last meter value
        /// is re-sent repeatedly by the value replay timer.
        /// </summary>
        public void SetTestMode(bool inTestMode)
        {
            // The flag must be set before the backlight is sent because SendBacklightMessage reads
            // it to choose the brightness scale.
            m_inTestMode = inTestMode;

            // Setting the meter to test mode enables repeated value messages, otherwise stop it from sending them.
            s_valueReplayTimer.Enabled = inTestMode;

            // The brightness scaling depends on the mode, so re-send the backlight.
            SendBacklightMessage();
        }

        /// <summary>
        /// The overall fraction of the backlight illumination.
        /// </summary>
        public double MeterBrightnessFraction
        {
            get
            {
                return m_backlightBrightness;
            }
            set
            {
                lock (m_lockObject)
                {
                    // An unchanged brightness sends no message, so repeated identical writes cause
                    // no serial traffic.
                    if (value != m_backlightBrightness)
                    {
                        m_backlightBrightness = value;
                        SendBacklightMessage();
                    }
                }
            }
        }

        /// <summary>
        /// Setting the value sends it to the meter.
        /// The lock keeps the setter consistent with the value replay timer.
        /// </summary>
        public double MeterValue
        {
            get
            {
                return m_meterValue;
            }
            set
            {
                lock (m_lockObject)
                {
                    m_meterValue = value;
                    SendMeterValueMessage();
                }
            }
        }

        /// <summary>
        /// Resend whatever meter value we last sent.
        /// </summary>
        public void ResendMeterValue()
        {
            SendMeterValueMessage();
        }
        #endregion

        #region message sending

        private void SendBacklightMessage()
        {
            // Determine max brightness based on test mode.
            double maxTestModeBrightness = m_inTestMode ? MaxBrightness : MaxNormalBrightness;
            // The fraction is scaled by 50 in normal mode and 255 in test mode, then clamped to a
            // byte. For example, 0.5 gives 25 normally and 127.5 in test mode, which
            // Convert.ToByte rounds to 128. In normal mode, fractions above 1 still raise the
            // output until the 255 clamp.
            byte backlightBrightnessByte =
                Convert.ToByte(RangeLimitHelper.RangeLimit(m_backlightBrightness * maxTestModeBrightness, 0.0, 255.0));
            
            TxMessage setMeterBackLightMessage = TxMessage.Allocate(MeterBacklightMessageId);
            setMeterBackLightMessage.AddByte((byte)m_num);
            setMeterBackLightMessage.AddByte(backlightBrightnessByte);
            setMeterBackLightMessage.End();
            // Each message is queued under a key derived from its message id and this meter's
            // number.
            m_tile.QueueForSend(GetMessageKey(MeterBacklightMessageId), setMeterBackLightMessage, false);
        }

        private void SendMeterValueMessage()
        {
            // The stored value is kept unclamped; only the sent byte is limited to [0,220]. For
            // example, 300 sends 220 and -5 sends 0.
            byte meterBrightnessByte = Convert.ToByte(RangeLimitHelper.RangeLimit(m_meterValue, 0, MaxMeterValue));
            TxMessage setMeterValueMessage = TxMessage.Allocate(MeterValueMessageId);
            setMeterValueMessage.AddByte((byte)m_num);
            setMeterValueMessage.AddByte(meterBrightnessByte);
            setMeterValueMessage.End();
            m_tile.QueueForSend(GetMessageKey(MeterValueMessageId), setMeterValueMessage, false);
        }

        #endregion
    }
}
