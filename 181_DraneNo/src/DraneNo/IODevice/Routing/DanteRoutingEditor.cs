/*
 * Connects Dante device IO to the routing registry and to signal streaming as devices are
 * integrated. SplitFunction filters device IOs by IO style and splits them by whether they carry a
 * routing channel. Those without a channel lose any routable registered at their device address,
 * and those with one get a new routable registered against their device. RoutingServiceMonitor
 * turns snapshot loading into a requested-state flag with a change event. DanteRouter exposes the
 * audio streamer, DanteRoutingEditor gathers streamers from the providers it imports, and the two
 * device builders attach streamers to each integrated device's terminal and host.
 */
namespace DraneNo.IODevice.Routing
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Linq;
    using DanteFacade.Routing;
    using PRIRORA.IONet;
    using PRIRORA.IONet.Connections;
    using PRIRORA.IONet.Domains;
    using PRIRORA.NetworkTypes.RoutingAssignerArgs;
    using PRIRORA.RoutingEngine.IO;
    using PRIRORA.RoutingEngine.Snapshotting;
    using PRIRORA.RoutingEngine.Streaming;
    using PRIRORA.Severity;
    using PRIRORA.DraneNo;
    using PRIRORA.DraneNo.IODevice;
    using PRIRORA.DraneNo.IODevice.Construction;
    using PRIRORA.DraneNo.IODevice.Routing.Streaming;
    using PRIRORA.DanteRouting;
    using PRIRORA.WelveZo.Device.TxBuffering;
    using PRIRORA.UtilsLib;
    using PRIRORA.UtilsLib.Platform.Composition;
    internal static class RoutingChannelAssignmentExtensions
    {
        private static readonly TraceSource TraceSource = new SeverityTraceSource("DraneNo.IODevice.Routing.RoutingChannelAssignmentExtensions");

        /// <summary>
        /// Returns the deregistered routables first, then the newly registered ones. If no IO
        /// matches ioStyle, both groups fall back to empty sequences and the result is an empty
        /// array.
        /// </summary>
        public static TRoutable[] SplitFunction<TRoutable>(this DanteDeviceIO[] danteDeviceIos, IoStyle ioStyle, Registry<TRoutable> registry, Func<Channel, TRoutable> func)
            where TRoutable : class, IRoutable
        {
            // The group key is true when the IO has a routing channel, so the dictionary below
            // holds at most two entries, keyed true and false.
            var ioDevices = danteDeviceIos
                .Where(d => d.NetIO.IOStyle == ioStyle)
                .GroupBy(d => d.RoutingChannel != null);

            var newDictionary = ioDevices
                .ToDictionary(g => g.Key, g => g.ToArray());

            var typeNew = newDictionary.TryGetValueOrDefault(false)
                          ?? Enumerable.Empty<DanteDeviceIO>();

            // DeregisterRoutables is a lazy iterator, so ToArray runs the removals here, before
            // RegisterRoutables touches the same registry.
            var routables = DeregisterRoutables(typeNew, registry).ToArray();

            var valuesList = newDictionary.TryGetValueOrDefault(true)
                             ?? Enumerable.Empty<DanteDeviceIO>();

            var preExistingRoutables = RegisterRoutables(valuesList, registry, func);

            return new[] {routables, preExistingRoutables}.Flatten().ToArray();
        }

        private static IEnumerable<TRoutable> RegisterRoutables<TRoutable>(IEnumerable<DanteDeviceIO> localRouteIos, Registry<TRoutable> registry, Func<Channel, TRoutable> createRoutable)
            where TRoutable : class, IRoutable
        {
            var dictionary = new Dictionary<TRoutable, Domain>();

            foreach (var deviceIo in localRouteIos)
            {
                // The first net component is treated as the owning device, and First throws if an
                // IO has none.
                var device = deviceIo.NetComponents.First();
                // The domain name is looked up before any deregistration so the error message
                // below can still name it.
                var preexistingDomainName = registry.DomainsManager.Lookup(device.Address);
                var preexistingRoutable = registry.GetByAddress(device.Address);

                // Deregister any now-obsolete routable.
                if (preexistingRoutable != null)
                    registry.Deregister(preexistingRoutable);

                var channel = deviceIo.RoutingChannel;
                var routable = createRoutable(channel);
                var existingRegisteredDomain = registry.GetDomain(routable);
                // A routable built from the channel that is already registered to a different
                // domain is logged and left out. It is not registered and is not part of the
                // returned keys.
                if (existingRegisteredDomain != null && !existingRegisteredDomain.Equals(device))
                {
                    var currentDevice = registry.DomainsManager.Lookup(existingRegisteredDomain.Address);
                    TraceSource.TraceEvent(
                        TraceEventType.Error,
                        0,
                        "Attempting to register {0} against {1} but is already registered against {2}.",
                        routable,
                        preexistingDomainName,
                        currentDevice);
                }
                else
                {
                    // Dictionary.Add throws if createRoutable yields a routable equal to one
                    // already collected in this call.
                    dictionary.Add(routable, device);
                }
            }

            // Registration happens as one batch after the loop, so the conflict checks above do
            // not see routables collected earlier in this same call.
            registry.RegisterRange(dictionary);

            return dictionary.Keys;
        }

        private static IEnumerable<TRoutable> DeregisterRoutables<TRoutable>(IEnumerable<DanteDeviceIO> danteDeviceIos, Registry<TRoutable> registry)
            where TRoutable : class, IRoutable
        {
            // Nothing is deregistered until the caller enumerates the result. Addresses with no
            // registered routable are skipped.
            var devices = danteDeviceIos.Select(x => x.NetComponents.First());
            var nonNullRoutables = devices
                .Select(device => registry.GetByAddress(device.Address))
                .Where(r => r != null);
            foreach (var r in nonNullRoutables)
            {
                registry.Deregister(r);
                yield return r;
            }
        }
    }

    /// <summary>
    /// Shared creation policy gives all importers one instance and one flag.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IRequestsGlobalPriroraConMonTxBuffering))]
    internal sealed class RoutingServiceMonitor : IRequestsGlobalPriroraConMonTxBuffering
    {
        private bool requestedState;

        [ImportingConstructor]
        private RoutingServiceMonitor(SnapshotLoaderRegistry snapshotLoaders)
        {
            // Subscribes only to the loaders returned at construction time.
            foreach (var snapshotLoader in snapshotLoaders.GetAllSnapshotLoaders())
            {
                snapshotLoader.IsLoadingSnapshotChanged += this.OnIsLoadingSnapshotChanged;
            }
        }

        public bool RequestedState
        {
            get
            {
                return this.requestedState;
            }

            private set
            {
                // Setting the same value raises no event.
                if (this.requestedState == value)
                    return;

                this.requestedState = value;
                this.OnRequestedStateChanged();
            }
        }

        public event EventHandler RequestedStateChanged;

        private void OnRequestedStateChanged()
        {
            // Copying the delegate to a local avoids a null call if the last handler unsubscribes
            // between the check and the call.
            var handler = this.RequestedStateChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void OnIsLoadingSnapshotChanged(object sender, EventArgs eventArgs)
        {
            // The flag mirrors whichever loader raised the latest change. For example, if loader A
            // starts loading (true) and loader B then finishes (false), the flag becomes false.
            this.RequestedState = ((SnapshotLoader)sender).IsLoadingSnapshot;
        }
    }

    [Export(typeof(IProvidesDanteDeviceSignalStreamer))]
    internal sealed class DanteRouter : IProvidesDanteDeviceSignalStreamer
    {
        private IStreamsSignalTypes signalStreamer;

        [ImportingConstructor]
        private DanteRouter(DanteAudioSignalStreamer streamer)
        {
            // The injected DanteAudioSignalStreamer becomes the streamer this provider exposes.
            this.SignalStreamer = streamer;
        }

        public IStreamsSignalTypes SignalStreamer
        {
            get
            {
                return this.signalStreamer;
            }

            private set
            {
                this.signalStreamer = value;
            }
        }
    }

    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class DanteRoutingEditor : InitComponentImporter<IProvidesDanteDeviceSignalStreamer>
    {

        public IEnumerable<IStreamsSignalTypes> SignalStreamers
        {
            get
            {
                // The projection is lazy, so it reads the components again on every enumeration.
                return Components.Select(comp => comp.SignalStreamer);
            }
        }
    }

    [Export(typeof(DeviceComponentBuilder))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DantePortBuilder : DeviceComponentBuilder
    {
        private readonly DanteRoutingEditor danteRoutingEditor;

        private readonly SignalTypeStreamerRegistry signalTypeManager;

        private readonly SeverityTraceSource traceSource = new SeverityTraceSource("DantePortBuilder", SourceLevels.Information);

        [ImportingConstructor]
        private DantePortBuilder(DanteRoutingEditor danteRoutingEditor, SignalTypeStreamerRegistry signalTypeManager)
        {
            this.danteRoutingEditor = danteRoutingEditor;
            this.signalTypeManager = signalTypeManager;
        }

        protected override void HandleDeviceIntegrated(DanteDeviceDriver danteDeviceDriver)
        {
            // The base handling runs before the terminal is registered.
            base.HandleDeviceIntegrated(danteDeviceDriver);
            this.RegisterTerminal(danteDeviceDriver);
        }

        private void RegisterTerminal(DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert(deviceDriver != null);
            // The terminal is registered under the Dante protocol before any streamer is
            // associated with it.
            var terminal = DanteConnectionFactory.BuildDanteTerminal(deviceDriver);
            PRIRORA.IONet.CoreComponentsImporter.ConnectionsManager.DynamicPortsRegistry.Register(terminal, DanteCommunicationsProtocol.Instance);

            // Every streamer from the editor is attached to the new terminal.
            foreach (var streamer in this.danteRoutingEditor.SignalStreamers)
            {
                try
                {
                    this.signalTypeManager.AssociateStreamerWithTerminal(terminal, streamer);
                }
                catch (ArgumentException e)
                {
                    // The message is traced, with null replaced by an empty string, and the
                    // exception is rethrown. Any remaining streamers are therefore not associated.
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, e.Message ?? "");
                    throw;
                }
            }
        }
    }

    [Export(typeof(DeviceComponentBuilder))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DanteAudioSignalStreamerDescriptionBuilder : DeviceComponentBuilder
    {
        private readonly SignalTypeStreamerRegistry streamManager;
        private readonly IStreamsSignalTypes router;

        [ImportingConstructor]
        private DanteAudioSignalStreamerDescriptionBuilder(
            [Import] SignalTypeStreamerRegistry streamMgr,
            [Import] DanteAudioSignalStreamer dstxMgr)
        {
            this.streamManager = streamMgr;
            this.router = dstxMgr;
        }

        protected override void HandleDeviceIntegrated(DanteDeviceDriver danteDeviceDriver)
        {
            base.HandleDeviceIntegrated(danteDeviceDriver);
            this.RegisterHost(danteDeviceDriver);
        }

        private void RegisterHost(DanteDeviceDriver deviceDriver)
        {
            // Streamers are keyed by host ID here, while DantePortBuilder keys them by terminal.
            var hostId = deviceDriver.NetHost.Address.HostID;
            this.streamManager.AssociateStreamerWithHost(hostId, this.router);
        }
    }
}
