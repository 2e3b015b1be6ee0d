/*
 * Compares the loudest reading of a meter against a decibel threshold, working in linear
 * amplitude. The threshold is converted to linear once, when it is set. Refresh scans the assigned
 * meter's entries, converts any logarithmic reading to linear and keeps the largest as the current
 * level. The four comparison properties read that stored level, so they reflect the meter only as
 * of the last Refresh, and Reset drops the level back to zero.
 */
using System;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// A decibel threshold that compares true when level is over the threshold value set.
    /// Threshold input value is in decibels; level input is a value received in
    /// decibels from a meter.
    /// </summary>
    public class MeteredThresholdLevel
    {
        /// <summary>
        /// Linear zero, which is also the floor of the level, so readings below zero never lower
        /// it.
        /// </summary>
        private const double UnknownLevel = 0;

        private SingleMeterBarInfo _meterInfo = null;
        private double _level;
        /// <summary>
        /// Cached linear form of _thresholdDb, so the two must be updated together.
        /// </summary>
        private double _linearThreshold;
        private double _thresholdDb;

        public MeteredThresholdLevel(double thresholdDb)
        {
            _thresholdDb = thresholdDb;
            _linearThreshold = DecibelsToLinear(thresholdDb);
        }
        
        public SingleMeterBarInfo MeterInfo
        {
            get { return _meterInfo; }
            set { _meterInfo = value; }
        }

        public double ThresholdDb
        {
            get { return _thresholdDb; }
            set
            {
                // Skips recomputing the linear value when the same threshold is set again.
                if (!_thresholdDb.Equals(value))
                {
                    _thresholdDb = value;
                    _linearThreshold = DecibelsToLinear(_thresholdDb);
                }
            }
        }

        public bool LevelIsOverThreshold
        {
            get { return _level > _linearThreshold; }
        }

        public bool LevelIsAtOrOverThreshold
        {
            get { return _level >= _linearThreshold; }
        }

        public bool LevelIsUnderThreshold
        {
            get { return _level < _linearThreshold; }
        }

        public bool LevelIsAtOrUnderThreshold
        {
            get { return _level <= _linearThreshold; }
        }

        /// <exception cref="NotSupportedException">Meter's signal format is not handled</exception>
        public void Refresh()
        {
            // With no meter or no entries the level stays 0, which is under any finite threshold.
            double max = UnknownLevel;

            var meterInfo = MeterInfo;
            if (meterInfo != null)
            {
                foreach (MeterEntry entry in meterInfo.MeterEntries)
                {
                    double newLevel = MeterSlots.GetRawMeterValue(entry);

                    switch (MeterSlots.GetSignalFormat(entry))
                    {
                        case SignalFormat.Linear:
                            // No conversion needed
                            break;

                        case SignalFormat.Logarithmic:
                            newLevel = DecibelsToLinear(newLevel);
                            break;

                        default:
                            // Thrown before _level is assigned, so the previous level is kept.
                            throw new NotSupportedException("Unsupported meter signal format");
                    }

                    // NaN is replaced after conversion, so it reads linear 0 in either format.
                    if (double.IsNaN(newLevel))
                        newLevel = UnknownLevel;

                    max = Math.Max(max, newLevel);
                }
            }

            _level = max;
        }

        public void Reset()
        {
            _level = UnknownLevel;
        }

        private double DecibelsToLinear(double decibelInput)
        {
            // Amplitude conversion, 10 to the power dB/20: 0 dB gives 1, -20 dB gives 0.1, and 6
            // dB gives about 1.995.
            return Math.Pow(10.0, 0.05 * decibelInput);
        }
    }
}
