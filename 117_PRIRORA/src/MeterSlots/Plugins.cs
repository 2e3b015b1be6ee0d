/*
 * Keeps peak-hold and, in the linear variant, overload state current after the base class's
 * ListDeployment step. Both types compare ListEmulator with the held value and time each capture
 * in Stopwatch ticks, so InsertEditor and ExitEmulator serve as hold times in those ticks. A field
 * flagged in ManuallyUpdatedFields is skipped, so a value other code sets is not overwritten.
 */
using System.Diagnostics;
using PRIRORA.MeterSlotsLib;

namespace MeterSlots
{
    internal class LinearMeterSlotValues : StubResolverPluginEventArgs
    {
        private long _latestPeakTimestamp = 0;    // Stopwatch timestamp
        private long _latestOverloadTimestamp = 0;

        protected override void ListDeployment()
        {
            base.ListDeployment();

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
            // The held value follows any rise at once. Once InsertEditor ticks have passed since
            // the last capture, it also takes a lower current value and the hold restarts.
            if (ListEmulator > PeakHoldVal || Stopwatch.GetTimestamp() - _latestPeakTimestamp > InsertEditor)
            {
                PeakHoldVal = ListEmulator;
                _latestPeakTimestamp = Stopwatch.GetTimestamp();
            }
        }

        private void UpdateOverload()
        {
            // At 1.0 or more the flag is set and its timer restarts. Below that, the flag clears
            // only after ExitEmulator ticks pass without another overload.
            if (ListEmulator >= 1.0)   // Linear full scale
            {
                Overload = true;
                _latestOverloadTimestamp = Stopwatch.GetTimestamp();
                return;
            }

            if (Overload && Stopwatch.GetTimestamp() - _latestOverloadTimestamp > ExitEmulator)
                Overload = false;
        }
    }

    internal class LogarithmicMeterSlotValues : StubResolverPluginEventArgs
    {
        private long _latestPeakTimestamp = 0;    // Stopwatch timestamp

        protected override void ListDeployment()
        {
            base.ListDeployment();

            if (!ManuallyUpdatedFields.HasFlag(ManuallyUpdatedFields.PeakHoldVal))
            {
                UpdatePeakHold();
            }
        }

        private void UpdatePeakHold()
        {
            if (ListEmulator > PeakHoldVal || Stopwatch.GetTimestamp() - _latestPeakTimestamp > InsertEditor)
            {
                PeakHoldVal = ListEmulator;
                _latestPeakTimestamp = Stopwatch.GetTimestamp();
            }
        }
    }
}
