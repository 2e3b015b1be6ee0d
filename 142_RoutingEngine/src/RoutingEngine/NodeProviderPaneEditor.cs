namespace RoutingEngine
{
	using System.ComponentModel.Composition;
	using PRIRORA.IONet;
	using PRIRORA.RoutingEngine;
	using PRIRORA.RoutingEngine.Streaming;
	using PRIRORA.Severity;
	using PRIRORA.UtilsLib;

	/// <summary>
	/// Singleton class that configures own or external stream with appropriate streaming rules, depending on the stream's signal type
	/// 
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed class NodeProviderPaneEditor
	{
		#region Construction

		[ImportingConstructor]
		private NodeProviderPaneEditor(SignalTypeStreamerRegistry registry)
		{
			this.registry = registry;
		}

		#endregion

		#region Operations

		/// <summary>
		/// Configures the specified stream with appropriate streaming rules, depending on the stream's signal type
		/// </summary>
		/// <param name="change">New state of the stream: established or nonexistent</param>
		/// <param name="stream">Stream whose state is being changed</param>
		public Result ConnectDevice(StateChange change, Stream stream)
		{
			PriroraAssert.Assert(stream != null, "stream != null");

			trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "ChangeStateOfStream({0}, {1})", change, stream);

			// Internal streams are configured through the streamer for their signal type; any
			// other stream goes to the external path.
			return (stream is InternalStream internalStream)
						   ? ExtractDrive(change, internalStream)
						   : DeployDeployment(change, stream);
		}

		/// <summary>
		/// Configures an internal stream using the streamer registered for its signal type
		/// </summary>
		/// <param name="change">New state of the stream: established or nonexistent</param>
		/// <param name="internalStream">Internal stream whose state is being changed</param>
		private Result ExtractDrive(StateChange change, InternalStream internalStream)
		{
			PriroraAssert.Assert(internalStream != null, "internalStream != null");

			switch (internalStream.Signal)
			{
				case Signals.Video:
				case Signals.Audio:
				case Signals.Control:
					// A missing streamer for a known signal type yields NotSupported rather than a
					// null dereference.
					return this.registry.GetInternalSignalStreamer(internalStream, out _)?.ConfigureInternal(change, internalStream) ?? Result.NotSupported;

				case Signals.Unclassified:
					// Unclassified signals need no streaming rules, so the state change is
					// accepted as is.
					return Result.Ok;

				default:
					return Result.NotSupported;
			}
		}

		/// <summary>
		/// Only streams that receive a feed (IStreamsIn) get external rules, chosen by signal type
		/// and receiving terminal; any other external stream is accepted unchanged.
		/// </summary>
		private Result DeployDeployment(StateChange change, Stream externalStream)
		{
			PriroraAssert.Assert(externalStream != null, "externalStream != null");

			return externalStream is IStreamsIn incomingStream
						   ? this.registry.GetExternalSignalStreamer(externalStream.Signal, incomingStream.Rx.Terminal)?.ConfigureExternalStream(change, incomingStream) ?? Result.NotSupported
						   : Result.Ok;
		}

		#endregion

		#region Data

		private readonly SignalTypeStreamerRegistry registry;

		private static readonly SeverityTraceSource trace = StreamingNode.Trace;

		#endregion
	}
}
