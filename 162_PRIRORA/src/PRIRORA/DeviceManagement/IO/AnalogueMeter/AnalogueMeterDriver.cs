using System;
using System.Diagnostics;
using PRIRORA.DeviceManagement.IO.AnalogueMeter;

namespace PRIRORA.DeviceManagement.IO.AnalogueMeter
{
    /// <summary>
    /// A serial driver to provide output to an analogue meter.
    /// </summary>
    public class AnalogueMeterDriver : TileMeterDriver, IHasMeterRangeInfo
    {
        // The meter we drive.
        private readonly AnalogueMeter m_analogueMeter;
        /// <summary>
        /// The stored range values are only reported through the properties below and are not used
        /// when scaling levels.
        /// </summary>
        private readonly double m_minMeteredB;
        private readonly double m_maxMeteredB;
        private readonly double m_initialDigitalMeterLevel;

        /// <summary>
        /// Constructs a meter driver for a tile.
        /// </summary>
        /// <param name="analogueMeter">The analogue meter to drive.</param>
        /// <param name="minMeterdB">The lowest meter level in dB.</param>
        /// <param name="maxMeterdB">The highest meter level in dB.</param>
        /// <param name="initialMeterdB">The initial meter level in dB.</param>
        public AnalogueMeterDriver(AnalogueMeter analogueMeter,
            double minMeterdB, double maxMeterdB, double initialMeterdB)
        {
            m_analogueMeter = analogueMeter;
            m_minMeteredB = minMeterdB;
            m_maxMeteredB = maxMeterdB;
            m_initialDigitalMeterLevel = initialMeterdB;
        }

        #region ImeterDriver Members

        /// <summary>
        /// The lowest value that the input can provide.
        /// </summary>
        public double MinMeterdB
        {
            get
            {
                return m_minMeteredB;
            }
        }

        /// <summary>
        /// The highest value that the input can provide.
        /// </summary>
        public double MaxMeterdB
        {
            get
            {
                return m_maxMeteredB;
            }
        }

        /// <summary>
        /// The initial meter level when the meter is turned on.
        /// </summary>
        public double InitialMeterdB
        {
            get
            {
                return m_initialDigitalMeterLevel;
            }
        }

        /// <summary>
        /// Turns off test meter.
        /// </summary>
        public override void TurnOff()
        {
            // Only the needle is zeroed; the backlight keeps its current brightness.
            m_analogueMeter.MeterValue = 0;
        }

        /// <summary>
        /// Sends the correct amount of data to make the meter show the correct
        /// level.
        /// </summary>
        public override void SendLevel(double level)
        {
            // Levels are expected as non-positive dB, ten meter units per dB. For example, -12 dB
            // gives 120, 0 dB gives 0 and -22 dB gives 220. Any positive level goes negative and
            // is clamped to 0.
            double analogueMeterValue = -1.0 * level * 10.0;

            // Range check the meter value
            if (analogueMeterValue > AnalogueMeter.MaxMeterValue)
            {
                analogueMeterValue = AnalogueMeter.MaxMeterValue;
                // Out-of-range levels are clamped and still sent; they are only traced at Verbose
                // level.
                s_trace.TraceEvent(TraceEventType.Verbose, "SendLevel given invalid level {0}", level);
            }
            else if (analogueMeterValue < 0.0)
            {
                analogueMeterValue = 0.0;
                s_trace.TraceEvent(TraceEventType.Verbose, "SendLevel given invalid level {0}", level);
            }

            m_analogueMeter.MeterValue = analogueMeterValue;
        }

        /// <summary>
        /// Sends the correct amount of data to make the meter show the correct
        /// level. Peak and overload are not shown on an analogue meter.
        /// </summary>
        public override void SendLevel(double level, double peakLevel, bool overload)
        {
            SendLevel(level);
        }

        /// <summary>
        /// Displays fraction lit in test mode.
        /// </summary>
        public override void DisplayTestModeFraction(double fractionLit)
        {
            // For example, a fraction of 0.5 gives 110. Values outside [0,1] are stored as they
            // are and clamped only when the message is built.
            m_analogueMeter.MeterValue = fractionLit * AnalogueMeter.MaxMeterValue;
        }

        #endregion

        /// <summary>
        /// This passes the brightness straight through so the backlight control can dim the meter
        /// without holding the meter itself.
        /// </summary>
        public double MeterBrightnessFraction { get { return m_analogueMeter.MeterBrightnessFraction; } set { m_analogueMeter.MeterBrightnessFraction = value; } }
    }
}
