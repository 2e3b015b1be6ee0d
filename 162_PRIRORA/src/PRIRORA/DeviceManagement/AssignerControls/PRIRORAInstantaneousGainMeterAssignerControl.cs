/*
 * Drives single-bar tile meters from gain readings of one or more meter entries, collapsing them
 * into one dB level. InstantaneousGainMeterAssignerControl converts each entry's raw value to dB,
 * or takes it as dB when ValuesAlreadydB is set, and combines the usable readings by maximum or
 * minimum as chosen at construction; the four small subclasses only fix that choice.
 * GateMeterAssignerControl follows the same path but always takes the minimum. In both, invalid
 * output, missing bar info or no usable reading turns the meter off instead of sending a level.
 */
using System;

using PRIRORA.DisplayUtils.Meters;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public abstract class InstantaneousGainMeterAssignerControl : MeterAssignerControl
    {
        /// <summary>
        /// Chooses how several usable dB readings fold into one level: Max keeps the highest and
        /// Min the lowest; UpdateLevel handles any value other than Max as Min.
        /// </summary>
        public enum CombineAs
        {
            Max,
            Min
        }

        /// <summary>
        /// Only the single driver goes to the base, so this control reads bar info and drives the
        /// meter at leg index 0.
        /// </summary>
        protected InstantaneousGainMeterAssignerControl(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            IHasMeterRangeInfo meterRangeInfo,
            TileMeterDriver meterDriver,
            CombineAs combineAs)
            : base(name, regularity, regular, index, meterDriver)
        {
            m_combineAs = combineAs;
        }

        private TileMeterDriver MeterDriver => m_meterDrivers[0];

        private readonly CombineAs m_combineAs;
        /// <summary>
        /// The dB used for a linear reading of exactly zero, where 20·log10 would give negative
        /// infinity.
        /// </summary>
        private const double MinAttenuation = -1000.0;

        public override void UpdateLevel()
        {
            var meterBarInfo = m_meterBarInfos[0];
            // Any missing piece, an empty entry list or an output whose validity is not Okay
            // blanks the meter.
            if (meterBarInfo == null || meterBarInfo.MeterEntries == null || meterBarInfo.MeterEntries.Count == 0 ||
                m_outputValidity != OutputValidity.Okay)
            {
                MeterDriver.TurnOff();
                return;
            }

            // Stays null until the first usable reading, so that reading is taken as-is and later
            // ones are combined with it.
            double? attenuation = null;
            foreach (var meterEntry in meterBarInfo.MeterEntries)
            {
                var raw = MeterSlotsLib.MeterSlots.GetRawMeterValue(meterEntry);
                double? dB = null;
                // NaN readings are skipped. In linear mode a negative reading is also skipped,
                // zero becomes MinAttenuation, and a positive reading becomes 20·log10: 0.5 gives
                // about -6.02 dB and 1.0 gives 0 dB. Readings already in dB pass through
                // unchanged.
                if (!double.IsNaN(raw))
                {
                    if (!ValuesAlreadydB)
                    {
                        if (raw >= 0)
                        {
                            dB = (raw > 0 ? 20 * Math.Log10(raw) : MinAttenuation);
                        }
                    }
                    else
                    {
                        dB = raw;
                    }
                }

                if (dB.HasValue)
                {
                    if (!attenuation.HasValue)
                    {
                        attenuation = dB;
                    }
                    else
                    {
                        switch (m_combineAs)
                        {
                            case CombineAs.Max:
                                attenuation = Math.Max(attenuation.Value, dB.Value);
                                break;
                            default:
                                attenuation = Math.Min(attenuation.Value, dB.Value);
                                break;
                        }
                    }
                }
            }

            // Every entry was NaN or negative, so there is no level to show.
            if (!attenuation.HasValue)
            {
                MeterDriver.TurnOff();
                return;
            }

            MeterDriver.SendLevel(attenuation.Value);
        }
    }

    /// <summary>
    /// Uses the same conversion and always combines by minimum. An empty entry list passes the
    /// first check, leaves attenuation null and turns the meter off below.
    /// </summary>
    public class GateMeterAssignerControl : MeterAssignerControl
    {
        private const double MinAttenuation = -1000.0;

        public GateMeterAssignerControl(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            IHasMeterRangeInfo meterRangeInfo,
            TileMeterDriver meterDriver)
            : base(name, regularity, regular, index, meterDriver)
        {
        }

        private TileMeterDriver MeterDriver => m_meterDrivers[0];

        public override void UpdateLevel()
        {
            var meterBarInfo = m_meterBarInfos[0];
            if (meterBarInfo == null || m_outputValidity != OutputValidity.Okay)
            {
                MeterDriver.TurnOff();
                return;
            }

            double? attenuation = null;
            foreach (var meterEntry in meterBarInfo.MeterEntries)
            {
                var raw = MeterSlotsLib.MeterSlots.GetRawMeterValue(meterEntry);
                double? dB = null;
                if (!double.IsNaN(raw))
                {
                    if (!ValuesAlreadydB)
                    {
                        // In linear mode a raw value of exactly 9 is discarded in the same way as
                        // a negative one. A zero reading becomes -1000 dB, so it always wins the
                        // minimum.
                        if (raw != 9 && raw >= 0)
                        {
                            dB = (raw > 0 ? 20 * Math.Log10(raw) : MinAttenuation);
                        }
                    }
                    else
                    {
                        dB = raw;
                    }
                }

                if (dB.HasValue)
                {
                    if (!attenuation.HasValue)
                    {
                        attenuation = dB;
                    }
                    else
                    {
                        attenuation = Math.Min(attenuation.Value, dB.Value);
                    }
                }
            }

            if (!attenuation.HasValue)
            {
                MeterDriver.TurnOff();
                return;
            }

            MeterDriver.SendLevel(attenuation.Value);
        }
    }

    /// <summary>
    /// Combines its entries by taking the highest dB.
    /// </summary>
    public class GateStatusMeterAssignerControl : InstantaneousGainMeterAssignerControl
    {
        public GateStatusMeterAssignerControl(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            IHasMeterRangeInfo meterRangeInfo,
            TileMeterDriver meterDriver)
            : base(name, regularity, regular, index, meterRangeInfo, meterDriver, InstantaneousGainMeterAssignerControl.CombineAs.Max)
        {
        }
    }

    /// <summary>
    /// Combines its entries by taking the lowest dB.
    /// </summary>
    public class CompMeterAssignerControl : InstantaneousGainMeterAssignerControl
    {
        public CompMeterAssignerControl(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            IHasMeterRangeInfo meterRangeInfo,
            TileMeterDriver meterDriver)
            : base(name, regularity, regular, index, meterRangeInfo, meterDriver, InstantaneousGainMeterAssignerControl.CombineAs.Min)
        {
        }
    }

    /// <summary>
    /// Combines its entries by taking the lowest dB.
    /// </summary>
    public class AutoMixMeterAssignerControl : InstantaneousGainMeterAssignerControl
    {
        public AutoMixMeterAssignerControl(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            IHasMeterRangeInfo meterRangeInfo,
            TileMeterDriver meterDriver)
            : base(name, regularity, regular, index, meterRangeInfo, meterDriver, InstantaneousGainMeterAssignerControl.CombineAs.Min)
        {
        }
    }

    /// <summary>
    /// Combines its entries by taking the highest dB.
    /// </summary>
    public class AutoMixGateMeterAssignerControl : InstantaneousGainMeterAssignerControl
    {
        public AutoMixGateMeterAssignerControl(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            IHasMeterRangeInfo meterRangeInfo,
            TileMeterDriver meterDriver)
            : base(name, regularity, regular, index, meterRangeInfo, meterDriver, InstantaneousGainMeterAssignerControl.CombineAs.Max)
        {
        }
    }
}
