using System;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Converts meter reading to rate of gate opening, closing, or allowing sound to pass, 
    /// passing converted values in the range [0.0, 1.0] to other objects used for animating a display.
    /// </summary>
    public class MeteredDrawmerGateTrafficLightLevel : IMeteredGateTrafficLightLevel
    {
        private const double MeterOffValue = 9;
        private const double NoSignalValue = 0;
        private const double GateMaxDb = 0;
        private const double GateMinDb = -80;

        /// <summary>
        /// Range is 80 dB; each colour band below is a fraction of it measured up from -80 dB.
        /// </summary>
        private static readonly double GateRange = Math.Abs(GateMaxDb - GateMinDb);
        private static readonly double GateRedMin = GateMinDb + GateRange * 0.22;    /*  -80 + 17.6 =  -62.4 dB */
        private static readonly double GateRedMax = GateMinDb + GateRange * 0.28;    /*  -80 + 22.4 =  -57.6 dB */
        private static readonly double GateYellowMax = GateMinDb + GateRange * 1.0;  /*  -80 + 80   =    0   dB */
        private static readonly double GateYellowMin = GateMinDb + GateRange * 0.18; /*  -80 + 14.4 =  -65.6 dB */
        private static readonly double GateGreenMax = GateMinDb + GateRange * 0.92;  /*  -80 + 73.6 =   -6.4 dB */
        private static readonly double GateGreenMin = GateMinDb + GateRange * 0.71;  /*  -80 + 56.8 =  -23.2 dB */

        private readonly double UnknownDecibelValueReplacement;

        private SingleMeterBarInfo _meterInfo = null;
        private double _decibelValue;
        private double _latestDecibelReading;

        private bool _valueHasBeenSet;

        /// <summary>
        /// Create level object with meter not yet set and value -80 (min).
        /// </summary>
        public MeteredDrawmerGateTrafficLightLevel() : this(GateMinDb)
        { }
        /// <summary>
        /// Create level object with meter not yet set and value set to specified value.
        /// </summary>
        /// <param name="initValueDecibels">Initial level value.</param>
        public MeteredDrawmerGateTrafficLightLevel(double initValueDecibels)
        {
            UnknownDecibelValueReplacement = initValueDecibels;
            Reset();
        }

        /// <summary>
        /// Used to retrieve or change the meter represented by this level bean.
        /// </summary>
        public SingleMeterBarInfo MeterInfo
        {
            get { return _meterInfo; }
            set { _meterInfo = value; }
        }

        public double ClosedLedIntensity
        {
            // Full at or below -62.4 dB and fading linearly to 0 at -57.6 dB; for example, -60 dB
            // gives 1 - 0.5 = 0.5.
            get { return 1 - Math.Min((Math.Max(GateRedMin, _decibelValue) - GateRedMin) / (GateRedMax - GateRedMin), 1); }
        }

        public double TransitionLedIntensity
        {
            // Rises from 0 at -65.6 dB to 1 at 0 dB; for example, -32.8 dB gives 0.5.
            get { return Math.Min((Math.Max(GateYellowMin, _decibelValue) - GateYellowMin) / (GateYellowMax - GateYellowMin), 1); }
        }

        public double OpenLedIntensity
        {
            // Rises from 0 at -23.2 dB to 1 at -6.4 dB and is capped at 1 above that.
            get { return Math.Min((Math.Max(GateGreenMin, _decibelValue) - GateGreenMin) / (GateGreenMax - GateGreenMin), 1); }
        }

        public bool MeterOffViaDsp
        {
            get { return (_latestDecibelReading == MeterOffValue); }
        }

        /// <summary>
        /// Collects gate-meter message and converts it to a rate of closing, opening, or nothing and
        /// stores the result for access via the corresponding properties.
        /// </summary>
        public void Refresh()
        {
            double max = double.NaN;  // Exception flag

            if (MeterInfo != null)
            {
                foreach (MeterEntry entry in MeterInfo.MeterEntries)
                {
                    var newLevel = MeterSlots.GetRawMeterValue(entry);
                    if (max.CompareTo(newLevel) < 0) // NaN-safe compare; max is always less than NaN
                        max = newLevel;
                }
            }

            if (double.IsNaN(max))
            {
                // With no readings, a gate that has already been set reads as silence (0),
                // otherwise as meter-off; silence becomes -infinity dB, which drives the closed
                // LED to 1 and the others to 0.
                if (_valueHasBeenSet)
                    max = NoSignalValue;
                else
                    max = MeterOffValue;
            }

            _latestDecibelReading = max;

            // A reading of exactly 9 is the host's meter-off marker and is not converted; log10(9)
            // would give about +19 dB.
            if (_latestDecibelReading == MeterOffValue)   // Meter turned off via DSP host, so show the initial value
                _decibelValue = UnknownDecibelValueReplacement;
            else
                _decibelValue = 20 * Math.Log10(_latestDecibelReading);
        }

        /// <summary>
        /// Set level object value back to starting value (sets to default constructor value).
        /// </summary>
        public void Reset()
        {
            _decibelValue = UnknownDecibelValueReplacement;
            // Reset also restores the meter-off reading, so MeterOffViaDsp is true until the next
            // Refresh.
            _latestDecibelReading = MeterOffValue;
        }
    }
}
