using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.Blacklight;
using PRIRORA.BulkIO;
using PRIRORA.DspIO;
using PRIRORA.IODevice;
using PRIRORA.IONet.Connections;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using ConfigurationSection = Options.Options;

namespace Blacklight
{
    /// <summary>
    ///     Registers incremental DSP audio slot assignments for Blacklight port drivers
    ///     at their local Blacklight host terminals.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class AssistantOptions
    {
        private readonly LocalHostBlacklightConnectionFactory blacklightConnectionFactory;
        private readonly IBlacklightEnvironment blacklightEnvironment;

        /// <summary>
        ///     Initialize a new instance of the <see cref="AssistantOptions" /> type.
        /// </summary>
        /// <param name="blacklightConnectionFactory">
        ///     The <see cref="LocalHostBlacklightConnectionFactory" /> building Blacklight
        ///     host terminal <see cref="IBlacklightConnection">Blacklight connections</see>.
        /// </param>
        /// <param name="blacklightEnvironment">
        ///     The <see cref="IBlacklightEnvironment" /> wrapping the
        ///     <see cref="IBlacklightConnection" /> and providing the Blacklight sample rate.
        /// </param>
        [ImportingConstructor]
        private AssistantOptions(
            LocalHostBlacklightConnectionFactory blacklightConnectionFactory,
            IBlacklightEnvironment blacklightEnvironment)
        {
            this.blacklightConnectionFactory = blacklightConnectionFactory;
            this.blacklightEnvironment = blacklightEnvironment;
        }

        /// <summary>
        ///     Registers the slot assignments of each of the given port drivers.
        /// </summary>
        /// <param name="portDrivers"><see cref="BlacklightPortDriver" /> managed by <see cref="BlacklightPortDriversManager" />.</param>
        public void RegisterBlacklightPorts(
            IEnumerable<PrimaryBlacklightPortDriver> portDrivers)
        {
            PriroraAssert.Assert(portDrivers != null);
            // Rejects null entries up front so that none is found partway through registration.
            // This enumerates the sequence an extra time.
            PriroraAssert.Assert(PriroraAssert.ForAll(portDrivers, (portDriver) => portDriver != null));

            foreach (PrimaryBlacklightPortDriver portDriver in portDrivers)
            {
                RegisterBlacklightPort(portDriver);
            }
        }

        /// <summary>
        ///     Registers the slot assignments of the given port driver at its local host terminal.
        /// </summary>
        /// <param name="portDriver"><see cref="BlacklightPortDriver" />.</param>
        private void RegisterBlacklightPort(PrimaryBlacklightPortDriver portDriver)
        {
            PriroraAssert.Assert(portDriver != null);

            // The terminal is resolved before the scope is opened and is shared by both the source
            // and destination registrations.
            Terminal terminal
                = blacklightConnectionFactory.GetLocalBlacklightTerminal(portDriver);

            // The scope is disposed after both registrations. Both properties are read while it is
            // alive.
            using (StubScope scope = new StubScope(portDriver, blacklightEnvironment))
            {
                // Register incremental Dsp audio source slot assignments
                DspAudioSlotAssignmentRegistry.Sources.RegisterIncrementalAssignmentsAtTerminal(
                    terminal,
                    scope.JoinDrive,
                    0u);

                // Register incremental Dsp audio destination slot assignments
                DspAudioSlotAssignmentRegistry.Dests.RegisterIncrementalAssignmentsAtTerminal(
                    terminal,
                    scope.UpdateActivity,
                    0u);
            }
        }
    }
}
