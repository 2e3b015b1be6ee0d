/*
 * Holds the configuration behaviour shared by the DanteHC Blacklight device-type handlers, whose
 * subclasses only choose the handled device type. Configuring a port first refreshes the fitted
 * states of its MADI ports. Each primary MADI port is then set to no redundancy, made active,
 * labelled and associated with its host. Last, the dual-domain channel configuration for that port
 * number is applied if one exists. Detection on a port does nothing. The global configuration is
 * read once, at construction.
 */
using System.ComponentModel.Composition;
using PRIRORA.Blacklight;
using PRIRORA.BulkIO;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.DualDomainRouting;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace DanteHC.Bridge
{
    internal abstract class DanteHcDeviceTypeHandler : IHandlesBlacklightDeviceType
    {
        private readonly GlobalConfiguration globalConfiguration;
        private readonly BlacklightDeviceType handledDeviceType;

        protected DanteHcDeviceTypeHandler(BlacklightDeviceType handledDeviceType)
        {
            this.handledDeviceType = handledDeviceType;
            // Only the reference is kept, so a later replacement of the provider's global
            // configuration object does not reach this handler.
            this.globalConfiguration = HcDevicesConfigurationProvider.GlobalConfiguration;
        }

        public BlacklightDeviceType HandledDeviceType 
        { 
            get { return this.handledDeviceType; }
        }

        public string MadiPortLabel
        {
            get { return "Card"; }
        }

        void IHandlesBlacklightDeviceType.HandleConfigurationOnPort(PrimaryBlacklightPortDriver portDriver)
        {
            portDriver.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                "Configuring \"{0}\" as {1}.", portDriver, this.HandledDeviceType);

            var madiOnBlacklight = portDriver.MadiOnBlacklight;
            madiOnBlacklight.RefreshAllMadiPortIsFittedStates();

            foreach (var primaryMadiPortDriver in madiOnBlacklight.PrimaryMadiPortDrivers)
            {
                this.ConfigureMadiPort(portDriver, primaryMadiPortDriver);
            }

            // GlobalIndex counts from zero while configurations are keyed by port number counted
            // from one, so index 0 looks up port 1.
            var portNumber = portDriver.GlobalIndex + 1;
            var deviceConfiguration = this.globalConfiguration.GetConfigurationAtBlacklightPortNumber(portNumber);
            // A port without configuration still has its MADI ports set up above; only the channel
            // configuration is skipped, with a warning.
            if (deviceConfiguration == null)
            {
                portDriver.Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0,
                    "No configuration specified for {0}.", portDriver);
                return;
            }

            madiOnBlacklight.ApplyDualDomainChannelsConfiguration(deviceConfiguration);
        }

        /// <summary>
        /// Detection needs no action for these device types; the empty body only satisfies the
        /// interface.
        /// </summary>
        void IHandlesBlacklightDeviceType.HandleDetectionOnPort(PrimaryBlacklightPortDriver portDriver)
        {
        }
        
        private void ConfigureMadiPort(BlacklightPortDriver portDriver, PrimaryMadiPortDriver madiPortDriver)
        {
            PriroraAssert.Assert(portDriver != null);
            PriroraAssert.Assert(madiPortDriver != null);
            
            // Redundancy is set before activation, and the trace below logs the resulting
            // Redundancy value.
            madiPortDriver.ConfigureRedundancy(RedundancyScheme.NotSupported, true);
            madiPortDriver.IsActive = true;
            // Every MADI port gets the same label, "Card", from MadiPortLabel.
            madiPortDriver.LabelWithinHost = this.MadiPortLabel;
            madiPortDriver.AssociateWithHost = true;
            portDriver.Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "{0} redundancy is now {1}.",
                madiPortDriver, madiPortDriver.Redundancy);
        }
    }
}
