using System.Collections.Generic;
using System.Linq;
using DanteFacade;
using PRIRORA.DraneNo;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.Metering;
using PRIRORA.UtilsLib;

namespace DraneNo.IODevice
{
    /// <summary>
    /// Encapsulates metering clients which are derived from a device.
    /// </summary>
    internal class MeteringClient : PRIRORA.DraneNo.Metering.MeteringClient
    {
        private readonly IProvidesMeteredComponents meteredComponents;
        private readonly SlotRange slotRange;

        /// <summary>
        /// The slot count is fixed from the component count at construction; later changes in
        /// MeteredComponents do not resize the range.
        /// </summary>
        public MeteringClient(IProvidesMeteredComponents meteredComponents, DeviceId deviceId, DanteChannelRanges rangeGenerator) : base(deviceId, rangeGenerator)
        {
            this.meteredComponents = meteredComponents;
            this.meteredComponents.MeteredComponentsUpdated += this.OnMeteredComponentsUpdated;
            int numSlots = this.meteredComponents.MeteredComponents.Count();
            this.slotRange = new SlotRange((uint)numSlots);
            this.slotRange.NumbersChanged += this.OnNumbersChanged;
        }

        // Return a SlotRange instance as determined from the Meaurables collection.
        public override SlotRange SlotRange { get { return this.slotRange; } }


        protected override void HandleDroppedFromServer()
        {
            base.HandleDroppedFromServer();

            // Both subscriptions made in the constructor are released here, after base handling,
            // so a dropped client stops writing meter slots.
            this.slotRange.NumbersChanged -= this.OnNumbersChanged;
            this.meteredComponents.MeteredComponentsUpdated -= this.OnMeteredComponentsUpdated;
        }

        /// <summary>
        /// Setup the meter slots on the local device
        /// </summary>
        /// <param name="meterSlotNumbers">the slot numbers to configure</param>
        private void SetupMeterSlotNumbers(IEnumerable<int> meterSlotNumbers)
        {
            // Write the slot number into the appropriate meter slot parameter.
            foreach (var meterSlot in this.meteredComponents.MeteredComponents.Select(meterable => meterable.MeterSlotParameter).WhereNotNull().Zip(meterSlotNumbers, (meterSlotParameter, slotNumber) => new { signalLevelParameter = meterSlotParameter, slotNumber }))
            {
                meterSlot.signalLevelParameter.RequestSet(meterSlot.slotNumber);
            }
        }

        private void OnNumbersChanged(object sender, System.EventArgs e)
        {
            // Both handlers push the whole current set of slot numbers, not just changed ones.
            this.SetupMeterSlotNumbers(this.slotRange.Numbers);
        }

        private void OnMeteredComponentsUpdated(object sender, System.EventArgs e)
        {
            this.SetupMeterSlotNumbers(this.slotRange.Numbers);
        }
    }
}
