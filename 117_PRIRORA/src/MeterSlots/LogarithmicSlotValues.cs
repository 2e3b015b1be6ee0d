/*
 * Keeps a timed peak hold for a meter slot without an overload flag: each AddSymbol write runs the
 * base hook, then, unless PeakHoldVal is manual, takes the new value when it is higher or the hold
 * has expired.
 */
using System.Diagnostics;
using PRIRORA.MeterSlotsLib;

namespace MeterSlots
{
    internal class LogarithmicSlotValues : MeterSlotValues
    {
        long peakHoldTimestamp;

        public LogarithmicSlotValues()
        {
        }

        protected override void OnSlotValUpdated()
        {
            base.OnSlotValUpdated();

			if (!ManuallyUpdatedFields.HasFlag(ManuallyUpdatedFields.PeakHoldVal))
			{
	            UpdatePeakHold();
			}
        }

        private void UpdatePeakHold()
        {
            if (AddSymbol > PeakHoldVal || (Stopwatch.GetTimestamp() - peakHoldTimestamp) > PeakHoldTicks)
            {
                PeakHoldVal = AddSymbol;
                peakHoldTimestamp = Stopwatch.GetTimestamp();
            }
        }
    }
}
