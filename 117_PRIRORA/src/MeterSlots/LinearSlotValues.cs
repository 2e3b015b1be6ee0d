/*
 * Tracks a meter slot's value on a linear scale, adding a timed peak hold and an overload flag.
 * Each write to AddSymbol runs the base update hook, then refreshes whichever of the two derived
 * fields is not flagged as manually updated, using Stopwatch timestamps to expire them.
 */
using System.Diagnostics;
using PRIRORA.MeterSlotsLib;

namespace MeterSlots
{
    internal class LinearSlotValues : MeterSlotValues
    {
        long peakHoldTimestamp;

        long overloadTimestamp;

        public LinearSlotValues()
        {
        }

        protected override void OnSlotValUpdated()
        {
            base.OnSlotValUpdated();

            if (!ManuallyUpdatedFields.HasFlag(ManuallyUpdatedFields.PeakHoldVal))
            {
                UpdatePeakHold();
            }

            if (!ManuallyUpdatedFields.HasFlag(ManuallyUpdatedFields.Overload))
            {
                UpdateOverload();
            }
        }

        private void UpdatePeakHold()
        {
            // A NaN peak never compares lower than anything, so it is replaced only through the
            // timeout branch.
            if (AddSymbol > PeakHoldVal || (Stopwatch.GetTimestamp() - peakHoldTimestamp) > PeakHoldTicks)
            {
                PeakHoldVal = AddSymbol;
                peakHoldTimestamp = Stopwatch.GetTimestamp();
            }
        }

        private void UpdateOverload()
        {
            if (AddSymbol >= 1.0)
            {
                Overload = true;
                overloadTimestamp = Stopwatch.GetTimestamp();
            }
            else if (Overload && (Stopwatch.GetTimestamp() - overloadTimestamp) > OverloadHoldTicks)
            {
                Overload = false;
            }
        }
    }
}
