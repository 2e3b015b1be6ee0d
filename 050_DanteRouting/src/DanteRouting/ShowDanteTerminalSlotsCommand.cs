/*
 * Defines the TERMSLOT console command for Dante routables. All the work comes from
 * ShowTerminalSlotsAssignmentsCommandBase, including the CmdCallback handler. This class only
 * supplies the Dante source and destination slot-assignment registries, and describes the three
 * optional arguments.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteRouting;
using PRIRORA.DanteRouting.Diagnostics;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine.Diagnostics;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;
namespace DanteRouting;

/// <summary>
/// Shows assignments of terminal slots to Dante routables.
/// </summary>
[Export(typeof(ICommand))]
internal sealed class ShowDanteTerminalSlotsCommand : ShowTerminalSlotsAssignmentsCommandBase<IDanteAudioSource, IDanteAudioDest>, ICommand
{
    /// <summary>
    /// Hands the two DanteAudioSlotAssignmentRegistry collections to the base class, in
    /// source-then-dest order to match its type arguments.
    /// </summary>
    private ShowDanteTerminalSlotsCommand() : base(DanteAudioSlotAssignmentRegistry.Sources, DanteAudioSlotAssignmentRegistry.Dests) { }

    /// <summary>
    /// Gets the <see cref="CmdBase"/> that references this <see cref="ICommand"/>.
    /// </summary>
    public CmdBase Cmd => new Cmd("TERMSLOT", "Displays assignments of Dante routables to terminal slots.", CmdCallback,
        new OptionalArgument("domainName", "I/O Net Host domain within which to display assignments of Dante audio I/O to terminal slots."),
        new OptionalArgument("terminalNumber", "Number of the terminal at the host(s) of interest."),
        new OptionalArgument("terminalSlot", "Number of the slot at the terminal(s) of interest.")
    );
}
