namespace PRIRORA.DualDomainRouting
{
    using System.Linq;

    using PRIRORA.Severity;
    using PRIRORA.DraneNo.IODevice;
    using PRIRORA.DraneNo.IODevice.Routing.Construction;
    using PRIRORA.UtilsLib;

    using IONet;
    using PRIRORA.IONet.Domains;
    using RoutingEngine.Streaming;
    using PRIRORA.NetworkTypes.IODevice;

    /// <summary>
    /// A base class which encapsulates the common unqualified aspects of supplying static streams 
    /// to the <see cref="StreamCacheBuilder"/>.
    /// </summary>
    public abstract class StaticStreamsProvider : IProvidesStaticStreams
    {
        /// <summary>
        /// The <see cref="Severity.SeverityTraceSource"/>.
        /// </summary>
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("StaticStreamsProvider", System.Diagnostics.SourceLevels.Warning);        
            
        /// <summary>
        /// The <see cref="DanteDeviceClassification"/> for which this provider is providing static streams.
        /// </summary>
        private readonly Classification deviceClassification;

        /// <summary>
        /// The <see cref="IProvidesDualDomainDevices"/>.
        /// </summary>
        private readonly IProvidesDualDomainDevices dualDomainDevicesProvider;

        /// <summary>
        /// The <see cref="StreamsBuilder"/>.
        /// </summary>
        private readonly StreamsBuilder streamsBuilder;

        /// <summary>
        /// The <see cref="Classification"/>.
        /// </summary>
        Classification IProvidesStaticStreams.DeviceClassification => this.deviceClassification;

        /// <summary>
        /// The extension method that provides the relevant static streams with respect 
        /// to the specified <see cref="DanteDeviceDriver"/>.
        /// </summary>
        /// <param name="danteDeviceDriver">
        /// The <see cref="DanteDeviceDriver"/> under its corresponding <see cref="DanteDeviceClassification"/>.
        /// </param>
        /// <returns>
        /// The <see cref="Stream"/> instances.
        /// </returns>
        Stream[] IProvidesStaticStreams.GetStaticStreams(DanteDeviceDriver danteDeviceDriver)
        {
            // Returning null means this provider has nothing for the device. That happens for a
            // different classification, a missing configuration, or an incomplete one.
            var host = danteDeviceDriver.NetHost;

            ISpecifiesDualDomainDevice dualDomainDeviceConfiguration;

            if (!this.TryGetDualDomainDeviceConfiguration(host, out dualDomainDeviceConfiguration))
            {
                return null;
            }

            // Both directions must be configured. A configuration with only one direction produces
            // no streams at all, rather than half a pair.
            if (dualDomainDeviceConfiguration.DualDomainChannelsInputConfiguration == null || dualDomainDeviceConfiguration.DualDomainChannelsOutputConfiguration == null)
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Invalid dual domain configuration specified.");

                return null;
            }

            // The subclass supplies the terminal layout, and the shared builder adds the local
            // environment and the protocols.
            var staticStreams = this.streamsBuilder.BuildStreamsAtDanteDevice(this.BuildDeviceTerminalStreamsBuilder(danteDeviceDriver, dualDomainDeviceConfiguration));
            return staticStreams.ToArray();
        }

        /// <summary>
        /// The extension method of <see cref="DanteDeviceDriver"/> that provides the <see cref="StreamsBuilder"/>
        /// required to construct the dual domain streams. 
        /// </summary>
        /// <param name="danteDeviceDriver">
        /// The <see cref="DanteDeviceDriver"/>.
        /// </param>
        /// <param name="dualDomainDeviceConfiguration">
        /// The object that holds the dual domain port range configuration.
        /// </param>
        /// <returns>
        /// The <see cref="DeviceTerminalStreamsBuilder"/> that will be used to build the
        /// dual domain streams.
        /// </returns>
        protected abstract DeviceTerminalStreamsBuilder BuildDeviceTerminalStreamsBuilder(DanteDeviceDriver danteDeviceDriver, ISpecifiesDualDomainDevice dualDomainDeviceConfiguration);

        /// <summary>
        /// The indirect constructor.
        /// </summary>
        /// <param name="danteDeviceClassification">
        /// The <see cref="DanteDeviceClassification"/>.
        /// </param>
        /// <param name="streamsBuilder">
        /// The object that will build the static streams.
        /// </param>
        /// <param name="dualDomainDevicesProvider">
        /// The object that will be used to provide the dual domain device configuration.
        /// </param>
        protected StaticStreamsProvider(DanteDeviceClassification danteDeviceClassification, StreamsBuilder streamsBuilder, IProvidesDualDomainDevices dualDomainDevicesProvider)
        {
            PriroraAssert.Assert(danteDeviceClassification != null);
            PriroraAssert.Assert(streamsBuilder != null);
            PriroraAssert.Assert(dualDomainDevicesProvider != null);
            this.deviceClassification = danteDeviceClassification;
            this.dualDomainDevicesProvider = dualDomainDevicesProvider;
            this.streamsBuilder = streamsBuilder;
        }       

        /// <summary>
        /// The local method that returns the correct <see cref="ISpecifiesDualDomainDevice"/> instance 
        /// with respect to the specified <see cref="Host"/> instance.
        /// </summary>
        /// <param name="host">
        /// The <see cref="Host"/> for which configuration is required.
        /// </param>
        /// <param name="dualDomainDeviceConfiguration">
        /// The <see cref="ISpecifiesDualDomainDevice"/> instance specifying the dual domain device configuration. 
        /// </param>
        /// <returns>
        /// <b>False</b> if the <see cref="Host"/> does not correspond to the 
        /// <see cref="StaticStreamsProvider"/>'s <see cref="DanteDeviceClassification"/>, otherwise <b>True</b>.
        /// </returns>
        private bool TryGetDualDomainDeviceConfiguration(Host host, out ISpecifiesDualDomainDevice dualDomainDeviceConfiguration)
        {
            PriroraAssert.Assert(host != null);

            // The classification is checked before the lookup, so the configuration provider is
            // only asked about matching devices.
            if (!this.deviceClassification.Equals(host.Classification))
            {
                dualDomainDeviceConfiguration = null;
                return false;
            }

            dualDomainDeviceConfiguration = this.dualDomainDevicesProvider.GetConfigurationOfDevice(host.Name);
            // A matching classification with no configuration under the host name is treated the
            // same as a mismatch.
            return dualDomainDeviceConfiguration != null;
        }
    }
}
