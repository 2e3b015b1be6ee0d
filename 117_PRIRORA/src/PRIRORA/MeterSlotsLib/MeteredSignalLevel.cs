using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.NetworkTypes;
using System;
using System.Diagnostics;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// A dynamic updated level meterer implementation, with internal use of dual representation
    /// of level: converted decibel value, and approach representation.
    /// </summary>
    public class MeteredSignalLevel
    {
        private static bool HasValidValue(double value)
        {
            return (!double.IsNaN(value) && value > 0f);
        }

        private readonly double _missingValue; // Used for uninitialized or corrupt level values
        private MeterDisplayType _displayType;
        private double _minimumValue;    // Cached minimum value (the bottom of the range for a display type)
        private double _maximumValue;    // Cached maximum value (the top of the range for a display type)
        private double _signalLevelDecibels;
        private double _peakLevelDecibels;
        private long _latestDecibelRefreshTimestamp;
        private SingleMeterBarInfo _meterInfo = null;
        private bool _isOverloaded;
        private double? _attackDeltaDb = null;
        private double? _releaseDeltaDb = null;

        public MeteredSignalLevel(double initValueDecibels)
        {
            _missingValue = initValueDecibels;
            SignalLevelDecibels = _missingValue;
            PeakLevelDecibels = _missingValue;
        }

        public double SignalLevelDecibels
        {
            get { return _signalLevelDecibels; }
            private set { _signalLevelDecibels = value; }
        }

        public double PeakLevelDecibels
        {
            get { return _peakLevelDecibels; }
            private set { _peakLevelDecibels = value; }
        }

        public SingleMeterBarInfo MeterInfo
        {
            get { return _meterInfo; }
            set { _meterInfo = value; }
        }

        public double SignalMeterFillProportion
        {
            get { return MeterTableScale.GetMeterFill(SignalLevelDecibels, _displayType); }
        }

        public double PeakMeterFillProportion
        {
            get { return MeterTableScale.GetMeterFill(PeakLevelDecibels, _displayType); }
        }

        public bool IsOverloaded
        {
            get { return _isOverloaded; }
            private set { _isOverloaded = value; }
        }

        public double? AttackDeltaDb
        {
            get { return _attackDeltaDb; }
            set { _attackDeltaDb = value; }
        }

        public double? ReleaseDeltaDb
        {
            get { return _releaseDeltaDb; }
            set { _releaseDeltaDb = value; }
        }

        public void SetMeterDisplayType(MeterDisplayType type)
        {
            _displayType = type;
            // The dB scale limits are cached as linear amplitudes for clamping; for example, -60
            // dB gives 0.001 and 0 dB gives 1.0.
            _minimumValue = Math.Pow(10.0, 0.05 * MeterTableScale.MinScaleVal(_displayType));
            _maximumValue = Math.Pow(10.0, 0.05 * MeterTableScale.MaxScaleVal(_displayType));
        }

        public void Refresh()
        {
            IsOverloaded = false;
            
            double max = _missingValue;
            double maxpeak = _missingValue;
            // With no meter set, levels stay frozen and the refresh timestamp is not advanced, so
            // the next real refresh sees one long elapsed time.
            if (!GatherLevels(ref max, ref maxpeak)) return;

            if (double.IsNaN(max) || double.IsNaN(maxpeak))
                return;

            // Get elapsed time for signal refresh animation
            var now = Stopwatch.GetTimestamp();
            // The first refresh measures from timestamp 0, so the elapsed time is large and the
            // level jumps straight to the clamped target.
            var elapsedSeconds = (double)(now - _latestDecibelRefreshTimestamp) / Stopwatch.Frequency;
            _latestDecibelRefreshTimestamp = now;
            
            double delta;
            // determine if we're attacking or releasing
            bool attacking = max >= SignalLevelDecibels;

            // get delta in units of signalLevelDecibels per sec
            delta = MeterTableScale.GetScaledDeltaDb(attacking, SignalLevelDecibels, _displayType, AttackDeltaDb, ReleaseDeltaDb);

            // compute the change
            delta *= elapsedSeconds;

            // clamp to max (min if falling) values
            delta = attacking ? Math.Min(delta, max - SignalLevelDecibels) : Math.Max(delta, max - SignalLevelDecibels);

            // update signalLevelDecibels
            SignalLevelDecibels += delta;

            // Don't let the signal peak be lower than signal
            PeakLevelDecibels = Math.Max(maxpeak, SignalLevelDecibels);
        }

        public void Reset()
        {
            // Only the signal level is reset; the peak and the overload flag keep their values
            // until the next Refresh.
            SignalLevelDecibels = _missingValue;
        }

        private bool GatherLevels(ref double maxSignal, ref double maxPeak)
        {
            var meterInfo = MeterInfo;
            if (meterInfo == null)  return false;

            foreach (var entry in meterInfo.MeterEntries)
            {
                var packedValue = MeterSlots.GetRawAndPeakMeterValue(entry);
                double newLevelDecibels;
                double newPeakLevelDecibels;

                switch (MeterSlots.GetSignalFormat(entry))
                {
                    case SignalFormat.Linear:
                        // Convert new level to DB for comparison to previous value
                        newLevelDecibels = LinearAdapter(packedValue[0]);
                        // In the linear format the peak also goes through the log conversion, but
                        // without clamping to the display range.
                        newPeakLevelDecibels = LogAdapter(packedValue[1]);
                        break;

                    case SignalFormat.Logarithmic:
                        newLevelDecibels = packedValue[0];
                        newPeakLevelDecibels = packedValue[1];
                        break;

                    default:
                        // Any other format throws out of Refresh partway through, leaving the
                        // overload flag from the entries already read.
                        throw new NotSupportedException("Unsupported meter signal format");
                }

                maxSignal = Math.Max(maxSignal, newLevelDecibels);
                maxPeak = Math.Max(maxPeak, newPeakLevelDecibels);

                // Overload is sticky within one pass, so any overloaded entry sets it; Refresh
                // clears it first.
                if (!IsOverloaded)  // Doesn't get reset until reset or refresh
                    IsOverloaded = MeterSlots.GetMeterOverload(entry);
            }
            return true;
        }

        private double LinearAdapter(double linearValue)
        {
            if (!HasValidValue(linearValue))
                return _missingValue;
            
            // Clamp to the display type's range before converting to DB
            double clampedLinValForDbConversion = RangeLimitHelper.RangeLimit(linearValue, _minimumValue, _maximumValue);

            // Convert new level to DB for comparison to previous value
            return 20 * Math.Log10(clampedLinValForDbConversion);
        }

        private double LogAdapter(double linearValue)
        {
            return HasValidValue(linearValue) ? 20 * Math.Log10(linearValue) : _missingValue;
        }
    }
}
