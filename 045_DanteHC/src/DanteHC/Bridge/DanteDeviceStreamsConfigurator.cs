/*
 * Supplies the static network streams for Dante HC devices as a shared MEF export. The base
 * provider is given the HC device classification, a StreamsBuilder over the local host environment
 * and the HC bridge protocols, and the global configuration. For each device, the override below
 * supplies a terminal-streams builder whose terminal is derived from the driver's network host ID.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteHC.Bridge;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.DanteHC.Driver;
using PRIRORA.DraneNo.IODevice.Routing.Construction;
using PRIRORA.DualDomainRouting;
using PRIRORA.IODevice;
using PRIRORA.Blacklight;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Routing;
using PRIRORA.UtilsLib;

namespace DanteHC.Bridge
{
    /// <summary>
    /// Configures the network connection that should be instantiated for a given DraneNo.IODevice.
    /// </summary>
    [Export(typeof(IProvidesStaticStreams))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class DanteDeviceStreamsConfigurator : StaticStreamsProvider
    {
        /// <summary>
        /// MEF builds the single shared instance through this constructor, injecting the local host
        /// environment.
        /// </summary>
        [ImportingConstructor]
        DanteDeviceStreamsConfigurator(ISpecifiesLocalHostEnvironment localHostEnvironment)
            : base(DanteHcDeviceClassification.Instance, new StreamsBuilder(localHostEnvironment, (ISpecifiesDualDomainProtocols) new HcBridgeProtocols()), HcDevicesConfigurationProvider.GlobalConfiguration)
        {}

        protected override DeviceTerminalStreamsBuilder BuildDeviceTerminalStreamsBuilder(DanteDeviceDriver danteDeviceDriver, ISpecifiesDualDomainDevice dualDomainDeviceConfiguration)
        {
            // Pairs the driver with its dual-domain configuration in the HC-specific builder.
            return new HcDeviceTerminalStreamsBuilder(danteDeviceDriver, dualDomainDeviceConfiguration);
        }

        private sealed class HcDeviceTerminalStreamsBuilder : DeviceTerminalStreamsBuilder
        {
            /// <summary>
            /// The terminal is built from the driver's NetHost address host ID, so NetHost must
            /// already be set when this runs.
            /// </summary>
            public HcDeviceTerminalStreamsBuilder(DanteDeviceDriver danteDeviceDriver, ISpecifiesDualDomainDevice dualDomainDevice)
                : base(danteDeviceDriver, danteDeviceDriver.NetHost.Address.HostID.BuildBlacklightTerminal(), dualDomainDevice)
            {
                // The non-null check on the configuration runs only after the base constructor has
                // already received it.
                PriroraAssert.Assert(dualDomainDevice != null);
            }
        }
    }
}
