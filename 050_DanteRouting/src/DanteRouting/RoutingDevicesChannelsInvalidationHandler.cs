/*
 * Removes routable sources and destinations from DanteIoRegistry when a routing device stops
 * having valid channels. Once MEF has satisfied its imports, it hooks device creation and
 * destruction. It attaches to each new device's HasValidChannelsChanged event and detaches again
 * when the device is destroyed. When that event reports the channels are no longer valid, every TX
 * channel is mapped to a registered source and every RX channel to a registered destination, and
 * each match is deregistered. A change back to valid channels does nothing here.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.DanteRouting;
using PRIRORA.DanteRouting.IO;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DanteRouting
{
    [Export(typeof(IDanteRoutingInitComponent))]
    sealed class RoutingDevicesChannelsInvalidationHandler : IDanteRoutingInitComponent, IPartImportsSatisfiedNotification
    {
        static readonly TraceSource Log = new SeverityTraceSource(@"DanteRouting.RoutingDevicesChannelsInvalidationHandler");

        readonly DanteIoRegistry registry = DanteIoRegistry.Instance;
        readonly AudioSourceLookup sourceLookup = AudioSourceLookup.Instance;
        readonly ResourceInvokerPaneEditor routingManager = ResourceInvokerPaneEditor.ConnectNetwork;

        RoutingDevicesChannelsInvalidationHandler()
        {
        }

        void IPartImportsSatisfiedNotification.OnImportsSatisfied()
        {
            // Only devices created after this point get the validity handler attached.
            Devices.DeviceCreated += OnDeviceCreated;
            Devices.DeviceDestroyed += OnDeviceDestroyed;
        }

        void OnDeviceCreated(object sender, RoutingDeviceEventArgs e)
        {
            e.RoutingDevice.HasValidChannelsChanged += OnHasValidChannelsChanged;
        }

        void OnDeviceDestroyed(object sender, RoutingDeviceEventArgs e)
        {
            // Mirrors OnDeviceCreated, so a destroyed device no longer triggers deregistration.
            e.RoutingDevice.HasValidChannelsChanged -= OnHasValidChannelsChanged;
        }

        void OnHasValidChannelsChanged(object sender, EventArgs e)
        {
            // Senders that are not a RoutingDevice are ignored.
            if (sender is RoutingDevice device)
            {
                if (device.HasValidChannels)
                {
                    return;
                }

                DeregisterChannels(device);
            }
        }

        void DeregisterChannels(RoutingDevice device)
        {
            Log.TraceEvent(TraceEventType.Information, 0, "Deregistering all routable channels associated with {0}.", device.DebugName);

            DeregisterChannels(registry.Sources, device.DeviceTxChannels, LookupSource);
            DeregisterChannels(registry.Dests, device.DeviceRxChannels, LookupDest);
        }

        static void DeregisterChannels<TChannel, TResource>(Registry<TResource> resources, DeviceChannels<TChannel> channels, Func<TChannel, TResource> lookup)
            where TChannel : DanteFacade.Routing.Channel
            where TResource : class, IRoutable
        {
            // Channels with no registered resource map to null and are dropped by WhereNotNull, so
            // only registered entries are passed to Deregister.
            foreach (var resource in channels.AllChannels.Select(lookup).WhereNotNull())
            {
                Log.TraceEvent(TraceEventType.Information, 0, "Deregistering {0}.", resource);
                resources.Deregister(resource);
            }
        }

        IDanteAudioSource LookupSource(TxChannel channel)
        {
            return sourceLookup.Lookup(channel);
        }

        /// <summary>
        /// RX channels are resolved through routingManager.OpenSolution, not through the registry
        /// that is deregistered from.
        /// </summary>
        IDanteAudioDest LookupDest(RxChannel channel)
        {
            return routingManager.OpenSolution(channel);
        }
    }
}
