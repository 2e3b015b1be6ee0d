/*
 * Brings a registry of routables in line with a device's channel drivers of one IO style. Drivers
 * of that style are split by whether they have a RoutingChannel. For unrouted drivers, the
 * routable at their first network component's address is deregistered. For routed drivers, that
 * address is cleared and the routable returned by lookupRoutable for the channel is registered
 * against the component. Deregistered and registered routables come back together in one array,
 * deregistered first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DanteFacade.Routing;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.UtilsLib;

namespace DraneNo.IODevice.Routing
{
    internal static class RoutingChannelAssignmentExtensions
    {
        static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DraneNo.IODevice.Routing.RoutingChannelAssignmentExtensions");

        public static TRoutable[] UpdateRoutableRegistrations<TRoutable>(this DanteDeviceIO[] channelDrivers, RoutingAssignerArgs.IoStyle ioStyle, Registry<TRoutable> registryOfRoutables, Func<Channel, TRoutable> lookupRoutable) where TRoutable : class, IRoutable
        {
            PriroraAssert.Assert(channelDrivers != null, $"{nameof(channelDrivers)} is null");
            PriroraAssert.Assert(ioStyle != RoutingAssignerArgs.IoStyle.None, "ioStyle equals IoStyle.None");
            PriroraAssert.Assert(registryOfRoutables != null, $"{nameof(registryOfRoutables)} is null");
            PriroraAssert.Assert(lookupRoutable != null, $"{nameof(lookupRoutable)} is null");

            // Example: three drivers of this style, two with a channel and one without, give
            // {true: two drivers, false: one driver}. A key is absent when its group is empty,
            // hence the null defaults and empty fallbacks below.
            var driversByRouted = channelDrivers.Where(io => io.NetIO.IOStyle == ioStyle).GroupBy(io => io.RoutingChannel != null)
                .ToDictionary(g => g.Key, g => g.ToArray());

            var unroutedDrivers = driversByRouted.TryGetValueOrDefault(false, null);
            // ToArray runs the lazy DeregisterRoutables iterator now, so deregistration finishes
            // before registration starts. Without it, nothing would be deregistered until the
            // returned sequence was enumerated.
            var deregistered = DeregisterRoutables(unroutedDrivers ?? Enumerable.Empty<DanteDeviceIO>(), registryOfRoutables).ToArray();

            var routedDrivers = driversByRouted.TryGetValueOrDefault(true, null);
            var registered = RegisterRoutables(routedDrivers ?? Enumerable.Empty<DanteDeviceIO>(), registryOfRoutables, lookupRoutable);

            return Enumerables.Flatten(new IEnumerable<TRoutable>[] { deregistered, registered }).ToArray();
        }

        static IEnumerable<TRoutable> RegisterRoutables<TRoutable>(IEnumerable<DanteDeviceIO> channelDrivers, Registry<TRoutable> registryOfRoutables, Func<Channel, TRoutable> lookupRoutable) where TRoutable : class, IRoutable
        {
            PriroraAssert.Assert(channelDrivers != null, $"{nameof(channelDrivers)} is null");
            PriroraAssert.Assert(registryOfRoutables != null, $"{nameof(registryOfRoutables)} is null");
            PriroraAssert.Assert(lookupRoutable != null, $"{nameof(lookupRoutable)} is null");

            var routablesToRegister = new Dictionary<TRoutable, Domain>();

            foreach (var channelDriver in channelDrivers)
            {
                // Only a driver's first network component serves as its address and registration
                // target. First throws if the driver has none.
                var component = channelDriver.NetComponents.First();

                var domainName = registryOfRoutables.DomainsManager.Lookup(component.Address);
                var existing = registryOfRoutables.GetByAddress(component.Address);
                if (existing != null)
                {
                    // Whatever routable holds this address is dropped first. If the new routable
                    // is then skipped below, the address is left unregistered.
                    registryOfRoutables.Deregister(existing);
                }

                var channel = channelDriver.RoutingChannel;
                var routable = lookupRoutable(channel);
                PriroraAssert.Assert(routable != null, $"{domainName} is associated with RoutingDevice channel {channel} but this has no routable associated");

                var registeredDomain = registryOfRoutables.GetDomain(routable);
                // A routable already bound to a different component is logged and skipped, so no
                // routable is registered against two components.
                if (registeredDomain != null && !registeredDomain.Equals(component))
                {
                    var registeredName = registryOfRoutables.DomainsManager.Lookup(registeredDomain.Address);
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Attempting to register {0} against {1} but is already registered against {2}.", routable, domainName, registeredName);
                    continue;
                }

                // Dictionary.Add throws if two drivers in this pass resolve to the same routable.
                routablesToRegister.Add(routable, component);
            }

            // Registration is batched after the loop, so the GetDomain check above sees only
            // registrations made before this pass.
            registryOfRoutables.RegisterRange(routablesToRegister);

            return routablesToRegister.Keys;
        }

        static IEnumerable<TRoutable> DeregisterRoutables<TRoutable>(IEnumerable<DanteDeviceIO> channelDrivers, Registry<TRoutable> registryOfRoutables) where TRoutable : class, IRoutable
        {
            PriroraAssert.Assert(channelDrivers != null, $"{nameof(channelDrivers)} is null");
            PriroraAssert.Assert(registryOfRoutables != null, $"{nameof(registryOfRoutables)} is null");

            // Addresses with no registered routable are filtered out, so only routables actually
            // removed are deregistered and yielded.
            var registeredRoutables = channelDrivers.Select(io => io.NetComponents.First()).Select(component => registryOfRoutables.GetByAddress(component.Address)).Where(routable => routable != null);
            foreach (var routable in registeredRoutables)
            {
                registryOfRoutables.Deregister(routable);

                yield return routable;
            }
        }
    }
}
