/*
 * Registers each primary Blacklight port's source and destination channels as slot assignments at
 * that port's local terminal. MEF creates one shared instance and passes in the connection factory
 * and the environment. For each driver, RegisterBlacklightPorts asks the factory for the local
 * terminal and builds a BlacklightPortChannels for the driver. It then records sources, then
 * destinations, under the same terminal, and disposes the channel helper afterwards.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.Blacklight;
using PRIRORA.DspIO;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;

namespace Blacklight
{
    /// <summary>
    /// Registers the current card inputs and outputs.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class BlacklightPortsRegistrar
    {
        #region --- CTOR/INIT ---
        /// <summary>
        /// Because the constructor is private, the instance comes from MEF composition rather than
        /// from callers using new.
        /// </summary>
        [ImportingConstructor]
        private BlacklightPortsRegistrar(
            LocalHostBlacklightConnectionFactory localHostBlacklightConnectionFactory,
            IBlacklightEnvironment blacklightEnvironment)
        {
            _localHostBlacklightConnectionFactory = localHostBlacklightConnectionFactory;
            _blacklightEnvironment = blacklightEnvironment;
        }

        #endregion // CTOR/INIT

        #region --- Fields ---

        private readonly LocalHostBlacklightConnectionFactory _localHostBlacklightConnectionFactory;
        private readonly IBlacklightEnvironment _blacklightEnvironment;

        #endregion // Fields

        #region --- Operations ---

        public void RegisterBlacklightPorts(IEnumerable<PrimaryBlacklightPortDriver> blacklightPortDrivers)
        {
            PriroraAssert.Assert(blacklightPortDrivers != null);
            // Every element must be non-null; RegisterBlacklightPort checks each driver again.
            PriroraAssert.Assert(PriroraAssert.ForAll(blacklightPortDrivers, portDriver => portDriver != null));

            foreach (var portDriver in blacklightPortDrivers)
            {
                RegisterBlacklightPort(portDriver);
            }
        }

        #endregion // Operations

        #region --- Helpers ---

        private void RegisterBlacklightPort(PrimaryBlacklightPortDriver portDriver)
        {
            PriroraAssert.Assert(portDriver != null);

            // The factory returns a terminal whose port number is the driver's IndexInRange plus
            // one.
            var localBlacklightTerminal = _localHostBlacklightConnectionFactory.GetLocalBlacklightTerminal(portDriver);

            // The source and destination enumerations are both read inside this using block,
            // before the helper is disposed.
            using (var info = new BlacklightPortChannels(portDriver, _blacklightEnvironment))
            {
                // Sources and destinations go to separate registries, both keyed by the same
                // terminal and both with 0u as the last argument.
                DspAudioSlotAssignmentRegistry.Sources.RegisterIncrementalAssignmentsAtTerminal(
                    localBlacklightTerminal, info.SourceChannels, 0u);

                DspAudioSlotAssignmentRegistry.Dests
                    .RegisterIncrementalAssignmentsAtTerminal(localBlacklightTerminal, info.DestChannels, 0u);
            }
        }

        #endregion // Helpers
    }
}
