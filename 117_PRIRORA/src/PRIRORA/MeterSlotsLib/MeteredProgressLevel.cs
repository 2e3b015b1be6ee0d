/*
 * Reports progress as the largest reading among a meter's entries. It falls back to the value
 * given at construction when there is no meter, no entries or no usable reading. Refresh
 * recomputes the value and Reset restores the fallback.
 */
using System;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Provides a progress value taken as the maximum of the values of the entries
    /// in its meter info's array of entries.
    /// </summary>
    public class MeteredProgressLevel
    {
        private readonly double _missingValue; // Used for uninitialized or corrupt progress values
        private double _progress;
        private MeterDisplayType _displayType;
        private SingleMeterBarInfo _meterInfo = null;

        public MeteredProgressLevel(double initProgressValue)
        {
            _missingValue = initProgressValue;
            Reset();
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

        public double Progress
        {
            get { return _progress; }
        }

        public void Refresh()
        {
            // The fallback takes part in the maximum, so the result is never below it. With
            // fallback 0 and readings 0.4 and NaN, the NaN becomes 0 and Progress is 0.4.
            double maxProgress = _missingValue;

            var meterInfo = MeterInfo;

            if (meterInfo != null)
            {
                foreach (var entry in meterInfo.MeterEntries)
                {
                    double newProgress = MeterSlots.GetRawMeterValue(entry);
                    // NaN, zero and negative readings all count as missing.
                    if (double.IsNaN(newProgress) || newProgress <= 0f)
                        newProgress = _missingValue;

                    maxProgress = Math.Max(maxProgress, newProgress);
                }
            }

            _progress = maxProgress;
        }

        public void Reset()
        {
            _progress = _missingValue;
        }
    }
}
