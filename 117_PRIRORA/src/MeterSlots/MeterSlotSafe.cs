/*
 * Holds one meter slot's current value, its peak-hold value and an overload flag, which start as
 * NaN, NaN and false. Writes to the slot value are dropped while ManuallyUpdatedFields includes
 * SlotVal, but OnSlotValChanged still runs on every write. The static hold-duration properties
 * turn the shared MeterSettings durations into Stopwatch tick counts, and map the settings'
 * infinity markers to a very long hold.
 */
using System;
using PRIRORA.NetworkTypes;

namespace MeterSlots
{
    internal class MeterSlotSafe
    {
        private PRIRORA.MeterSlotsLib.ManuallyUpdatedFields _manuallyUpdatedFields;
        public PRIRORA.MeterSlotsLib.ManuallyUpdatedFields ManuallyUpdatedFields
        {
            get => _manuallyUpdatedFields;
            set => _manuallyUpdatedFields = value;
        }
        /// <summary>
        /// NaN marks a slot with no valid reading; Reset writes it back through the SlotVal setter.
        /// </summary>
        public const double WhenThingsGoWrong = double.NaN;
        private double _val = WhenThingsGoWrong;
        private const double _peak = double.NaN;
        public double SlotVal
        {
            get => _val;
            internal set
            {
                if (!ManuallyUpdatedFields.HasFlag(PRIRORA.MeterSlotsLib.ManuallyUpdatedFields.SlotVal))
                {
                    _val = value;
                }
                // Runs even when the write was ignored, so a manually held slot still notifies
                // subclasses.
                OnSlotValChanged();
            }
        }
        public double PeakHoldVal
        {
            get => _max;
            internal set => _max = value;
        }

        /// <summary>
        /// 11 is what MeterSettings stores when a peak hold above its maximum of 10 is requested,
        /// so it means hold without limit.
        /// </summary>
        protected static bool UseMaxPeakHold => PRIRORA.UtilsLib.Singleton<PRIRORA.MeterSlotsLib.MeterSettings>.Instance.PeakHoldDuration == 11;
        /// <summary>
        /// Ticks are the setting times Stopwatch.Frequency, so a setting of 1 gives Frequency
        /// ticks. The infinity case uses Int32.MaxValue instead, and the conditional's double type
        /// keeps the product a double.
        /// </summary>
        protected static double PeakHoldDuration => System.Diagnostics.Stopwatch.Frequency * (UseMaxPeakHold ? Int32.MaxValue : PRIRORA.UtilsLib.Singleton<PRIRORA.MeterSlotsLib.MeterSettings>.Instance.PeakHoldDuration);

        private const bool _overloadFalse = false;
        private bool _overload = _overloadFalse;
        public bool Overload
        {
            get => _overload;
            internal set => _overload = value;
        }

        /// <summary>
        /// 61 is the overload infinity marker that MeterSettings stores for requests above its
        /// maximum of 60.
        /// </summary>
        protected static bool UseMaxOverloadHold =>
            PRIRORA.UtilsLib.Singleton<PRIRORA.MeterSlotsLib.MeterSettings>.Instance.OverloadHoldDuration == 61;

        protected static double OverloadHoldDuration => System.Diagnostics.Stopwatch.Frequency * (UseMaxOverloadHold ? Int32.MaxValue : PRIRORA.UtilsLib.Singleton<PRIRORA.MeterSlotsLib.MeterSettings>.Instance.OverloadHoldDuration);

        protected virtual void OnSlotValChanged()
        {
        }

        private double _max = _peak;

        public void Reset()
        {
            // Goes through the setter, so a slot flagged as manually updated keeps its value but
            // still raises OnSlotValChanged.
            SlotVal = WhenThingsGoWrong;
            PeakHoldVal = _peak;
            _overload = _overloadFalse;
        }
    }
}
