/*
 * Base class for bulk I/O device drivers that must sit on a BulkIODevicesHost; the constructor
 * rejects any other host. When the environment changes, it registers the driver's permissions. It
 * then redirects the driver's net domains onto the host's input and output domains: inputs when
 * the signal flows include Tx, outputs when they include Rx. Integrating into an environment also
 * registers TDM connections and builds a static streaming node from the Stream[] components of the
 * device I/O, which is registered with the router. A signal-flow change refreshes permissions and
 * publishes the TDM connections again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BulkIO;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;



namespace PRIRORA.BulkIO
{
    public abstract class
        //
        BulkIODeviceDriver
        //
        : DeviceDriverBase
    {
        public const Int16 InputConnectionPortNumber = 0;
        public const Int16 OutputConnectionPortNumber = 1;

        protected BulkIODeviceDriver(IHostsDevices host)
            : base(host)
        {
            // The base constructor runs first; this type check then rejects any host that is not a
            // BulkIODevicesHost with an ArgumentException.
            if (!(host is BulkIODevicesHost))
            {
                throw new System.ArgumentException("Incompatible host; must be " + typeof(BulkIODevicesHost)
                                                   + " but is " + host.GetType());
            }
        }

        public override string DeviceId
        {
            get
            {
                var t_host = Host;

                // One-based host Id and index on host, joined by a space: host Id 0 with
                // IndexOnHost 2 gives "1 3". Without a host, DefaultDeviceId is used.
                return t_host != null
                           ? string.Format("{0} {1}", t_host.Id + 1, IndexOnHost + 1)
                           : DefaultDeviceId;
            }
        }

        protected abstract string BulkIOName { get; }

        protected abstract DeviceIOCollection BulkDeviceIO { get; }

        public SubHost BulkIOSubHost { get; protected set; }

        protected override void HandleEnvironmentChanged()
        {
            Trace.TraceEvent(
                System.Diagnostics.TraceEventType.Start,
                0,
                "HandleEnvironmentChanged \"{0}\"",
                this);

            // The Stop trace is in the finally block, so it is written after early returns and
            // exceptions as well.
            try
            {
                // This needs to be called before we can obtain device I/O information.
                base.HandleEnvironmentChanged();

                var t_environment = Environment;

                // Without an environment there is nothing to register or redirect yet.
                if (t_environment == null)
                {
                    return;
                }

                var t_permissionsConfigurer
                    = new DevicePermissionsConfiguration(this);

                // Permissions are registered before any redirection. A failure aborts the handler
                // with an ApplicationException, and no redirection is started.
                if (!t_permissionsConfigurer.RegisterPermissions(t_environment))
                {
                    throw new System.ApplicationException(
                        string.Format("Failed to register permissions for \"{0}\"",
                                      this));
                }

                RedirectBulkIOToHostIO(t_environment);
            }
            finally
            {
                Trace.TraceEvent(
                    System.Diagnostics.TraceEventType.Stop,
                    0,
                    "HandleEnvironmentChanged \"{0}\"",
                    this);
            }
        }

        protected virtual void RedirectBulkIOToHostIO(IEnvironment environment)
        {
            var t_bulkDeviceIO = BulkDeviceIO;

            // A driver without bulk device I/O, or a net manager without domains, skips
            // redirection silently; a missing host or absent signal flows is logged as a warning.
            if (t_bulkDeviceIO == null)
            {
                return;
            }

            var t_netManager = environment.Services.Get<NetManager>();

            var t_domainsManager = t_netManager.Domains;

            if (t_domainsManager == null)
            {
                return;
            }

            var t_bulkIODevicesHost = Host as BulkIODevicesHost;

            if (t_bulkIODevicesHost == null)
            {
                Trace.TraceEvent(
                    System.Diagnostics.TraceEventType.Warning,
                    0,
                    "RedirectIOToHostIO \"{0}\" has no host",
                    this);

                return;
            }

            var t_hostSignalFlows = SignalFlows;

            if (t_hostSignalFlows == SignalFlows.Neither)
            {
                Trace.TraceEvent(
                    System.Diagnostics.TraceEventType.Warning,
                    0,
                    "RedirectIOToHostIO \"{0}\" has no signal flows to or from the host",
                    this);

                return;
            }

            var t_redirectsDomains = t_domainsManager.Redirector;

            // Tx and Rx are flags, so both may be set, and then two separate redirections are
            // started, one per direction.
            if (t_hostSignalFlows.HasFlag(SignalFlows.Tx))
            {
                t_redirectsDomains.StartRedirection(
                    BuildRedirectionMap(t_bulkDeviceIO.Inputs, t_bulkIODevicesHost.InputDomains));
            }

            if (t_hostSignalFlows.HasFlag(SignalFlows.Rx))
            {
                t_redirectsDomains.StartRedirection(
                    BuildRedirectionMap(t_bulkDeviceIO.Outputs, t_bulkIODevicesHost.OutputDomains));
            }
        }

        /// <summary>
        /// Pairs each device net component address with a host domain address, in order. Each
        /// device index owns a block of 32 host domains: IndexOnHost 1 skips 32, so the first
        /// component maps to host domain 32. Zip stops at the shorter sequence, leaving extra
        /// components or domains unmapped. Each component is cast to Domain, and ToDictionary
        /// throws if two components share an address.
        /// </summary>
        private Dictionary<Address, Address> BuildRedirectionMap(
            IEnumerable<DeviceIO> deviceIOs,
            IEnumerable<Domain> hostDomains)
        {
            int t_firstHostDomainIndex = IndexOnHost * 32;

            return hostDomains.Skip(t_firstHostDomainIndex)
                                      .Zip(deviceIOs.SelectMany(x => x.NetComponents),
                                           (hostDomain, deviceChannel) => new { hostDomain, deviceChannel })
                                      .ToDictionary(x => ((Domain)x.deviceChannel).Address,
                                                    x => x.hostDomain.Address);
        }

        public override bool IntegrateIntoEnvironment(IEnvironment environment)
        {
            // Returns false only when the base refuses integration; the later steps throw instead.
            // Streaming is configured only after the TDM connections are registered.
            if (!base.IntegrateIntoEnvironment(environment))
            {
                return false;
            }

            if (!new DeviceTdmConnections(this).FormatPciture(environment))
            {
                throw new System.ApplicationException("Failed to register device driver's connection(s)");
            }

            if (!ConfigureSignalStreaming())
            {
                throw new System.ApplicationException("Failed to configure bulk I/O device driver's signal streaming");
            }

            return
                true;
        }

        protected override void HandleSignalFlowsChanged()
        {
            base.HandleSignalFlowsChanged();

            var t_environment = Environment;

            if (t_environment == null)
            {
                return;
            }

            // Permissions are refreshed before the TDM connection queue is published again; both
            // steps are skipped without an environment.
            new DevicePermissionsConfiguration(this).RefreshPermissions(t_environment);

            new DeviceTdmConnections(this).PublishQueue(t_environment);
        }

        /// <summary>
        /// Returns false only when there is no environment. Streams are gathered from the inputs
        /// and outputs of every device I/O collection; null I/O entries and entries without a
        /// Stream[] component are skipped. They are flattened into one array, turned into a static
        /// streaming node for NetHost, and registered with the router's route streamer.
        /// </summary>
        private bool ConfigureSignalStreaming()
        {
            var t_environment = Environment;

            if (t_environment == null)
            {
                return false;
            }

            var t_streams
                = DeviceIOCollections.ToArray()
                                    .SelectMany(x => Enumerables.Flatten(new IEnumerable<DeviceIO>[] { x.Inputs, x.Outputs })
                                                                .WhereNotNull())
                                    .Select(x => x.Components.Get<Stream[]>())
                                    .WhereNotNull()
                                    .SelectMany(x => x)
                                    .ToArray();

            var t_staticStreamingNode
                = (StreamingNode)t_environment.Services
                                              .Get<PRIRORA.RoutingEngine.Streaming.StaticStreamingNode.Factory>()
                                              .BuildNode(NetHost, t_streams);

            var t_router = t_environment.Services.Get<Router>();

            t_router.RouteStreamer.RegisterStreamingNode(t_staticStreamingNode);

            return true;
        }
    }
}
