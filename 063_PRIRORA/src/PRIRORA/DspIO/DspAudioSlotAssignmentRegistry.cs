using PRIRORA.IONet;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.RoutingEngine.Streaming;

namespace PRIRORA.DspIO
{
	/// <summary>Static registry for audio slot assignments for items causing audio to be streamed.</summary>
	public static class DspAudioSlotAssignmentRegistry
	{
		private static readonly SourceToTerminalSlotAssignmentRegistry sources = new SourceToTerminalSlotAssignmentRegistry();
		private static readonly DestToTerminalSlotAssignmentRegistry dests = new DestToTerminalSlotAssignmentRegistry();

		/// <seealso cref="SourceToTerminalSlotAssignmentRegistry" />
		public static SourceToTerminalSlotAssignmentRegistry Sources => sources;

		/// <seealso cref="DestToTerminalSlotAssignmentRegistry" />
		public static DestToTerminalSlotAssignmentRegistry Dests => dests;

		/// <summary>An indexing of one stream associated with an <see cref="IDspSource"/>.</summary>
		public sealed class SourceToTerminalSlotAssignmentRegistry : TerminalSlotAssignmentRegistry<IDspSource>
		{
			public IDspSource GetStreamedAudioSource(IStreamsIn inStream)
			{
				// The key is the receive side's terminal and slot number; a null stream gives null
				// instead of throwing.
				return inStream == null ? null : this.GetAssignment(new TerminalSlot(inStream.Rx.Terminal, inStream.Rx.SlotNumber));
			}
		}

		/// <summary>An indexing of one stream associated with an <see cref="IDspDest"/>.</summary>
		public sealed class DestToTerminalSlotAssignmentRegistry : TerminalSlotAssignmentRegistry<IDspDest>
		{
			public IDspDest GetStreamedAudioDest(IStreamsOut outStream)
			{
				// The key is the transmit side's terminal and slot number; a null stream gives
				// null instead of throwing.
				return outStream == null ? null : this.GetAssignment(new TerminalSlot(outStream.Tx.Terminal, outStream.Tx.SlotNumber));
			}
		}
	}
}
