/*
 * A metering client that writes meter slot numbers into the slot parameters of a provider's
 * metered components. The constructor subscribes to component updates and sizes a slot range to
 * the component count. Whenever the slot numbers change or the components update, the current
 * numbers are assigned again. Both handlers are removed when the client is dropped from the
 * server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo;
using PRIRORA.DraneNo.IODevice;
using DanteFacade;
using Metering = PRIRORA.DraneNo.Metering;

namespace DraneNo.IODevice
{
	internal class TreeNodeSetPaneEditor : Metering.MeteringClient
	{
        private readonly IProvidesMeteredComponents meteredComponentsProvider;
        private readonly Metering.SlotRange slotRange;

        public TreeNodeSetPaneEditor(IProvidesMeteredComponents provider, DeviceId deviceId, DanteChannelRanges channelRanges)
            : base(deviceId, channelRanges)
        {
            this.meteredComponentsProvider = provider;
            this.meteredComponentsProvider.MeteredComponentsUpdated += OnMeteredComponentsUpdated;

            // The count is taken only once here, so components added later do not resize the
            // range.
            Int32 meterCount = this.meteredComponentsProvider.MeteredComponents.Count();
            this.slotRange = new Metering.SlotRange((UInt32)meterCount);
            this.slotRange.NumbersChanged += OnSlotNumbersChanged;
        }

        public override Metering.SlotRange SlotRange => slotRange;

        protected override void HandleDroppedFromServer()
        {
            base.HandleDroppedFromServer();

            // Detaching both handlers stops any further set requests after the client has been
            // dropped.
            slotRange.NumbersChanged -= OnSlotNumbersChanged;
            meteredComponentsProvider.MeteredComponentsUpdated -= OnMeteredComponentsUpdated;
        }

        private void AssignSlotNumbers(IEnumerable<Int32> slotNumbers)
        {
            var drives = meteredComponentsProvider.MeteredComponents
                .Select(h => h.MeterSlotParameter)
                .WhereNotNull();

            // Components whose slot parameter is null are skipped, and Zip stops at the shorter
            // sequence. Example: with numbers 10, 11, 12 and a null second parameter, the first
            // component gets 10 and the third gets 11.
            foreach (var item in drives.Zip(slotNumbers, (signalLevelParameter, slotNumber) => new {signalLevelParameter, slotNumber}))
            {
                item.signalLevelParameter.RequestSet(item.slotNumber);
            }
        }

        private void OnSlotNumbersChanged(Object sender, EventArgs e)
        {
            AssignSlotNumbers(this.slotRange.Numbers);
        }

        private void OnMeteredComponentsUpdated(Object sender, EventArgs e)
        {
            AssignSlotNumbers(this.slotRange.Numbers);
        }
    }
}
