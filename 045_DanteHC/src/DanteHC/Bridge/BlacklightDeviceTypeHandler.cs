/*
 * Configures a Blacklight port for one device type. When a port is configured, it refreshes which
 * MADI ports are fitted and sets each primary MADI port to no redundancy, active, labelled "Card"
 * and associated with its host. It then looks up the stored configuration for that port and
 * applies its dual-domain channel settings to the port's MADI. Detection does nothing. Subclasses
 * only pass in the device type they handle.
 */
namespace DanteHC.Bridge
{
    using PRIRORA.Blacklight;
    using PRIRORA.BulkIO;
    using PRIRORA.DanteHC.Bridge.Config;
    using PRIRORA.DualDomainRouting;
    using PRIRORA.IODevice;
    using PRIRORA.NetworkTypes.IODevice;
    using PRIRORA.UtilsLib;

    internal abstract class BlacklightDeviceTypeHandler : IHandlesBlacklightDeviceType
    {
        private readonly GlobalConfiguration configuration;
        private readonly BlacklightDeviceType handledDeviceType;

        protected BlacklightDeviceTypeHandler(BlacklightDeviceType handledDeviceType)
        {
            this.handledDeviceType = handledDeviceType;
            // The configuration object is read once, here, so later calls use this same reference
            // even if the provider's property returns another object afterwards.
            this.configuration = HcDevicesConfigurationProvider.GlobalConfiguration;
        }

        public BlacklightDeviceType HandledDeviceType => this.handledDeviceType;

        public string MadiPortLabel => @"Card";

        void IHandlesBlacklightDeviceType.HandleConfigurationOnPort(PrimaryBlacklightPortDriver portDriver)
        {
            portDriver.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, @"Configuring ""{0}"" as {1}.", portDriver, this.HandledDeviceType);

            var madiOnBlacklight = portDriver.MadiOnBlacklight;
            // Fitted states are refreshed before the loop so that the set of primary MADI port
            // drivers reflects the current hardware.
            madiOnBlacklight.RefreshAllMadiPortIsFittedStates();
            foreach (var madiPortDriver in madiOnBlacklight.PrimaryMadiPortDrivers)
            {
                this.ConfigureMadiPort(portDriver, madiPortDriver);
            }

            // GlobalIndex counts from zero and configuration port numbers count from one, so index
            // 0 looks up port 1.
            var blacklightPortNumber = portDriver.GlobalIndex + 1;
            var deviceConfiguration = this.configuration.GetConfigurationAtBlacklightPortNumber(blacklightPortNumber);
            // With no stored configuration the MADI ports stay configured as above, but no channel
            // settings are applied and only a warning is traced.
            if (deviceConfiguration == null)
            {
                portDriver.Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "No configuration specified for {0}.", portDriver);
                return;
            }

            portDriver.MadiOnBlacklight.ApplyDualDomainChannelsConfiguration(deviceConfiguration, null);
        }

        void IHandlesBlacklightDeviceType.HandleDetectionOnPort(PrimaryBlacklightPortDriver portDriver)
        {
            // Do nothing
        }

        private void ConfigureMadiPort(BlacklightPortDriver portDriver, PrimaryMadiPortDriver madiPortDriver)
        {
            PriroraAssert.Assert(portDriver != null);
            PriroraAssert.Assert(madiPortDriver != null);

            // Redundancy is switched off on every primary MADI port of the Blacklight, whatever
            // the device type.
            madiPortDriver.ConfigureRedundancy(PRIRORA.NetworkTypes.IODevice.RedundancyScheme.None, true);
            madiPortDriver.IsActive = true;
            madiPortDriver.LabelWithinHost = this.MadiPortLabel;
            madiPortDriver.AssociateWithHost = true;

            portDriver.Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "{0} redundancy is now {1}.", madiPortDriver, madiPortDriver.Redundancy);
        }
    }
}
