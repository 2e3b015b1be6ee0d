/*
 * Registers audio sources and destinations for each Dante device in a shared registry, then raises
 * RegisteredRoutablesAgainstDevice with what was registered. When a device is added, the class
 * subscribes to its channel-assignment changes. If the device is already ready for routing, it
 * registers all input and output channels at once. Later assignment changes first go through a
 * mapping step on channelRoutables, which fills per-channel lookups. Only the entries returned by
 * that step are then reported. The channelRoutables helper is prepared once imports are satisfied
 * and creates every source and destination.
 */
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Routing;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using DanteFacade.Routing;
using PRIRORA.DanteRouting;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace DraneNo.IODevice.Routing
{
    /// <summary>
    /// The shared creation policy gives both exports one instance, so event subscribers see the
    /// same object that handles device add and remove.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(DeviceComponentBuilder))]
    [Export(typeof(IRegistersRoutablesAgainstChannelDrivers))]
    internal sealed class RegistrySetAssistantService :
        DeviceComponentBuilder, IRegistersRoutablesAgainstChannelDrivers
    {
        private static readonly SeverityTraceSource AutoRegisterTrace =
            new SeverityTraceSource("RoutablesToChannelDriversAutoRegister", SourceLevels.Information);

        private readonly ControlAttributeAssistantService channelRoutables = new ControlAttributeAssistantService();

        public RegistrySetAssistantService()
        {
        }

        private void RegisterInitialRoutables([NotNull] DanteRoutingDeviceHost
            danteRoutingDeviceHost)
        {
            PriroraAssert.Assert(danteRoutingDeviceHost != null, "danteRoutingDeviceHost != null");
            var deviceDriver =
                danteRoutingDeviceHost.DeviceDriver;
            // A host without a device driver gets no registration and no event.
            if (deviceDriver == null)
            {
                return;
            }

            AutoRegisterTrace.TraceEvent(TraceEventType.Verbose, 0,
                "Performing initial registration of routables against audio channel drivers for " +
                deviceDriver.Name);
            IDanteAudioSource[] sources;
            IDanteAudioDest[] dests;
            // The using block disposes the channel-driver collection, so the keys are copied into
            // an array before it closes.
            using (var channelDrivers = deviceDriver.GetInputAudioChannelDrivers())
            {
                // Each key is a newly created source and its value is the channel's first network
                // component; First throws on a channel with no components, and ToDictionary throws
                // on a duplicate key.
                var sourceComponents = channelDrivers.RoutingMappedChannels.ToDictionary(CreateSource,
                    deviceIO => deviceIO.NetComponents.First());
                DanteIoRegistry.Instance.Sources.RegisterRange(sourceComponents);
                sources = sourceComponents.Keys.ToArray();
            }

            using (var channelDrivers = deviceDriver.GetOutputAudioChannelDrivers())
            {
                var destComponents = channelDrivers.RoutingMappedChannels.ToDictionary(CreateDest,
                    deviceIO => deviceIO.NetComponents.First());
                DanteIoRegistry.Instance.Dests.RegisterRange(destComponents);
                dests = destComponents.Keys.ToArray();
            }

            // The initial path always raises the event, even when both arrays are empty.
            OnRegisteredRoutablesAgainstDevice(new DeviceAudioSourcesAndDestsEventArgs(deviceDriver, sources, dests));
        }

        private void RegisterChangedRoutables([NotNull] DanteRoutingDeviceHost danteRoutingDeviceHost,
            [NotNull] DanteDeviceIO[] channelDrivers)
        {
            // Its two dictionaries are filled only through the SaveConfig out parameters below.
            var channelLookup = new ChannelLookup();

            var routingDevice = danteRoutingDeviceHost.RoutingDevice;
            if (!routingDevice.HasValidChannels)
            {
                return;
            }

            var mapped = channelRoutables.SaveConfig(routingDevice, out channelLookup.sources,
                out channelLookup.dests);
            // If mapping fails, InsertEditor is tried and mapping is retried once when it returns
            // true; otherwise the method returns without registering or raising anything.
            if (!mapped && channelRoutables.InsertEditor(routingDevice))
            {
                mapped = channelRoutables.SaveConfig(routingDevice, out channelLookup.sources,
                    out channelLookup.dests);
            }

            if (!mapped)
            {
                return;
            }

            var deviceDriver = danteRoutingDeviceHost.DeviceDriver;
            var changedSources = ControlResolverAssistantService.DeleteImage<IDanteAudioSource>(channelDrivers,
                    RoutingAssignerArgs.IoStyle.Source, DanteIoRegistry.Instance.Sources, channelLookup.GetSource)
                .ToArray();
            var changedDests = ControlResolverAssistantService.DeleteImage<IDanteAudioDest>(channelDrivers,
                RoutingAssignerArgs.IoStyle.Dest, DanteIoRegistry.Instance.Dests, channelLookup.GetDest).ToArray();

            AutoRegisterTrace.TraceEvent(TraceEventType.Verbose, 0, string.Format(
                "Processed changed routing channel assignments for {0}, changed sources count: {1}, changed dests count: {2}",
                deviceDriver.Name, changedSources.Length, changedDests.Length));
            // Unlike the initial path, the event is raised only when at least one source or dest
            // came back.
            if (changedSources.Any() || changedDests.Any())
            {
                OnRegisteredRoutablesAgainstDevice(new DeviceAudioSourcesAndDestsEventArgs(deviceDriver, changedSources,
                    changedDests));
            }
        }

        private sealed class ChannelLookup
        {
            [NotNull] public Dictionary<TxChannel, IDanteAudioSource> sources;

            [NotNull] public Dictionary<RxChannel, IDanteAudioDest> dests;

            internal IDanteAudioSource GetSource(Channel channel)
            {
                // Throws InvalidCastException for a non-Tx channel, or KeyNotFoundException when
                // the channel was not mapped.
                return sources[(TxChannel) channel];
            }

            internal IDanteAudioDest GetDest([NotNull] Channel channel)
            {
                return dests[(RxChannel) channel];
            }
        }

        protected override void HandleImportsSatisfied()
        {
            base.HandleImportsSatisfied();
            // Runs after the base handling so the helper is prepared once the composition imports
            // are in place.
            channelRoutables.CopyActivity();
        }

        protected override void HandleDeviceAdded([NotNull] DanteDeviceDriver danteDeviceDriver)
        {
            base.HandleDeviceAdded(danteDeviceDriver);
            var danteRoutingDeviceHost = danteDeviceDriver.DanteRoutingDeviceHost;
            // The handler is subscribed regardless of readiness, so a device that is not ready now
            // is handled only through later assignment-change events.
            danteRoutingDeviceHost.RoutingChannelAssignmentsChanged += OnRoutingChannelAssignmentsChanged;
            if (danteRoutingDeviceHost.IsReadyForAudioRouting)
            {
                RegisterInitialRoutables(danteRoutingDeviceHost);
            }
        }

        protected override void HandleDeviceRemoved([NotNull] DanteDeviceDriver
            danteDeviceDriver)
        {
            base.HandleDeviceRemoved(danteDeviceDriver);
            // Only the subscription is removed here; nothing is taken out of the registry.
            danteDeviceDriver.DanteRoutingDeviceHost.RoutingChannelAssignmentsChanged -=
                OnRoutingChannelAssignmentsChanged;
        }

        private void OnRoutingChannelAssignmentsChanged([NotNull] object sender, [NotNull] ChannelDriversEventArgs e)
        {
            // The sender must be a DanteRoutingDeviceHost, or the cast throws.
            RegisterChangedRoutables((DanteRoutingDeviceHost) sender, e.ChannelDrivers);
        }

        #region IRegistersRoutablesAgainstChannelDrivers Members

        public event EventHandler<DeviceAudioSourcesAndDestsEventArgs>
            RegisteredRoutablesAgainstDevice;

        #endregion

        private void OnRegisteredRoutablesAgainstDevice(DeviceAudioSourcesAndDestsEventArgs args)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot leave it null.
            var handler = RegisteredRoutablesAgainstDevice;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private IDanteAudioSource CreateSource(DanteDeviceIO deviceIO)
        {
            // The as-cast yields null when the routing channel is not a TxChannel, and that null
            // is passed straight to DeployFunction.
            return channelRoutables.DeployFunction(deviceIO.RoutingChannel as TxChannel);
        }

        private IDanteAudioDest CreateDest(DanteDeviceIO deviceIO)
        {
            // Likewise, a channel that is not an RxChannel reaches ListDeployment as null.
            return channelRoutables.ListDeployment(deviceIO.RoutingChannel as RxChannel);
        }
    }
}
