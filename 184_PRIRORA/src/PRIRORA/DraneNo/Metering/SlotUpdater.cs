/*
 * Writes each metering client's meter readings into one shared meter store and raises overload
 * notifications. UpdateMeters takes the client's transmit values and then its receive values,
 * pairs them in order with the client's reserved slot numbers, and stores each pair in meter group
 * 0. When a value carries the overload flag, it calls every handler registered for that slot.
 * ResetLatchedOverload clears a latched overload in that same group and store.
 */
using DanteFacade.ConMon;
using System;
using System.Collections.Generic;
using System.Linq;
using DraneNo.Metering;

namespace PRIRORA.DraneNo.Metering
{
    public sealed class SlotUpdater
    {
        /// <summary>
        /// Every update and reset uses this group, so slot numbers alone tell meters apart in the
        /// store.
        /// </summary>
        private const short DefaultMeterGroup = 0;

        private readonly DanteMeterValuesStorage meterService = new DanteMeterValuesStorage();

        private SlotUpdater()
        {
        }

        // Singleton Pattern
        private static readonly Lazy<SlotUpdater> instance = new Lazy<SlotUpdater>(
            delegate
            {
                return new SlotUpdater();
            });

        /// <summary>
        /// Created on first access, and the Lazy default mode makes that creation thread-safe, so
        /// all callers share one store.
        /// </summary>
        public static SlotUpdater Instance => instance.Value;

        private static IEnumerable<MeterValue> SelectMeterValues(
            MeteringClient client,
            IEnumerable<MeterValue> txValues,
            IEnumerable<MeterValue> rxValues)
        {
            var ranges = client.ChannelRanges;

            // Transmit values come first, so they line up with the first slot numbers of the
            // range.
            return ranges.TxChannels.SelectRange(txValues).Concat(ranges.RxChannels.SelectRange(rxValues));
        }

        internal void UpdateMeters(
            MeteringClient client,
            MeterValue[] txValues,
            MeterValue[] rxValues)
        {
            var slotNumbers = client.SlotRange.Numbers;
            if (slotNumbers is null)
            {
                return;
            }

            // Zip stops at the shorter sequence, and SlotRange fills unassigned positions with 0.
            // For example, numbers [5,6,0,0] with two transmit and two receive values update slots
            // 5 and 6 with the transmit values and skip the receive values.
            foreach (var n in
                        from pair in SelectMeterValues(client, txValues, rxValues).Zip(slotNumbers, (value, number) => new { slotNumber = number, meterValue = value })
                        where pair.slotNumber != 0
                        select pair)
            {
                int slot = n.slotNumber;
                MeterValue meterValue = n.meterValue;

                // Process meter stream
                this.meterService.Storage.UpdateMeter(
                    DefaultMeterGroup,
                    slot,
                    meterValue.ValueDecibels,
                    meterValue.OverloadFlag);

                if (meterValue.OverloadFlag)
                {
                    NotifyOverload(slot);
                }
            }
        }

        private void NotifyOverload(int slotNumber)
        {
            // A null result is treated as no handlers for this slot.
            IHandlesSignalOverload[] handlers
                = SignalOverloadListenerRegistry.Instance.GetHandlers(slotNumber);

            if (handlers != null)
            {
                foreach (var handler in handlers)
                {
                    handler.HandleOverload();
                }
            }
        }

        /// <summary>
        /// Returns the store's result unchanged, using the same group that updates write to.
        /// </summary>
        public bool ResetLatchedOverload(int slotNumber)
        {
            return this.meterService.Storage.ResetLatchedOverload(DefaultMeterGroup, slotNumber);
        }
    }
}
