/*
 * Closes the generic source summer over MIDI sources and input events.
 */
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.RoutingEngine.IO;

namespace PRIRORA.MidiIO
	{
	public sealed class MidiSourceSummer : SourceSummer<IMidiSource, MidiInputEventArgs>
		{
		}
	}
