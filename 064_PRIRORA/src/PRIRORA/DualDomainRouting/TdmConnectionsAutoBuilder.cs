namespace PRIRORA.DualDomainRouting
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Linq;

    using PRIRORA.BulkIO;
    using PRIRORA.DspIO;
    using PRIRORA.IONet;
    using PRIRORA.IONet.Connections;
    using PRIRORA.IONet.CoreComponents;
    using PRIRORA.IONet.Domains;
    using PRIRORA.RoutingEngine.Streaming;
    using PRIRORA.Severity;
    using PRIRORA.DraneNo.IODevice;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// The tdm connections auto builder class, which makes new <see cref="Connection"/>s
    /// on the local host when new remote hosts are detected.
    /// </summary>
    public abstract class TdmConnectionsAutoBuilder
    {
        /// <summary>
        /// The <see cref="SignalTypeStreamerRegistry"/> instance used to associate
        /// a <see cref="DspAudioSignalStreamer"/> to the local host <see cref="Terminal"/> 
        /// instances.
        /// </summary>
        [Import]
        private SignalTypeStreamerRegistry signalTypeStreamerRegistry;

        /// <summary>
        /// The <see cref="DspAudioSignalStreamer"/> instance.
        /// </summary>
        [Import]
        private DspAudioSignalStreamer signalStreamer;

        /// <summary>
        /// The <see cref="LocalHostTdmConnectionFactory"/> instance responsible for building 
        /// the bundle of <see cref="Connection"/>s.
        /// </summary>
        private readonly LocalHostTdmConnectionFactory localHostTdmConnectionFactory;

        /// <summary>
        /// The <see cref="HashSet{DanteDeviceDriver}"/> instance.
        /// </summary>
        private readonly HashSet<DanteDeviceDriver> configuredDevices = new HashSet<DanteDeviceDriver>();

        /// <summary>
        /// The <see cref="SeverityTraceSource"/>.
        /// </summary>
        protected abstract SeverityTraceSource Trace { get; }

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="configuredDeviceDetector">
        /// The <see cref="ConfiguredDeviceDetector"/> instance.
        /// </param>   
        /// <param name="localHostTdmConnectionFactory">
        /// The <see cref="LocalHostTdmConnectionFactory"/>.
        /// </param>
        protected TdmConnectionsAutoBuilder(ConfiguredDeviceDetector configuredDeviceDetector, LocalHostTdmConnectionFactory localHostTdmConnectionFactory)
        {
            // This subscribes to the detector for the lifetime of the detector. Nothing here
            // unsubscribes.
            this.localHostTdmConnectionFactory = localHostTdmConnectionFactory;
            configuredDeviceDetector.DetectedConfiguredDevice += this.Detected_ConfiguredDevice;
            configuredDeviceDetector.DeviceConfigurationChanged += this.DeviceConfiguration_Changed;
            configuredDeviceDetector.PreConfiguredDeviceRemoved += this.PreConfiguredDevice_Removed;
        }

        /// <summary>
        /// The remote TDM <see cref="Terminal"/> extension.
        /// </summary>
        /// <param name="remoteDeviceHostId">
        /// The <see cref="HostID"/> of the <see cref="Terminal"/> to be returned.
        /// </param>
        /// <returns>
        /// The <see cref="Terminal"/> of the specified device.
        /// </returns>
        protected abstract Terminal GetRemoteTdmTerminal(HostID remoteDeviceHostId);

        /// <summary>
        /// The <see cref="ConnectionID"/>s extension method.
        /// </summary>
        /// <param name="host">
        /// The <see cref="Host"/>.
        /// </param>
        /// <returns>
        /// The <see cref="ConnectionID"/>s.
        /// </returns>
        private ConnectionID[] ConnectionIDs(Host host)
        {
            // The remote terminal is resolved again from the host ID, so removal finds connections
            // by terminal rather than by keeping a record of them.
            var extension = new Extension() { remoteTdmTerminal = this.GetRemoteTdmTerminal(host.Address.HostID) };
            return CoreComponentsImporter.ConnectionsManager.AllConnections.Where(extension.ContainsRemoteTdmTerminal).Select(x => x.NetID).ToArray();
        }

        /// <summary>
        /// The <see cref="ConfiguredDeviceDetector.DetectedConfiguredDevice"/> event handler.
        /// </summary>
        /// <param name="sender">
        /// The object invoking the <see cref="ConfiguredDeviceDetector.DetectedConfiguredDevice"/> event.
        /// </param>
        /// <param name="args">
        /// The <see cref="ConfiguredDualDomainDeviceEventArgs"/>.
        /// </param>
        private void Detected_ConfiguredDevice(object sender, ConfiguredDualDomainDeviceEventArgs args)
        {
            this.RegisterConnections(args.DeviceConfiguration, args.DanteDevice);
        }

        /// <summary>
        /// The <see cref="ConfiguredDeviceDetector.DeviceConfigurationChanged"/> event handler
        /// method.
        /// </summary>
        /// <param name="sender">
        /// The object invoking the <see cref="ConfiguredDeviceDetector.DeviceConfigurationChanged"/> event.
        /// </param>
        /// <param name="args">
        /// The <see cref="ConfiguredDualDomainDeviceEventArgs"/>.
        /// </param>
        private void DeviceConfiguration_Changed(object sender, ConfiguredDualDomainDeviceEventArgs args)
        {            
            var device = args.DanteDevice;
            // A device already configured has its connections rebuilt when its configuration
            // changes, so they take the new port number.
            if (this.configuredDevices.Contains(device))
            {
                this.DeregisterConnections(device.NetHost);
                this.configuredDevices.Remove(device);
            }

            this.RegisterConnections(args.DeviceConfiguration, device);
        }

        /// <summary>
        /// The event handler for the event invoked following the removal of a previously
        /// configured device.
        /// </summary>
        /// <param name="sender">
        /// The object that invoked the event.
        /// </param>
        /// <param name="args">
        /// The <see cref="DanteDeviceEventArgs"/> instance.
        /// </param>
        private void PreConfiguredDevice_Removed(object sender, DanteDeviceEventArgs args)
        {
            // The connections are removed before the device is forgotten, so a later detection of
            // the same device rebuilds them from scratch.
            this.DeregisterConnections(args.DanteDevice.NetHost);
            this.configuredDevices.Remove(args.DanteDevice);
        }

        /// <summary>
        /// The register connections method.
        /// </summary>
        /// <param name="danteDeviceConfiguration">
        /// The <see cref="ISpecifiesDualDomainDevice"/>.
        /// </param>
        /// <param name="danteDeviceDriver">
        /// The <see cref="DanteDeviceDriver"/>.
        /// </param>
        private void RegisterConnections(ISpecifiesDualDomainDevice danteDeviceConfiguration, DanteDeviceDriver danteDeviceDriver)
        {
            // configuredDevices keeps registration to once per driver, so repeated detection
            // events do not duplicate connections.
            if (this.configuredDevices.Contains(danteDeviceDriver))
            {
                return;
            }

            // The configured TDM port number is 1-based and the factory expects it 0-based. For
            // example, port 3 becomes 2.
            this.GenerateTdmConnections(danteDeviceDriver.NetHost, danteDeviceConfiguration.TdmPortNumber - 1);
            // The device is added only after generation succeeds. If an exception escapes, the
            // device can be tried again.
            this.configuredDevices.Add(danteDeviceDriver);
        }
        
        /// <summary>
        /// This method queries the collected device for its <see cref="Terminal"/> and then creates
        /// a <see cref="Connection"/> between that <see cref="Terminal"/> and each of the local host's
        /// <see cref="Terminal"/>s. 
        /// </summary>
        /// <param name="host">
        /// The device on which the connections are being created.
        /// </param>
        /// <param name="tdmPortNumber">
        /// The port number that is being used on the TDM terminal.
        /// </param>
        private void GenerateTdmConnections(Host host, int tdmPortNumber)
        {
            var remoteTerminal = this.GetRemoteTdmTerminal(host.Address.HostID);

            // The cast to short truncates port values outside the short range.
            var connections = this.localHostTdmConnectionFactory.BuildConnections((short)tdmPortNumber, remoteTerminal);

            // Connections are registered before the streamers are associated. A failure in
            // association leaves them registered.
            CoreComponentsImporter.ConnectionsManager.Register(connections);

            // Distinct makes sure each terminal is associated only once, even when it is shared by
            // several connections.
            var terminals = connections.SelectMany(x => x.GetTerminals()).Distinct().ToArray();

            try
            {
                terminals.ForEach(this.SignalTypeStreamerRegistry_AssociateStreamerWithTerminal);
            }
            catch (ArgumentException e)
            {
                this.Trace.TraceEvent(TraceEventType.Error, 0, e.Message ?? string.Empty);
                // The exception is logged and then rethrown, so the caller still sees the failure.
                throw;
            }
        }

        /// <summary>
        /// The local extension method that deregisters the <see cref="Connection"/>s
        /// between the local host and the remote TDM <see cref="Terminal"/> of the given host.
        /// </summary>
        /// <param name="host">
        /// The <see cref="Host"/>.
        /// </param>
        private void DeregisterConnections(Host host)
        {
            var connectionIDs = this.ConnectionIDs(host);

            // Deregister is skipped when nothing matches, for example for a device that never had
            // connections built.
            if (connectionIDs.Length == 0)
            {
                return;
            }

            CoreComponentsImporter.ConnectionsManager.Deregister(connectionIDs);
        }

        /// <summary>
        /// The signal type streamer registry associate streamer with terminal method.
        /// </summary>
        /// <param name="terminal">
        /// The terminal.
        /// </param>
        private void SignalTypeStreamerRegistry_AssociateStreamerWithTerminal(Terminal terminal)
        {
            this.signalTypeStreamerRegistry.AssociateStreamerWithTerminal(terminal, this.signalStreamer);
        }

        /// <summary>
        /// The <see cref="Connection"/> local extension type, which maintains the remote TDM <see cref="Terminal"/>.
        /// </summary>
        private sealed class Extension
        {
            /// <summary>
            /// The remote TDM <see cref="Terminal"/>.
            /// </summary>
            public Terminal remoteTdmTerminal;

            /// <summary>
            /// The extension method that returns true if the <see cref="Connection"/> contains the local <see cref="remoteTdmTerminal"/>.
            /// </summary>
            /// <param name="connection">
            /// The <see cref="Connection"/>.
            /// </param>
            /// <returns>
            /// True if the <see cref="Connection"/> is between the remote TDM <see cref="Terminal"/> and a local <see cref="Terminal"/>.
            /// </returns>
            public bool ContainsRemoteTdmTerminal(Connection connection)
            {
                // A connection matches the remote terminal on either end, so connections in both
                // directions are removed.
                return connection.FromTerminal.Equals(this.remoteTdmTerminal) || connection.ToTerminal.Equals(this.remoteTdmTerminal);
            }
        }
    }
}
