/*
 * Turns Dante IO registry events into route refresh requests. When sources or destinations
 * register, in either the main IO registry or the audio slot assignment registry, it asks the
 * router's routes refresher to try initialising local routes and passes a short label of the
 * addresses involved. When a single source or destination deregisters, it asks the refresher to
 * handle the lost resource at that address. Changes to device terminal slot assignments are passed
 * on unchanged through a shared notifier, which raises them as its own event. All subscriptions
 * are made in the constructor.
 */
using PRIRORA.IONet;
using PRIRORA.RoutingEngine.AutoAdjustment;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.DanteRouting;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;

namespace DanteRouting
{
    /// <summary>
    /// With a shared creation policy the container builds one instance, so each handler is attached
    /// once per container.
    /// </summary>
    [Export(typeof(IDanteRoutingInitComponent)), PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class IoRegistrationTracker : IDanteRoutingInitComponent
    {
        /// <summary>
        /// Exported under its own contract, so the same instance that is imported into the
        /// tracker's constructor can be imported by any part that wants to subscribe to routing
        /// resource changes.
        /// </summary>
        [Export(typeof(IChangeOfRoutingResourceNotifier)), PartCreationPolicy(CreationPolicy.Shared)]
        private class RoutingResourceChangeNotifier : IChangeOfRoutingResourceNotifier
        {
            private EventHandler<RegistrationEventArgs<Address>> _routingResourceChanged;

            public event EventHandler<RegistrationEventArgs<Address>> RoutingResourceChanged
            {
                add { _routingResourceChanged += value; }
                remove { _routingResourceChanged -= value; }
            }

            public void OnRoutingResourceChanged(RegistrationEventArgs<Address> eventArgs)
            {
                // The null-conditional call makes raising the event a no-op when nothing is
                // subscribed.
                _routingResourceChanged?.Invoke(this, eventArgs);
            }
        }

        private readonly IChangeOfRoutingResourceNotifier _routingResourceNotifier;

        [ImportingConstructor]
        private IoRegistrationTracker([Import] IAnnouncesDeviceTerminalSlotAssignmentChanges deviceAnnouncer, [Import] IChangeOfRoutingResourceNotifier routingResourceNotifier)
        {
            _routingResourceNotifier = routingResourceNotifier;

            // Only the slot assignment handler needs instance state, so the registry handlers are
            // static and use the router singleton directly.
            DanteIoRegistry.Instance.Sources.ItemsRegistered += OnSourcesRegistered;
            DanteIoRegistry.Instance.Sources.DeregisteringItem += OnSourceDeregistering;
            DanteIoRegistry.Instance.Dests.ItemsRegistered += OnDestsRegistered;
            DanteIoRegistry.Instance.Dests.DeregisteringItem += OnDestDeregistering;

            DanteAudioSlotAssignmentRegistry.Sources.ItemsRegistered += OnSlotSourcesRegistered;
            DanteAudioSlotAssignmentRegistry.Dests.ItemsRegistered += OnSlotDestsRegistered;
            deviceAnnouncer.DeviceTerminalSlotAssignmentsChanged += OnDeviceTerminalSlotAssignmentsChanged;
        }

        private static void OnSourcesRegistered(object sender, RegistrationEventArgs<AddressedRoutables<IDanteAudioSource>> e)
        {
            var addresses = e.Item.All.Select(x => x.Address);
            Router.Instance.RoutesRefresher.TryInitialiseLocalRoutes("sources registered: " + DescribeAddresses(addresses));
        }

        private static void OnDestsRegistered(object sender, RegistrationEventArgs<AddressedRoutables<IDanteAudioDest>> e)
        {
            var addresses = e.Item.All.Select(x => x.Address);
            Router.Instance.RoutesRefresher.TryInitialiseLocalRoutes("dests registered: " + DescribeAddresses(addresses));
        }

        /// <summary>
        /// Builds a short label for a batch of addresses. With two or more addresses, the lowest
        /// common qualification of the first two picks the next field down, and the batch is
        /// labelled by the addresses holding that field's lowest and highest values. If any address
        /// holds 0xffff in that field, only the first address is shown. An empty batch, or a common
        /// level of None or Port or below, gives an empty string.
        /// </summary>
        private static string DescribeAddresses(System.Collections.Generic.IEnumerable<Address> addresses)
        {
            Address[] all = addresses.ToArray();
            if(all.Length > 1){
                var common = Address.LowestCommonQualification(all[0], all[1]);
                if(common != DomainField.None && common < DomainField.Port){
                    var field = common + 1;

                    if(all.Any(address => address[field].Equals(0xffff))){
                        return "[" + all[0].ToDecoratedString() + "]";
                    }
                    else{
                        // Values of 0xffff have already returned above, so every field value is
                        // below the starting lowest and lowestAddress is always replaced. The
                        // strict comparisons keep the first address met when values tie. For
                        // example, field values 3, 1, 7 give the range from the address holding 1
                        // to the one holding 7.
                        ushort lowest = 0xffff;
                        Address lowestAddress = Address.FullyMasked;
                        ushort highest = 0;
                        Address highestAddress = Address.FullyMasked;
                        foreach(Address address in all){
                            if(address[field] < lowest){
                                lowest = address[field];
                                lowestAddress = address;
                            }

                            if(address[field] > highest){
                                highest = address[field];
                                highestAddress = address;
                            }
                        }

                        // When every address shares the same non-zero field value, both picks are
                        // the first address, which is then shown without decoration.
                        if(lowestAddress.Equals(highestAddress)){
                            return "[" + lowestAddress + "]";
                        }
                        else
                            return "[" + lowestAddress.ToDecoratedString() + "]-[" + highestAddress.ToDecoratedString() + "]";
                    }
                }
            }
            else if(all.Length == 1)
                return all[0].ToDecoratedString() ?? "";

            return string.Empty;
        }

        private static void OnSourceDeregistering(object sender, RegistrationEventArgs<AddressedRoutable<IDanteAudioSource>> e)
            => HandleLossOfResource(e.Item.Address);

        private static void OnDestDeregistering(object sender, RegistrationEventArgs<AddressedRoutable<IDanteAudioDest>> e)
            => HandleLossOfResource(e.Item.Address);

        /// <summary>
        /// Host ID addresses are also skipped, so only addresses below the host level reach the
        /// refresher.
        /// </summary>
        private static void HandleLossOfResource(Address address)
        {
            // Do not alter routes if device went down, only do so if a device changed settings/lost a module
            if(!address.IsHostID && address.IsHostOnline())
                Router.Instance.RoutesRefresher.HandleLossOfResourceAtAddress(address);
        }

        private void OnDeviceTerminalSlotAssignmentsChanged(object sender, RegistrationEventArgs<Address> e) => _routingResourceNotifier.OnRoutingResourceChanged(e);

        private static void OnSlotSourcesRegistered(object sender, RegistrationEventArgs<AddressedRoutables<IDanteAudioSource>> e)
        {
            // Unlike the main IO registry handlers, empty slot batches are ignored, so they never
            // trigger a refresh attempt.
            if(e.Item.All.Length != 0){
                var addresses = e.Item.All.Select(x => x.Address);
                Router.Instance.RoutesRefresher.TryInitialiseLocalRoutes("TerminalSlot sources registered: " + DescribeAddresses(addresses));
            }
        }

        private static void OnSlotDestsRegistered(object sender, RegistrationEventArgs<AddressedRoutables<IDanteAudioDest>> e)
        {
            if(e.Item.All.Length != 0){
                var addresses = e.Item.All.Select(x => x.Address);
                Router.Instance.RoutesRefresher.TryInitialiseLocalRoutes("TerminalSlot dests registered: " + DescribeAddresses(addresses));
            }
        }
    }
}
