/*
 * Registers a MEF bootstrap component, plus an init component that deregisters a Dante device's
 * routable channels once that device stops having valid channels. When MEF finishes composing the
 * handler, it subscribes to device creation and destruction and attaches a per-device listener to
 * HasValidChannelsChanged. On invalidation, it maps each TX channel to its registered audio source
 * and each RX channel to its registered destination, then removes them from the shared Dante IO
 * registry.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.DanteRouting;
using PRIRORA.DanteRouting.IO;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using System;
using System.Linq;
using PRIRORA.DanteDotNet.Routing;
using DanteFacade.Routing;
using TxChannel = PRIRORA.DanteDotNet.Routing.TxChannel;
using RxChannel = PRIRORA.DanteDotNet.Routing.RxChannel;
using Devices = PRIRORA.DanteDotNet.Routing.Devices;

namespace DanteRouting
{
    /// <summary>
    /// The shared creation policy gives one instance per container. The class is exported as a
    /// server bootstrap component, and its base type is parameterised on the init component
    /// interface that the handler below exports.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IServerBootstrapComponent))]
    sealed class DanteRoutingBootstrapComponent : InitComponentImporter<IDanteRoutingInitComponent>, IServerBootstrapComponent
    {
        [ImportingConstructor]
        private DanteRoutingBootstrapComponent()
        {
            TraceConstruction();
        }

        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }
    }

    [Export(typeof(IDanteRoutingInitComponent))]
    sealed class RoutingDevicesChannelsInvalidationHandler : IDanteRoutingInitComponent, IPartImportsSatisfiedNotification
    {
        readonly DanteIoRegistry danteIO = DanteIoRegistry.Instance;
        readonly AudioSourceLookup audioSourceLookup = AudioSourceLookup.Instance;
        readonly AudioDestLookup routeMaker = AudioDestLookup.Instance;

        private RoutingDevicesChannelsInvalidationHandler()
        {
        }

        private static readonly TraceSource Logger = new SeverityTraceSource("DanteRouting.RoutingDevicesChannelsInvalidationHandler");

        void System.ComponentModel.Composition.IPartImportsSatisfiedNotification.OnImportsSatisfied()
        {
            // Only devices whose DeviceCreated event is raised after this point get the validity
            // listener attached.
            Devices.DeviceCreated += deviceCreatedHandler;
            Devices.DeviceDestroyed += deviceDestroyedHandler;
        }

        private void deviceCreatedHandler(object sender, RoutingDeviceEventArgs e)
        {
            e.RoutingDevice.HasValidChannelsChanged += routingDeviceInvalidatedHandler;
        }

        private void deviceDestroyedHandler(object sender, RoutingDeviceEventArgs e)
        {
            // Removes the same delegate that deviceCreatedHandler attached, so a destroyed device
            // no longer triggers deregistration.
            e.RoutingDevice.HasValidChannelsChanged -= routingDeviceInvalidatedHandler;
        }

        private void routingDeviceInvalidatedHandler(object sender, EventArgs e)
        {
            // Comparing with false means a change back to valid channels does nothing;
            // registrations are not restored here.
            if (sender is RoutingDevice device && device.HasValidChannels == false)
                deRegisterAllRoutableChannelsForDevice(device);
        }

        private void deRegisterAllRoutableChannelsForDevice(RoutingDevice device)
        {
            Logger.TraceEvent(TraceEventType.Information, 0, "Deregistering all routable channels associated with {0}.", device.DebugName);

            // Sources come from TX channels and destinations from RX channels; each list goes to
            // its matching registry with its own lookup.
            deRegisterFromIoRegistry(danteIO.Sources, device.DeviceTxChannels, lookupAudioSource);
            deRegisterFromIoRegistry(danteIO.Dests, device.DeviceRxChannels, lookupAudioDest);
        }

        private static void deRegisterFromIoRegistry<T, TIo>(PRIRORA.RoutingEngine.IO.Registry<TIo> routable,
            DeviceChannels<T> deviceChannels, Func<T, TIo> lookup) where TIo : class, PRIRORA.RoutingEngine.IO.IRoutable where T : Channel
        {
            // Channels with no registered source or destination map to null and are skipped, so
            // only routables the lookups know about are deregistered.
            foreach (var source in deviceChannels.AllChannels.Select(lookup).WhereNotNull())
            {
                Logger.TraceEvent(TraceEventType.Information, 0, "Deregistering {0}.", source);
                routable.Deregister(source);
            }
        }

        private IDanteAudioSource lookupAudioSource(TxChannel txChannel)
        {
            return audioSourceLookup.Lookup(txChannel);
        }

        private IDanteAudioDest lookupAudioDest(RxChannel rxChannel)
        {
            return routeMaker.Lookup(rxChannel);
        }
    }
}
