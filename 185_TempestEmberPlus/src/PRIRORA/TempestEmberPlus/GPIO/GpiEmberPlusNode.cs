/*
 * Presents one virtual GPI as an Ember+ node named GPI-n, with a read-only id and a write-only
 * boolean status. Each status update becomes an On or Off state on channel 1 of the node's signal
 * source. That source is the only member of a trigger slot range on the virtual GPIO sub-host, and
 * the node's hidden state decides whether the range is in the local trigger IO registry.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.EmberPlus;
using PRIRORA.ConsoleIO;
using PRIRORA.GpiIO;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.TempestEmberPlus.Parameters;


namespace PRIRORA.TempestEmberPlus.GPIO
{
    public class GpiEmberPlusNode : EmberPlusNode
    {
        private readonly GpiSignalSource signalSource;
        private readonly TriggerSlotIORange slotRange;

        public GpiEmberPlusNode(int index, ushort slotIndex, string slotName) : base($"GPI-{index}")
        {
            var status = new BoolEmberPlusParameter("status", ParameterAccessLevel.WriteOnly);
            ChildElements = new List<EmberPlusElement>
            {
                new IntEmberPlusParameter("id", ParameterAccessLevel.ReadOnly, index),
                (EmberPlusElement)status
            };
            status.ValueUpdated += OnStatusUpdated;

            signalSource = new GpiSignalSource(index, 1);
            slotRange = new TriggerSlotIORange(SubHostID.VirtualGpio, slotIndex) { Sources = new[] { signalSource }, SlotName = slotName };
        }

        private void OnStatusUpdated(object sender, ValueEventArgs e)
        {
            if (e is BoolValueEventArgs boolValue)
            {
                // Only boolean updates are acted on: true becomes Gpo.State.On and false becomes
                // Off, sent as a one-entry collection.
                signalSource.GenerateOutput(new GpoCollection(new List<Gpo> { new Gpo(1, boolValue.BoolValue ? Gpo.State.On : Gpo.State.Off) }));
            }
        }

        protected override void OnHiddenChanged()
        {
            if (Hidden)
            {
                // Deregisters only when the source is already found in the registry and registers
                // only when it is absent, so a repeated hide or show does not act twice.
                if (slotRange.Sources.All(source => LocalTriggerIORegistry.Instance.Lookup(source) != null))
                {
                    LocalTriggerIORegistry.Instance.DeregisterRange(slotRange);
                }
            }
            else if (slotRange.Sources.All(source => LocalTriggerIORegistry.Instance.Lookup(source) == null))
            {
                LocalTriggerIORegistry.Instance.RegisterRange(slotRange);
            }

            base.OnHiddenChanged();
        }
    }
}
