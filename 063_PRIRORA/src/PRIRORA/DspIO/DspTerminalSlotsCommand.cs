/*
 * Defines the TERMSLOT diagnostic command by binding the generic terminal-slot assignment command
 * base to the DSP audio source and destination slot registries. The UpdateProcess property builds
 * a Cmd with three optional arguments: host domain, terminal number and terminal slot. Evaluation
 * of the command goes to the base class's CmdCallback.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Diagnostics;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;

namespace PRIRORA.DspIO
{
	/// <summary>
	/// Implements the "TERMSLOT" diagnostic command.
	/// </summary>
	internal sealed class DspTerminalSlotsCommand : ShowTerminalSlotsAssignmentsCommandBase<IDspSource, IDspDest>
	{
		#region construct/destruct

		internal DspTerminalSlotsCommand()
			: base(DspAudioSlotAssignmentRegistry.Sources, DspAudioSlotAssignmentRegistry.Dests) { }

		#endregion

		#region properties

		public CmdBase UpdateProcess
		{
			get
			{
				const string name = "TERMSLOT";
				const string description = "Queries assignments of routable DSP audio sources and dests to terminal slots.";

				// A new Cmd is built on each read. All three arguments are optional, so the
				// command can be run with any subset of them.
				return new Cmd(name,
							   description,
							   CmdCallback,
							   new OptionalArgument("domainName", "I/O Net Host domain within which to display assignments of DSP audio I/O to terminal slots."),
							   new OptionalArgument("terminalNumber", "Number of the terminal at the host(s) of interest."),
							   new OptionalArgument("terminalSlot", "Number of the slot at the terminal(s) of interest."));
			}
		}

		#endregion
	}
}
