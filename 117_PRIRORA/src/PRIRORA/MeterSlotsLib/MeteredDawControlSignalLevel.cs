/*
 * Turns meter entries carrying lit-segment counts into the highest signal segment, the highest
 * peak segment and an overload flag for a segment display. Refresh delegates to ProcessMeterSlots
 * and copies its three outputs into the properties without looking at its validity result. The
 * properties therefore take whatever was gathered, including zeros and no overload when MeterInfo
 * is null.
 */
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Provide level updater values for DAW control plugin signal segment and peak segment displays.
    /// </summary>
    public class MeteredDawControlSignalLevel
    {
        /// <summary>
        /// Segment counts start at zero with overload off, matching what ProcessMeterSlots reports
        /// when nothing valid is read.
        /// </summary>
        private const int DefaultSignalSegment = 0;
        private const int DefaultPeakSegment = 0;
        private const bool DefaultIsOverloaded = false;

        private int _signalSegment;
        private int _peakSegment;
        private bool _isOverloaded = DefaultIsOverloaded;
        private SingleMeterBarInfo _meterInfo = null;

        public MeteredDawControlSignalLevel()
        {
            SignalSegment = DefaultSignalSegment;
            PeakSegment = DefaultPeakSegment;
            IsOverloaded = DefaultIsOverloaded;
        }

        public int SignalSegment
        {
            get { return _signalSegment; }
            private set { _signalSegment = value; }
        }

        public int PeakSegment
        {
            get { return _peakSegment; }
            private set { _peakSegment = value; }
        }

        public bool IsOverloaded
        {
            get { return _isOverloaded; }
            private set { _isOverloaded = value; }
        }

        public SingleMeterBarInfo MeterInfo
        {
            get { return _meterInfo; }
            set { _meterInfo = value; }
        }

        public void Refresh()
        {
            int maxSlot, maxPeak;
            bool isOverload;
            ProcessMeterSlots(out maxSlot, out maxPeak, out isOverload);
            SignalSegment = maxSlot;
            PeakSegment = maxPeak;
            IsOverloaded = isOverload;
        }


        /// <summary>
        /// Determine maximum signal level by channel meter entries and whether any channel is overloaded.
        /// </summary>
        /// <param name="signal">[OUT] Maximum signal level by channel</param>
        /// <param name="peak">[OUT] Maximum peak signal level by channel</param>
        /// <param name="overload">[OUT] Whether any channel is marked overloaded</param>
        /// <returns>true if all entries were processed successfully</returns>
        private bool ProcessMeterSlots(out int signal, out int peak, out bool overload)
        {
            // The maxima start at 0, so a negative segment count never lowers the result and the
            // outputs are at least 0.
            var maxSlot = 0;
            var maxPeak = 0;
            var isOverload = false;

            var valid = true;

            var meterInfo = MeterInfo;
            if (meterInfo == null)
                valid = false;
            else
            {
                foreach (var entry in meterInfo.MeterEntries)
                {
                    // Only the NumberOfLitSegments format is handled. Any other entry is reported
                    // through PriroraAssert, marks the pass invalid and contributes nothing, while
                    // the loop carries on with the remaining entries.
                    if (MeterSlots.GetSignalFormat(entry) != SignalFormat.NumberOfLitSegments)
                    {
                        PriroraAssert.Assert(false, "MeteredDawControlSignalLevel.ProcessMeterSlots given unsupported meter signal format " + MeterSlots.GetSignalFormat(entry));
                        valid = false;
                    }
                    else
                    {
                        var packedValue = MeterSlots.GetRawPeakOverloadValue(entry);
                        // A null packed value, like a NaN level further down, marks the pass
                        // invalid and skips the entry, including its overload bit.
                        if (packedValue != null)
                        {
                            double level = packedValue.Value.Level;
                            double peakLevel = packedValue.Value.Peak;
                            bool entryOverload = packedValue.Value.IsOverload;
                           if (!double.IsNaN(level))
                            {
                                // Convert.ToInt32 rounds to the nearest integer with ties to even,
                                // so a level of 2.5 counts as 2 and 3.5 as 4. A value outside the
                                // int range, or a NaN peak, throws OverflowException.
                                try
                                {
                                    maxSlot = System.Math.Max(maxSlot, System.Convert.ToInt32(level));
                                    maxPeak = System.Math.Max(maxPeak, System.Convert.ToInt32(peakLevel));
                                }
                                catch (System.OverflowException)
                                {
                                    // If the peak conversion throws, the level maximum updated
                                    // just before it stays in place, and the entry's overload bit
                                    // is still merged below.
                                    valid = false;
                                    PriroraAssert.Assert(false, "MeteredDawControlSignalLevel.ProcessMeterSlots: OverflowException processing " + packedValue);
                                }
                                isOverload = isOverload || entryOverload;
                            }
                            else
                                valid = false;
                        }
                        else
                            valid = false;
                    }
                }
            }

            // All three outputs are assigned on every path, whether or not the pass was valid.
            signal = maxSlot;
            peak = maxPeak;
            overload = isOverload;
            return valid;
        }
    }
}
