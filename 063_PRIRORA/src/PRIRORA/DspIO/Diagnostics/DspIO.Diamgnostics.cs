/*
 * Sets up the DSPIO command level: the level is added to the Interp singleton, then three command
 * objects are built and each adds one command to it. TermslotCommand, shown here, looks up slot
 * assignments through its base type, which it feeds with the source and dest assignment
 * registries.
 */
using PRIRORA.CmdInterp;
using PRIRORA.RoutingEngine.Diagnostics;
using PRIRORA.UtilsLib;
using P = PRIRORA.DspIO.DspAudioSlotAssignmentRegistry;

namespace PRIRORA.DspIO.Diagnostics
{
    /// <summary>
    /// DSP I/O - oriented commands.
    /// </summary>
    public class DspIoCommandLevel
    {
        #region Member Variables

        /// <summary>
        /// Created once per instance, so every command added below goes onto this same level.
        /// </summary>
        private readonly CmdLevel _cmdLevel = new CmdLevel("DSPIO", "Commands relating to types in the DspIO namespace.");

        #endregion

        #region Constructors

        /// <summary>
        /// Ctor.
        /// </summary>
        public DspIoCommandLevel(DspSignalRouter dspSignalRouter)
        {
            // The level is given to the interpreter while it is still empty; the commands are
            // added to the same object afterwards.
            Singleton<Interp>.Instance.AddCmd(CmdLevel);

            var registry = DspIoRegistry.Instance;
            var pti = new global::DspIO.TermslotCommand();
            CmdLevel.AddCmd(pti.ExitEmulator);
            var psi = new global::DspIO.RoutablesCommand(registry);
            CmdLevel.AddCmd(psi.UpdateReference);
            // Only this command gets the signal router; the other two work from the registry or
            // from the slot assignment registries.
            var stack = new global::DspIO.SignalroutesCommand(registry, dspSignalRouter);
            CmdLevel.AddCmd(stack.UpdateReference);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the CmdLevel.
        /// </summary>
        public CmdLevel CmdLevel { get { return _cmdLevel; } }

        #endregion
    }
}

namespace DspIO
{
    /// <summary>
    /// Commands that allow the user to look up slot assignments.
    /// </summary>
    internal sealed class TermslotCommand
        : ShowTerminalSlotsAssignmentsCommandBase<PRIRORA.DspIO.IDspSource, PRIRORA.DspIO.IDspDest>
    {
        #region Constructors

        /// <summary>
        /// Ctor.
        /// </summary>
        internal TermslotCommand()
            : base(P.Sources, P.Dests)
        {
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each get builds a new Cmd. All three arguments are optional, and the first reuses the
        /// shared domainName key from DomainDspCommandBase.
        /// </summary>
        public CmdBase ExitEmulator
        {
            get
            {
                return new Cmd("Termslot",
                               "Queries assignments of routable DSP audio sources and dests to terminal slots.",
                               CmdCallback,
                               new OptionalArgument(DomainDspCommandBase.domainName, "I/O Net Host domain within which to display assignments of DSP audio I/O to terminal slots."),
                               new OptionalArgument("terminalNumber", "Number of the terminal at the host(s) of interest."),
                               new OptionalArgument("terminalSlot", "Number of the slot at the terminal(s) of interest."));
            }
        }

        #endregion
    }
}
