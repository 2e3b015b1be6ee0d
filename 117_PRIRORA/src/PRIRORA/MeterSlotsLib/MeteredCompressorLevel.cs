/*
 * Reports compressor gain reduction as the lowest decibel level across a meter's entries, plus a
 * fill proportion derived from it for the chosen display type. Refresh converts each linear
 * reading to decibels and keeps the minimum. Reset and the constructor restore the initial value
 * given at construction.
 */
using System;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// A level meter updater for metering gain reduction to be displayed on a compressor plugin.
    /// </summary>
    public class MeteredCompressorLevel
    {
        private readonly double _mimUnknownValue;
        private double _decibelLevel;
        private MeterDisplayType _displayType;
        private SingleMeterBarInfo _meterInfo = null;

        public MeteredCompressorLevel(double initValueDecibels, MeterDisplayType displayType)
        {
            _mimUnknownValue = initValueDecibels;
            DisplayType = displayType;
            Reset();
        }

        public double DecibelLevel
        {
            get { return _decibelLevel; }
            private set { _decibelLevel = value; }
        }

        public MeterDisplayType DisplayType
        {
            get { return _displayType; }
            set { _displayType = value; }
        }

        public SingleMeterBarInfo MeterInfo
        {
            get { return _meterInfo; }
            set { _meterInfo = value; }
        }

        public double MeterFillProportion
        {
            get { return MeterTableScale.GetMeterFill(DecibelLevel, DisplayType); }
        }

        public void Refresh()
        {
            // The initial value takes part in the minimum, so the result never exceeds it. With no
            // MeterInfo or no entries, the level stays at that value.
            double min = _mimUnknownValue; // Used to find the minimum of all channels

            if (MeterInfo != null)
            {
                foreach (MeterEntry entry in MeterInfo.MeterEntries)
                {
                    double newLevel = MeterSlots.GetRawMeterValue(entry);
                    double newLevelDecibels;

                    // A reading that is NaN, zero or negative has no logarithm, so it counts as
                    // the initial value. For example, 0.5 gives 20·log10(0.5) ≈ -6.02 dB and 0.25
                    // gives ≈ -12.04 dB, so with an initial 0 dB the stored level is -12.04.
                    if (double.IsNaN(newLevel) || newLevel <= 0f)
                        newLevelDecibels = _mimUnknownValue;
                    else
                        newLevelDecibels = 20 * Math.Log10(newLevel);

                    min = Math.Min(min, newLevelDecibels);
                }
            }

            DecibelLevel = min;
        }

        public void Reset()
        {
            DecibelLevel = _mimUnknownValue;
        }
    }
}
