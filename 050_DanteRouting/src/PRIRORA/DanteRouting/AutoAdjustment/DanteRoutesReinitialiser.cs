/*
 * Keeps local routes in step with Dante registrations. One shared instance subscribes, in its
 * constructor, to the source and dest events of both the I/O registry and the slot-assignment
 * registry, and to the injected announcer. Registrations call the router's
 * TryInitialiseLocalRoutes with a reason text that DescribeAddresses builds from the new
 * addresses. Deregistrations go through HandleLossOfResource, and slot-assignment changes are
 * re-raised as RoutingResourceChanged. Apart from that event, every handler is static and touches
 * only singletons.
 */
using PRIRORA.IONet;
using System.ComponentModel.Composition;
using System.Linq;

namespace PRIRORA.DanteRouting.AutoAdjustment
{
    /// <summary>
    /// A simple Dante network routing adaptation component that responds to Dante registration events, initialising
    /// local routes when new Dante sources or destinations are registered and reporting the loss of resources when
    /// they are deregistered.
    /// </summary>
    [Export(typeof(DanteRoutesReinitialiser))]
    [Export(typeof(IDanteRoutingInitComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class DanteRoutesReinitialiser : IDanteRoutingInitComponent
    {
        /// <summary>
        /// Raised with a null sender, carrying the event args unchanged from the slot-assignment
        /// announcer.
        /// </summary>
        public event System.EventHandler<IONet.RegistrationEventArgs<IONet.Address>> RoutingResourceChanged;

        /// <summary>
        /// MEF supplies the announcer; the shared creation policy means the subscriptions below are
        /// made once per container.
        /// </summary>
        [ImportingConstructor]
        private DanteRoutesReinitialiser(IAnnouncesDeviceTerminalSlotAssignmentChanges slotAssignmentAnnouncer)
        {
            DanteIoRegistry.Instance.Sources.ItemsRegistered += OnSourcesRegistered;
            DanteIoRegistry.Instance.Sources.DeregisteringItem += OnDeregisteringSource;
            DanteIoRegistry.Instance.Dests.ItemsRegistered += OnDestsRegistered;
            DanteIoRegistry.Instance.Dests.DeregisteringItem += OnDeregisteringDest;
            DanteAudioSlotAssignmentRegistry.Sources.ItemsRegistered += OnSlotSourcesRegistered;
            DanteAudioSlotAssignmentRegistry.Dests.ItemsRegistered += OnSlotDestsRegistered;
            slotAssignmentAnnouncer.DeviceTerminalSlotAssignmentsChanged += OnDeviceTerminalSlotAssignmentsChanged;
        }

        public void OnRoutingResourceChanged(IONet.RegistrationEventArgs<IONet.Address> eventArgs) => RoutingResourceChanged?.Invoke(null, eventArgs);

        private static void OnSourcesRegistered(object sender, IONet.RegistrationEventArgs<RoutingEngine.IO.AddressedRoutables<IDanteAudioSource>> e)
        {
            // Unlike the slot handlers further down, this runs even for an empty batch, in which
            // case the reason text ends with an empty description.
            var addresses = e.Item.All.Select(routable => routable.Address);
            RoutingEngine.Router.Instance.RoutesRefresher.TryInitialiseLocalRoutes("sources registered: " + DescribeAddresses(addresses));
        }

        private static void OnDestsRegistered(object sender, IONet.RegistrationEventArgs<RoutingEngine.IO.AddressedRoutables<IDanteAudioDest>> e)
        {
            var addresses = e.Item.All.Select(routable => routable.Address);
            RoutingEngine.Router.Instance.RoutesRefresher.TryInitialiseLocalRoutes("dests registered: " + DescribeAddresses(addresses));
        }

        /// <summary>
        /// Builds a compact description: a single address is shown decorated, and several are shown
        /// as a bracketed low-high range on the field just below the first two addresses' common
        /// qualification. For example, three addresses that differ only in that field, with values
        /// 3, 7 and 5, give "[addr3]-[addr7]".
        /// </summary>
        private static string DescribeAddresses(System.Collections.Generic.IEnumerable<IONet.Address> addresses)
        {
            var array = addresses.ToArray();
            if (array.Length > 1)
            {
                // Only the first two addresses are compared, so later addresses that diverge at a
                // coarser level are not detected.
                var commonField = IONet.Address.LowestCommonQualification(array[0], array[1]);
                // Only when the first two addresses share a qualification above IO is there a
                // next field to span; otherwise the range text is skipped and an empty string
                // results.
                if (commonField != IONet.Qualification.FullyMasked && commonField < IONet.Qualification.IO)
                {
                    // Steps from the shared qualification to the next, finer field, which is the
                    // one that varies across the batch.
                    var field = commonField + 1;
                    // If any address has 0xFFFF in that field, only the first address is shown,
                    // with no range.
                    if (array.Any(address => address[field].Equals((ushort)0xFFFF)))
                        return "[" + array[0].ToDecoratedString() + "]";
                    else
                    {
                        ushort lowestValue = 0xFFFF;
                        var lowest = IONet.Address.FullyMasked;
                        ushort highestValue = 0;
                        var highest = IONet.Address.FullyMasked;

                        // A single pass keeps the addresses holding the smallest and the largest
                        // field values.
                        foreach (var address in array)
                        {
                            if (address[field] < lowestValue)
                            {
                                lowestValue = address[field];
                                lowest = address;
                            }
                            if (address[field] > highestValue)
                            {
                                highestValue = address[field];
                                highest = address;
                            }
                        }

                        // The plain ToString form is used here rather than the decorated one.
                        if (lowest.Equals(highest))
                            return $"[{lowest}]";

                        return "[" + lowest.ToDecoratedString() + "]-[" + highest.ToDecoratedString() + "]";
                    }
                }
            }
            else if (array.Length == 1)
                return array[0].ToDecoratedString() ?? "";
            // Reached for an empty batch, or when the first two addresses share no qualification
            // above IO.
            return string.Empty;
        }

        private static void OnDeregisteringSource(object sender, IONet.RegistrationEventArgs<RoutingEngine.IO.AddressedRoutable<IDanteAudioSource>> e) =>
            HandleLossOfResource(e.Item.Address);

        private static void OnDeregisteringDest(object sender, IONet.RegistrationEventArgs<RoutingEngine.IO.AddressedRoutable<IDanteAudioDest>> e) =>
            HandleLossOfResource(e.Item.Address);

        private static void HandleLossOfResource(IONet.Address address)
        {
            // Host-ID addresses and addresses whose host is not online are ignored, so only online
            // resources are reported as lost.
            if (!address.IsHostID && address.IsHostOnline())
                RoutingEngine.Router.Instance.RoutesRefresher.HandleLossOfResourceAtAddress(address);
        }

        private void OnDeviceTerminalSlotAssignmentsChanged(object sender, IONet.RegistrationEventArgs<IONet.Address> e) => OnRoutingResourceChanged(e);

        private static void OnSlotSourcesRegistered(object sender, IONet.RegistrationEventArgs<RoutingEngine.IO.AddressedRoutables<IDanteAudioSource>> e)
        {
            // Empty batches from the slot registry are skipped, so no route initialisation is
            // triggered for them.
            if (e.Item.All.Length > 0)
            {
                var addresses = e.Item.All.Select(routable => routable.Address);
                RoutingEngine.Router.Instance.RoutesRefresher.TryInitialiseLocalRoutes("TerminalSlot sources registered: " + DescribeAddresses(addresses));
            }
        }

        private static void OnSlotDestsRegistered(object sender, IONet.RegistrationEventArgs<RoutingEngine.IO.AddressedRoutables<IDanteAudioDest>> e)
        {
            if (e.Item.All.Length > 0)
            {
                var addresses = e.Item.All.Select(routable => routable.Address);
                RoutingEngine.Router.Instance.RoutesRefresher.TryInitialiseLocalRoutes("TerminalSlot dests registered: " + DescribeAddresses(addresses));
            }
        }
    }
}
