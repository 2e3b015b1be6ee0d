/*
 * Re-registers DSP slot assignments for Blacklight port drivers each time the Blacklight sample
 * rate changes. The constructor subscribes to the environment's sample rate event. On each
 * notification, unless the configuration is the broadcast family, the handler picks the primary
 * port drivers on the primary DSP core rank and hands them to AssistantOptions. AssistantOptions
 * registers incremental source and destination assignments at each driver's local terminal.
 * Nothing is registered during construction, so assignments appear only after the first rate
 * change.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.Blacklight;
using PRIRORA.BulkIO;
using PRIRORA.DspIO;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using ConfigurationSection = Options.Options;

namespace Blacklight
{
    /// <summary>
    ///     Controls assignment of Blacklight specific DSP core device resources based on the Blacklight sample rate.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent))]
    internal class VectorEditor : ServerBootstrapComponent
    {
        private readonly AssistantOptions blacklightPortDriversSlotsAssigner;
        private readonly BlacklightPortDriversManager blacklightPortDriversManager;
        
        [ImportingConstructor]
        public VectorEditor(
            AssistantOptions blacklightPortDriversSlotsAssigner,
            BlacklightPortDriversManager blacklightPortDriversManager,
            IBlacklightEnvironment blacklightEnvironment)
        {
            this.blacklightPortDriversSlotsAssigner
                = blacklightPortDriversSlotsAssigner;
            this.blacklightPortDriversManager
                = blacklightPortDriversManager;

            // The environment is not stored; this subscription is the only link to it, and every
            // later registration is driven by rate changes.
            blacklightEnvironment.SampleRateStatus.SampleRateChanged
                += OnSampleRateChanged;
        }

        private void ConfigurePrimaryPorts()
        {
            // A driver passes only if it is of the primary driver type and also holds the primary
            // redundancy rank. The query is lazy and runs when AssistantOptions enumerates it.
            IEnumerable<PrimaryBlacklightPortDriver> primaryBlacklightPortDrivers
                = blacklightPortDriversManager.AllBlacklightPortDrivers
                                              .OfType<PrimaryBlacklightPortDriver>()
                                              .Where(
                                                    portDriver =>
                                                    portDriver.DspCoreRedundancyRank
                                                    == RedundancyRank.Primary);

            blacklightPortDriversSlotsAssigner.RegisterBlacklightPorts(primaryBlacklightPortDrivers);
        }

        private void OnSampleRateChanged(object sender, SampleRateEventArgs e)
        {
            // Broadcast-family configurations ignore rate changes, so their existing slot
            // assignments stay as they are.
            if (ConfigurationSection.IsBroadcastFamily)
            {
                return;
            }

            ConfigurePrimaryPorts();
        }
    }
}
