/*
 * Registers incremental DSP audio slot assignments at the local MADI terminals of each given
 * primary port. The shared connection factory, obtained through composition, maps a port and a
 * signal direction to a terminal.
 */
using PRIRORA.DspIO;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;
using System.ComponentModel.Composition;
using PRIRORA.BulkIO;
using PRIRORA.RoutingEngine.IO;
using System.Collections.Generic;

namespace PRIRORA.Madi
{
	/// <summary>
	/// Configures the DSP I/O at the MADI port ends
	/// </summary>
	[Export]
	[PartCreationPolicy( CreationPolicy.Shared )]
	public sealed class LocalDspIOConfigurer
	{
		private readonly LocalHostMadiConnectionFactory connectionFactory;

		[ImportingConstructor]
		private LocalDspIOConfigurer( LocalHostMadiConnectionFactory connectionFactory, SignalTypeStreamerRegistry registry, DspAudioSignalStreamer audioStreamer )
		{
			this.connectionFactory = connectionFactory;
		}

		/// <summary>
		/// Configures the DSP I/O at ports.
		/// </summary>
		/// <param name="madiPorts">The madi ports.</param>
		public void ConfigureDspIOAtPorts( IEnumerable<PrimaryMadiPortDriver> madiPorts )
		{
			PriroraAssert.Assert( madiPorts != null );
			// Checks every port before configuring any, so a null entry is caught ahead of
			// registration.
			PriroraAssert.Assert( PriroraAssert.ForAll( madiPorts, port => port != null ) );

			foreach ( var madiPort in madiPorts )
			{
				ConfigurePort( madiPort );
			}
		}

		void ConfigurePort( PrimaryMadiPortDriver madiPort )
		{
			PriroraAssert.Assert( madiPort != null );

			// Inputs received on the port become sources at its Rx terminal, with assignments
			// counted up from slot 0.
			DspAudioSlotAssignmentRegistry.Sources.RegisterIncrementalAssignmentsAtTerminal(
				connectionFactory.GetLocalMadiTerminal( madiPort, SignalFlows.Rx ),
				madiPort.MadiConnector.AllRoutableInputs, 0u );

			// Outputs sent through the port become destinations at its Tx terminal, also counted
			// up from slot 0.
			DspAudioSlotAssignmentRegistry.Dests.RegisterIncrementalAssignmentsAtTerminal(
				connectionFactory.GetLocalMadiTerminal( madiPort, SignalFlows.Tx ),
				madiPort.MadiConnector.AllRoutableOutputs, 0u );
		}
	}
}
