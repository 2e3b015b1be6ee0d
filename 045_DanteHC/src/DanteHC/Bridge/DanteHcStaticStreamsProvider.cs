/*
 * Supplies the shared static streams provider for Dante HC devices. The base is given the Dante HC
 * device classification, a streams builder over the local host environment with the HC bridge
 * protocols, and the global HC devices configuration. When the base needs a terminal streams
 * builder for a device, BuildDeviceTerminalStreamsBuilder returns one whose terminal is the
 * Blacklight terminal built from the driver's network host id.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteHC.Bridge;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.DanteHC.Driver;
using PRIRORA.DualDomainRouting;
using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Routing;
using PRIRORA.DraneNo.IODevice.Routing.Construction;
using PRIRORA.UtilsLib;

namespace DanteHC.Bridge
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof (IProvidesStaticStreams))]
    internal sealed class DanteHcStaticStreamsProvider : StaticStreamsProvider
    {
        [ImportingConstructor]
        private DanteHcStaticStreamsProvider(ISpecifiesLocalHostEnvironment localHostEnvironment)
            : base(DanteHcDeviceClassification.Instance, new StreamsBuilder(localHostEnvironment, new HcBridgeProtocols()),
                HcDevicesConfigurationProvider.GlobalConfiguration)
        {
        }

        protected override DeviceTerminalStreamsBuilder BuildDeviceTerminalStreamsBuilder(DanteDeviceDriver danteDeviceDriver,
            ISpecifiesDualDomainDevice dualDomainDeviceConfiguration)
        {
            return new DanteHcDeviceTerminalStreamsBuilder(danteDeviceDriver, dualDomainDeviceConfiguration);
        }

        private sealed class DanteHcDeviceTerminalStreamsBuilder : DeviceTerminalStreamsBuilder
        {
            /// <summary>
            /// The terminal is derived from the driver's host address inside the base-constructor
            /// call, so the driver must already have a NetHost with an address at this point.
            /// </summary>
            public DanteHcDeviceTerminalStreamsBuilder(DanteDeviceDriver danteDeviceDriver, ISpecifiesDualDomainDevice dualDomainDeviceConfiguration)
                : base(danteDeviceDriver, danteDeviceDriver.NetHost.Address.HostID.BuildBlacklightTerminal(),
                    dualDomainDeviceConfiguration)
            {
                // This check runs only after the base constructor has already received the
                // configuration.
                PriroraAssert.Assert(dualDomainDeviceConfiguration != null);
            }
        }
    }
}
