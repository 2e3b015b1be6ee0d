/*
 * Presents one virtual GPO as an Ember+ node named GPO-n, with a read-only id and a read-only
 * boolean status. A one-channel signal destination receives the GPO's trigger activity and passes
 * each DetectedActivity event to ResolveStream. The destination is the only member of a trigger
 * slot range on the virtual GPIO sub-host, which is registered with or removed from the local
 * trigger IO registry as the node is shown or hidden.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.EmberPlus;
using PRIRORA.ConsoleIO;
using PRIRORA.GpiIO;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.TempestEmberPlus.Parameters;

namespace PRIRORA.TempestEmberPlus.GPIO
{
    public partial class GpoEmberPlusNode : EmberPlusNode
    {
        private readonly GpiSignalDest signalDest;
        private readonly TriggerSlotIORange slotRange;
        /// <summary>
        /// Unlike the GPI node, the status parameter is kept in a field so that it can still be
        /// reached after construction.
        /// </summary>
        private readonly EmberPlusParameter<bool> statusParameter;

        public GpoEmberPlusNode(int index, int slotIndex, string slotName) : base($"GPO-{index}")
        {
            statusParameter = new BoolEmberPlusParameter("status", ParameterAccessLevel.ReadOnly);
            ChildElements = new List<EmberPlusElement>
            {
                new IntEmberPlusParameter("id", ParameterAccessLevel.ReadOnly, index),
                (EmberPlusElement)statusParameter
            };

            signalDest = new GpiSignalDest(index, 1);
            signalDest.DetectedActivity += ResolveStream;
            slotRange = new TriggerSlotIORange(SubHostID.VirtualGpio, slotIndex) { Dests = new[] { signalDest }, SlotName = slotName };
        }

        protected override void OnHiddenChanged()
        {
            if (Hidden)
            {
                // Deregisters only when the destination is already found in the registry and
                // registers only when it is absent, so a repeated hide or show does not act twice.
                if (slotRange.Dests.All(dest => LocalTriggerIORegistry.Instance.Lookup(dest) != null))
                {
                    LocalTriggerIORegistry.Instance.DeregisterRange(slotRange);
                }
            }
            else if (slotRange.Dests.All(dest => LocalTriggerIORegistry.Instance.Lookup(dest) == null))
            {
                LocalTriggerIORegistry.Instance.RegisterRange(slotRange);
            }

            base.OnHiddenChanged();
        }
    }
}
