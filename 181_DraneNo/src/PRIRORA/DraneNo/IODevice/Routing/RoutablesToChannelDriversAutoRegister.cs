/*
 * Registers each Dante device's routing-mapped channels as audio sources and destinations in
 * DanteIoRegistry and announces them through RegisteredRoutablesAgainstDevice. When a device is
 * added, the class subscribes to the device's channel-assignment changes and, if the device is
 * ready for routing, registers all of its input and output channels at once. Later assignment
 * changes update only the affected registrations, and the event is raised only when something
 * changed. Removing a device unsubscribes it. All channel-to-routable lookups go through one
 * shared channelResolver, on which OpenSolution is called once imports are satisfied.
 */
#region

using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using DanteFacade.Routing;
using DraneNo.IODevice.Routing;
using PRIRORA.DanteRouting;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;
using RxChannel = PRIRORA.DanteDotNet.Routing.RxChannel;
using TxChannel = PRIRORA.DanteDotNet.Routing.TxChannel;

#endregion

namespace PRIRORA.DraneNo.IODevice.Routing
{
    /// <summary>
    ///     Handles the creation of registered routable mappings against Dante Audio Channel Drivers.
    /// </summary>
    [Export(typeof(IRegistersRoutablesAgainstChannelDrivers))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(DeviceComponentBuilder))]
    internal sealed class RoutablesToChannelDriversAutoRegister : DeviceComponentBuilder, IRegistersRoutablesAgainstChannelDrivers
    {
        /// <summary>
        /// One instance serves every device, since the part is shared; all four lookup helpers and
        /// the guard in RegisterChangedRoutables use it.
        /// </summary>
        private readonly RoutableAudioSourcesAndDestsAutoBuilder channelResolver = new RoutableAudioSourcesAndDestsAutoBuilder();

        private static readonly SeverityTraceSource traceSource
            = new SeverityTraceSource("RoutablesToChannelDriversAutoRegister", SourceLevels.Information);

        private void RegisterInitialRoutables(DanteRoutingDeviceHost danteRoutingDeviceHost)
        {
            // A host without a device driver is skipped silently: nothing is registered and no
            // event is raised.
            PriroraAssert.Assert(danteRoutingDeviceHost != null, "danteRoutingDeviceHost != null");

            var danteDeviceDriver = danteRoutingDeviceHost.DeviceDriver;

            if (danteDeviceDriver == null)
            {
                return;
            }

            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Performing initial registration of routables against audio channel drivers for " + danteDeviceDriver.Name);

            IDanteAudioSource[] sources;

            using (var inputAudioChannelDrivers = danteDeviceDriver.GetInputAudioChannelDrivers())
            {
                // Each resolved source becomes a key mapped to the channel's first net component;
                // ToDictionary throws if two channels resolve to the same source, and First throws
                // if a channel has no net components.
                var rxRoutables = inputAudioChannelDrivers.RoutingMappedChannels.
                    ToDictionary(GetSourceForDeviceIO, deviceIO => deviceIO.NetComponents.First());

                DanteIoRegistry.Instance.Sources.RegisterRange(rxRoutables);

                // The keys are copied before the using block disposes the channel-driver
                // collection.
                sources = rxRoutables.Keys.ToArray();
            }

            IDanteAudioDest[] destinations;

            using (var outputAudioChannelDrivers = danteDeviceDriver.GetOutputAudioChannelDrivers())
            {
                var dests = outputAudioChannelDrivers.RoutingMappedChannels.
                    ToDictionary(GetDestForDeviceIO, deviceIO => deviceIO.NetComponents.First());

                DanteIoRegistry.Instance.Dests.RegisterRange(dests);

                destinations = dests.Keys.ToArray();
            }

            // This path raises the event even when both arrays are empty, unlike the change path
            // below.
            OnRegisteredRoutablesAgainstDevice(new DeviceAudioSourcesAndDestsEventArgs(danteDeviceDriver, sources, destinations));
        }

        private void RegisterChangedRoutables(DanteRoutingDeviceHost danteRoutingDeviceHost, DanteDeviceIO[] channelDrivers)
        {
            var rootDevice = danteRoutingDeviceHost.RoutingDevice;

            // The method returns early only when the device has valid channels and both checks
            // return false; ExitTemplate runs only if ConnectNetwork returns false, and a device
            // without valid channels always proceeds.
            if (rootDevice.HasValidChannels && !channelResolver.ConnectNetwork(rootDevice) && !channelResolver.ExitTemplate(rootDevice))
            {
                return;
            }

            var danteDeviceDriver = danteRoutingDeviceHost.DeviceDriver;

            // ToArray enumerates each update once, so the trace counts and the check below see the
            // same results.
            var changedSources = RoutingChannelAssignmentExtensions.UpdateRoutableRegistrations(channelDrivers, RoutingAssignerArgs.IoStyle.Input, DanteIoRegistry.Instance.Sources, GetSourceForChannel).ToArray();
            var changedDests = RoutingChannelAssignmentExtensions.UpdateRoutableRegistrations(channelDrivers, RoutingAssignerArgs.IoStyle.Output, DanteIoRegistry.Instance.Dests, GetDestForChannel).ToArray();

            traceSource.TraceEvent(TraceEventType.Verbose, 0, $"Processed changed routing channel assignments for {danteDeviceDriver.Name}, changed sources count: {changedSources.Length}, changed dests count: {changedDests.Length}");

            if (changedSources.Any() || changedDests.Any())
            {
                OnRegisteredRoutablesAgainstDevice(new DeviceAudioSourcesAndDestsEventArgs(danteDeviceDriver, changedSources, changedDests));
            }
        }

        protected override void HandleImportsSatisfied()
        {
            base.HandleImportsSatisfied();

            channelResolver.OpenSolution();
        }

        protected override void HandleDeviceAdded(DanteDeviceDriver danteDeviceDriver)
        {
            base.HandleDeviceAdded(danteDeviceDriver);

            var danteRoutingDeviceHost = danteDeviceDriver.DanteRoutingDeviceHost;
            // The handler is attached even when the device is not yet ready, so its channels can
            // still be registered later through assignment changes.
            danteRoutingDeviceHost.RoutingChannelAssignmentsChanged += OnRoutingChannelAssignmentsChanged;

            if (danteRoutingDeviceHost.IsReadyForAudioRouting)
            {
                RegisterInitialRoutables(danteRoutingDeviceHost);
            }
        }

        protected override void HandleDeviceRemoved(DanteDeviceDriver danteDeviceDriver)
        {
            base.HandleDeviceRemoved(danteDeviceDriver);

            // This only detaches the handler; routables already registered for the device stay in
            // DanteIoRegistry.
            danteDeviceDriver.DanteRoutingDeviceHost.RoutingChannelAssignmentsChanged -= OnRoutingChannelAssignmentsChanged;
        }

        private void OnRoutingChannelAssignmentsChanged(object sender, ChannelDriversEventArgs e)
        {
            // The sender is cast directly, so an event raised by any other type throws
            // InvalidCastException.
            RegisterChangedRoutables((DanteRoutingDeviceHost) sender, e.ChannelDrivers);
        }

        public event EventHandler<DeviceAudioSourcesAndDestsEventArgs> RegisteredRoutablesAgainstDevice;

        private void OnRegisteredRoutablesAgainstDevice(DeviceAudioSourcesAndDestsEventArgs e)
        {
            RegisteredRoutablesAgainstDevice?.Invoke(this, e);
        }

        private IDanteAudioSource GetSourceForDeviceIO(DanteDeviceIO deviceIO)
        {
            // With `as`, a channel that is not a TxChannel reaches ExitOptions as null, whereas
            // GetSourceForChannel casts and throws instead.
            return channelResolver.ExitOptions(deviceIO.RoutingChannel as TxChannel);
        }

        private IDanteAudioDest GetDestForDeviceIO(DanteDeviceIO deviceIO)
        {
            return channelResolver.ResolveDevice(deviceIO.RoutingChannel as RxChannel);
        }

        private IDanteAudioSource GetSourceForChannel(Channel channel)
        {
            return channelResolver.ExitOptions((TxChannel) channel);
        }

        private IDanteAudioDest GetDestForChannel(Channel channel)
        {
            return channelResolver.ResolveDevice((RxChannel) channel);
        }
    }
}
