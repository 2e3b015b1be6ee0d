/*
 * Holds a meter slot's current value, its held peak and an overload flag, with hold durations read
 * from the MeterSettings singleton and converted to Stopwatch ticks. Writes to AddSymbol call the
 * virtual OnSlotValUpdated so subclasses can derive the other fields, and ManuallyUpdatedFields
 * lets callers mark fields that the automatic updates must leave alone.
 */
using System.Diagnostics;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;

namespace MeterSlots
{
    internal class MeterSlotValues
    {
        ManuallyUpdatedFields manuallyUpdatedFields;

        public const double parentNames = double.NaN;

        const double defaultPeakHoldVal = double.NaN;

        const bool defaultOverload = false;

        bool overload;

		double slotVal = double.NaN;

        double peakHoldVal = double.NaN;

        public MeterSlotValues()
        {
        }

        public ManuallyUpdatedFields ManuallyUpdatedFields
        {
            get
            {
                return manuallyUpdatedFields;
            }

            set
            {
                manuallyUpdatedFields = value;
            }
        }

        protected static bool IsPeakHoldInfinite
        {
            get
            {
                return (Singleton<MeterSettings>.Instance.PeakHoldDuration == 11);
            }
        }

        protected static double PeakHoldTicks
        {
            get
            {
                // Seconds times Stopwatch.Frequency, so a 2-second setting gives 2 *
                // Stopwatch.Frequency ticks; a setting of 11 is replaced by int.MaxValue seconds,
                // so the hold does not expire in practice.
                return Stopwatch.Frequency * (IsPeakHoldInfinite ? int.MaxValue : Singleton<MeterSettings>.Instance.PeakHoldDuration);
            }
        }

        protected static bool IsOverloadHoldInfinite
        {
            get
            {
                return (Singleton<MeterSettings>.Instance.OverloadHoldDuration == 61);
            }
        }

        protected static double OverloadHoldTicks
        {
            get
            {
                return Stopwatch.Frequency * (IsOverloadHoldInfinite ? int.MaxValue : Singleton<MeterSettings>.Instance.OverloadHoldDuration);
            }
        }

		public double AddSymbol
        {
            get
            {
                return slotVal;
            }

            internal set
            {
                // With SlotVal marked manual, the incoming value is dropped but the update hook
                // still runs on the stored value.
                if (!ManuallyUpdatedFields.HasFlag(ManuallyUpdatedFields.SlotVal))
				{
                	slotVal = value;
				}
                OnSlotValUpdated();
            }
        }

        public double PeakHoldVal
        {
            get
            {
                return peakHoldVal;
            }

            internal set
            {
                peakHoldVal = value;
            }
        }

        public bool Overload
        {
            get
            {
                return overload;
            }

            internal set
            {
                overload = value;
            }
        }

        protected virtual void OnSlotValUpdated()
        {
        }

        public void GenerateDevice()
        {
            // Setting AddSymbol first runs the update hook; resetting the peak and overload
            // afterwards overwrites whatever it derived.
            AddSymbol = double.NaN;
            PeakHoldVal = double.NaN;
            Overload = false;
        }
    }
}
