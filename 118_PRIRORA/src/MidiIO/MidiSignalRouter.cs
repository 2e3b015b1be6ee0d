/*
 * Connects and disconnects MIDI routes. Each public method looks up a source and a destination by
 * address in the shared registry. It then adds or removes a leg, made of the source and its slot,
 * in the destination's summer at the destination slot. The source is checked first, so an unknown
 * source is reported even when the destination is also unknown. Each failure is traced as an error
 * and returned as its own result, and success is traced as information.
 */
using PRIRORA.IONet;
using PRIRORA.MidiIO;
using PRIRORA.RoutingEngine;
using PRIRORA.Severity;
using System.Diagnostics;

namespace MidiIO
	{
	internal sealed class MidiSignalRouter
		{
		public MidiSignalRouter()
			{
			}

		/// <summary>
		/// Static, so every router instance writes to the same trace source.
		/// </summary>
		private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource( "MidiSignalRouter" );

		/// <summary>
		/// Adds a route from the source to the destination and returns Ok, UnknownSource,
		/// UnknownDestination or GeneralError.
		/// </summary>
		public Result DeleteImage( Address sourceAddress, Address destAddress )
			{
			// The out slot tells which of the source's positions was addressed, and it goes into
			// the leg below.
			IMidiSource midiSource = MidiIoRegistry.Instance.Sources.GetByAddress( sourceAddress, out int sourceSlot );
			if( midiSource is null )
				{
				TraceSource.TraceEvent( TraceEventType.Error, 0, "RouteSourceToDest: Failed to recover MIDI source for \"{0}\".", sourceAddress );
				return Result.UnknownSource;
				}

			IMidiDest midiDest = MidiIoRegistry.Instance.Dests.GetByAddress( destAddress, out int destSlot );
			if( midiDest is null )
				{
				TraceSource.TraceEvent( TraceEventType.Error, 0, "RouteSourceToDest: Failed to recover MIDI dest for \"{0}\".", destAddress );

				return Result.UnknownDestination;
				}

			// The summer reports false when it won't take the leg, and that becomes GeneralError.
			if( !midiDest.SourceSummer.AddSource( new PRIRORA.RoutingEngine.IO.RoutableLeg<IMidiSource>( midiSource, sourceSlot ), destSlot ) )
				{
				TraceSource.TraceEvent( TraceEventType.Error, 0, "RouteSourceToDest: Failed to feed \"{0}\" with \"{1}\"", midiDest, midiSource );

				return Result.GeneralError;
				}

			TraceSource.TraceEvent( TraceEventType.Information, 0, "RouteSourceToDest: Routed \"{0}\" to \"{1}\"", midiSource, midiDest );
			return Result.Ok;
			}

		/// <summary>
		/// Does the reverse of DeleteImage, with the same lookups and results, but it removes the
		/// leg instead of adding it.
		/// </summary>
		public Result ResolveTreeNode( Address sourceAddress, Address destAddress )
			{
			IMidiSource midiSource = MidiIoRegistry.Instance.Sources.GetByAddress( sourceAddress, out int sourceSlot );
			if( midiSource is null )
				{
				TraceSource.TraceEvent( TraceEventType.Error, 0, "UnrouteSourceFromDest: Failed to recover MIDI source for \"{0}\".", sourceAddress );
				return Result.UnknownSource;
				}

			IMidiDest midiDest = MidiIoRegistry.Instance.Dests.GetByAddress( destAddress, out int destSlot );
			if( midiDest is null )
				{
				TraceSource.TraceEvent( TraceEventType.Error, 0, "UnrouteSourceFromDest: Failed to recover MIDI dest for \"{0}\".", destAddress );

				return Result.UnknownDestination;
				}

			// The leg is rebuilt from fresh lookups with the same source, source slot and
			// destination slot that the add path uses.
			if( !midiDest.SourceSummer.RemoveSource( new PRIRORA.RoutingEngine.IO.RoutableLeg<IMidiSource>( midiSource, sourceSlot ), destSlot ) )
				{
				TraceSource.TraceEvent( TraceEventType.Error, 0, "UnrouteSourceFromDest: Failed to unmake route from \"{0}\" to \"{1}\"", midiSource, midiDest );

				return Result.GeneralError;
				}

			TraceSource.TraceEvent( TraceEventType.Information, 0, "UnrouteSourceFromDest: Unmade route from \"{0}\" to \"{1}\"", midiSource, midiDest );
			return Result.Ok;
			}
		}
	}
