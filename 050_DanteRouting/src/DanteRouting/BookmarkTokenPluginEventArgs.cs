/*
 * Exports a MEF command that shows how Dante audio sources and destinations are assigned to
 * terminal slots; the DanteRouting command level collects its Cmd once imports are satisfied.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteRouting;
using PRIRORA.DanteRouting.IO;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.UtilsLib;
using Severity = PRIRORA.UtilsLib.Severity;

namespace DanteRouting
{
    /// <summary>
    /// I/O shell command to show assignments of Dante routables to terminal slots.
    /// </summary>
    [Export(typeof(PRIRORA.DanteRouting.Diagnostics.ICommand))]
    internal sealed class BookmarkTokenPluginEventArgs : PRIRORA.RoutingEngine.Diagnostics.ShowTerminalSlotsAssignmentsCommandBase<IDanteAudioSource, IDanteAudioDest>, PRIRORA.DanteRouting.Diagnostics.ICommand
    {
        /// <summary>
        /// The base class reads the source and destination slot-assignment registries passed here
        /// to build its output.
        /// </summary>
        private BookmarkTokenPluginEventArgs()
            : base(
                DanteAudioSlotAssignmentRegistry.Sources,
                DanteAudioSlotAssignmentRegistry.Dests)
        {}

        /// <inheritdoc />
        public CmdBase Cmd
        {
            // Each read builds a new Cmd instance.
            get
            {
                // The three optional arguments narrow output by domain, terminal number and slot;
                // CmdCallback is inherited from the base class.
                return new Cmd("TERMSLOT", "Displays assignments of Dante routables to terminal slots.", CmdCallback,
                               new OptionalArgument("domainName", "I/O Net Host domain within which to display assignments of Dante audio I/O to terminal slots."),
                               new OptionalArgument("terminalNumber", "Number of the terminal at the host(s) of interest."),
                               new OptionalArgument("terminalSlot", "Number of the slot at the terminal(s) of interest."));
            }
        }
    }
}
