/*
 * Maps the selected system model onto which AES3 card regulars are available, and switches sync
 * card IO on. The composition container creates the monitor as a bootstrap component. On each
 * UpdateConfigurationAccordingToModel call, the current model picks one availability table from
 * SystemCapabilitiesManager. ApplyIoAvailability then walks every regularity in DetachStore and
 * every regular within it, and ResolveDomain routes each result to the Blacklight controller as a
 * connection status. Each listed model also calls ConfigureSyncCardIO(true); an unspecified model
 * changes nothing, and any other model throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace BroadcastAudioServer
{
    using PRIRORA.AudioServer.IO;
    using PRIRORA.AudioServer.SystemCapabilities;
    using PRIRORA.Blacklight.GenericControl;
    using PRIRORA.BulkIO.GenericControl;
    using PRIRORA.NetworkTypes;
    using PRIRORA.SyncCardAdapterLib;
    using PRIRORA.UtilsLib;
    using PRIRORA.UtilsLib.Platform.Composition;

    [Export(typeof(IServerBootstrapComponent))]
    internal class BroadcastSystemModelMonitor : SystemModelMonitor, IServerBootstrapComponent
    {
        internal BroadcastSystemModelMonitor()
        {
            this.TraceConstruction();
        }

        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }

        /// <summary>
        /// Only one regularity is yielded, so ApplyIoAvailability touches only the Blacklight
        /// domain. Any regularity added here also needs a matching branch in ResolveDomain, or the
        /// walk throws ArgumentException.
        /// </summary>
        public static IEnumerable<AssignerRegularity> DetachStore
        {
            get
            {
                yield return AssignerRegularity.AES3Card32x24;
            }
        }

        /// <summary>
        /// Looked up through GetGlobalIOController on each access; this is the domain that
        /// ResolveDomain returns.
        /// </summary>
        private GlobalMadiOnBlacklightController BlacklightController
        {
            get
            {
                return this.GetGlobalIOController<GlobalMadiOnBlacklightController>();
            }
        }

        protected override void UpdateConfigurationAccordingToModel()
        {
            switch (Singleton<SystemModel>.Instance.CurrentModel)
            {
                case PRIRORA.NetworkTypes.Model.Unspecified:
                    /* Avoid updating the control if no model selected in case we 
                     * happen to get here before defaults have been written
                     */
                    break;

                // Each external-clock variant shares the same availability table and sync setting
                // as its plain model.
                case PRIRORA.NetworkTypes.Model.T500A:
                case PRIRORA.NetworkTypes.Model.T500AWithExternalClock:
                    this.ApplyIoAvailability(Singleton<SystemCapabilitiesManager>.Instance.T500IOAvailability);
                    ConfigureSyncCardIO(true);
                    break;

                case PRIRORA.NetworkTypes.Model.T500AT25:
                case PRIRORA.NetworkTypes.Model.T500AT25WithExternalClock:
                    this.ApplyIoAvailability(Singleton<SystemCapabilitiesManager>.Instance.T500T25IOAvailability);
                    ConfigureSyncCardIO(true);
                    break;

                case PRIRORA.NetworkTypes.Model.T300AT25:
                case PRIRORA.NetworkTypes.Model.T300AT25WithExternalClock:
                    this.ApplyIoAvailability(Singleton<SystemCapabilitiesManager>.Instance.T300T25IOAvailability);
                    ConfigureSyncCardIO(true);
                    break;

                case PRIRORA.NetworkTypes.Model.T300AT80:
                case PRIRORA.NetworkTypes.Model.T300AT80WithExternalClock:
                    this.ApplyIoAvailability(Singleton<SystemCapabilitiesManager>.Instance.T300T80IOAvailability);
                    ConfigureSyncCardIO(true);
                    break;

                case PRIRORA.NetworkTypes.Model.TCRAT25:
                case PRIRORA.NetworkTypes.Model.TCRAT25WithExternalClock:
                    this.ApplyIoAvailability(Singleton<SystemCapabilitiesManager>.Instance.TcrT25IOAvailability);
                    ConfigureSyncCardIO(true);
                    break;

                case PRIRORA.NetworkTypes.Model.TCRAT80:
                case PRIRORA.NetworkTypes.Model.TCRAT80WithExternalClock:
                    this.ApplyIoAvailability(Singleton<SystemCapabilitiesManager>.Instance.TcrT80IOAvailability);
                    ConfigureSyncCardIO(true);
                    break;

                // Any Model value not listed above reaches this branch and throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ApplyIoAvailability(IoAvailability availability)
        {
            foreach (AssignerRegularity regularity in DetachStore)
            {
                // Resolved once per regularity, before its regulars are walked.
                ISetsConnectionStatus<int> domain = this.ResolveDomain(regularity);
                foreach (int regular in regularity.AllRegulars())
                {
                    bool isAvailable = availability.GetAvailability(regularity, regular);
                    // Regulars are 1-based while the domain index is 0-based: regular n sets index
                    // n-1, so regular 1 sets index 0.
                    domain.SetConnectionStatus(regular - 1, isAvailable);
                }
            }
        }

        /// <summary>
        /// Resolves a domain from a global io on chassis regularity.
        /// </summary>
        /// <param name="regularity">
        /// The regularity.
        /// </param>
        /// <returns>
        /// The <see cref="ISetsConnectionStatus{T}"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Invalid regularity
        /// </exception>
        public ISetsConnectionStatus<int> ResolveDomain(AssignerRegularity regularity)
        {
            // Only the AES3 card regularity has a domain; every other value falls through to the
            // exception.
            if (regularity == AssignerRegularity.AES3Card32x24)
            {
                return this.BlacklightController;
            }

            throw new ArgumentException("Invalid regularity", "regularity");
        }

        /// <summary>
        /// Every model case passes true, and the flag is handed unchanged to the manager for all
        /// sync cards.
        /// </summary>
        private static void ConfigureSyncCardIO(bool applied)
        {
            Singleton<SyncCardAdapterManager>.Instance.ConfigureAllSyncCardIO(applied);
        }
    }
}
