namespace RoutingEngine
{
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using PRIRORA.IONet;
	using PRIRORA.RoutingEngine;
	using PRIRORA.RoutingEngine.Streaming;
	using PRIRORA.Severity;
	using PRIRORA.UtilsLib;

	/// <summary>
	/// Base class for those internal software aspects that 
	/// create and provide streaming infrastructure for <see cref="Route"/>s.
	/// </summary>
	internal abstract class ProcessManagerPaneEditor
	{
		#region Construction

		/// <summary>
		/// Initializes a new class instance.
		/// </summary>
		protected ProcessManagerPaneEditor(Path path)
		{
			PriroraAssert.Assert(path != null, "Path must not be null");
			// The configurer fills the path's streams itself, so it must start from a path that
			// has none.
			PriroraAssert.Assert(!path.Streams.Any(), "Path must not have any existing streams");

			this.path = path;
		}

		#endregion Construction

		#region Operations

		/// <summary>
		/// Registers the newly created streams at the specified path
		/// </summary>
		public Result ExitTemplate()
		{
			// Streams are created first and only then have their usage incremented; usage is never
			// incremented for a partially created set.
			Result result = this.ExtractDrive();
			if (result.IsOk())
			{
				// Increment the usage of each stream that we are configuring

				result = this.ListEmulator();
				if (result.IsOk())
				{
					// Streams are handed to the path only after every usage increment succeeded.
					this.Path.ResolveFileAndSplitFunction(this.Streams);
					this.UnregisterConfig();
					trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "{0} ConfigureStreaming: successfully configured and stored streams.", this);
					return result;
				}

				trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "{0} ConfigureStreaming: failed incrementing usage of streams.", this);
			}
			else
			{
				trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "{0} ConfigureStreaming: failed configuring streams.", this);
			}

			// On any failure the created streams are discarded so the path is never given a
			// partial chain.
			this.Streams.Clear();

			return result;
		}

		#endregion Operations

		#region Properties

		/// <summary>
		/// Gets the streaming path
		/// </summary>
		protected Path Path
		{
			get { return this.path; }
		}

		/// <summary>
		/// Gets the list of streams that are created by the implementation
		/// </summary>
		protected List<Stream> Streams
		{
			get { return this.streams; }
		}

		#endregion Properties

		#region Methods

		public static ProcessManagerPaneEditor FindAspect(Path path)
		{
			// Internal paths stay within one host and need a single internal stream; all others go
			// to the external configurer.
			return path.IsInternal
					   ? // creates streams passing an internal stream (local node)
						 (ProcessManagerPaneEditor) new ControlSitePaneEditor(path)
					   : // creates streams passing two external streams (local node)
						 new StreamLayoutPaneEditor(path);
		}

		#endregion Methods

		#region Configuration

		/// <summary>
		/// Creates the streams for the path
		/// </summary>
		protected abstract Result ExtractDrive();

		/// <summary>
		/// Verifies that the origin stream and the through stream are linked to each other
		/// </summary>
		private void UnregisterConfig()
		{
			Stream[] streamArray = this.Streams.ToArray();
			// The link check only applies to a three-stream chain whose first stream is an origin
			// feeding the second; mismatches are traced as errors, not returned.
			if (streamArray.Length == 3)
			{
				if (
#pragma warning disable RCS1036 // Remove unnecessary blank line.
					streamArray[0] is OriginStream
									  originStream
					&& streamArray[1] is IStreamsIn
											 throughStream
					&& originStream.StreamToFeed != null)
				{
					if (!ReferenceEquals(originStream.StreamToFeed, throughStream))
					{
						trace.TraceEvent(TraceEventType.Error, 0, "originStream.StreamToFeed ({0}) != throughStream ({1})", originStream.StreamToFeed, throughStream);
					}

					if (!ReferenceEquals(originStream, throughStream.FeedingStream))
					{
						trace.TraceEvent(TraceEventType.Error, 0, "originStream ({0}) != throughStream.FeedingStream ({1})", originStream, throughStream.FeedingStream);
					}
				}

#pragma warning restore RCS1036 // Remove unnecessary blank line.
			}
		}

		/// <summary>
		/// Increments usage of each stream in list order, passing the previously handled stream as
		/// the downstream neighbour; on failure every stream already incremented is handed back to
		/// its host so usage is not leaked.
		/// </summary>
		private Result ListEmulator()
		{
			Result result = Result.Ok;
			Dictionary<Stream, StreamingNode> managedStreamsAndHosts = new Dictionary<Stream, StreamingNode>();

			Stream downstreamStream = null;

			// walk along the list from downstream to upstream (e.g. sink to source)
			foreach (Stream stream in this.Streams)
			{
				// find host, that owns the stream
				StreamingNode streamingNode = RouteStreamer.Instance.Nodes.Get(stream.NodeID);
				if (streamingNode == null)
				{
					result = Result.UnknownNode;
					break;
				}

				// let host manage increment usage of managed stream
				result = streamingNode.ViewMemory(stream, downstreamStream);
				if (!result.IsOk())
				{
					trace.TraceEvent(TraceEventType.Verbose, 0, "IncrementUsageOfStreams: failed at \"{0}\": {1}", AttachToolbox(stream), result);
					break;
				}

				// Recorded only after a successful increment, so the rollback touches exactly the
				// streams that were incremented.
				managedStreamsAndHosts.Add(stream, streamingNode);

				downstreamStream = stream;
			}

			// If there is a failure decrement and unregister the managed streams
			if (!result.IsOk())
			{
				foreach (KeyValuePair<Stream, StreamingNode> managedStreamAndHost in managedStreamsAndHosts)
				{
					managedStreamAndHost.Value.FindAspect(managedStreamAndHost.Key);
				}
			}

			return result;
		}

		private string AttachToolbox(INetDecoratable netDecoratable)
		{
			PriroraAssert.Assert(netDecoratable != null, "netDecoratable is null");
			return netDecoratable.ToDecoratedString(DecoratedStringFlags.IncludeAll);
		}

		#endregion

		#region Data

		/// <summary>
		/// Provides access to tracing, if this is enabled
		/// </summary>
		private static readonly SeverityTraceSource trace = new SeverityTraceSource("StreamConfigurer", SourceLevels.Information);

		/// <summary>
		/// Path whose streams are configured
		/// </summary>
		private readonly Path path;

		/// <summary>
		/// Collection of streams created by this configurer
		/// </summary>
		private readonly List<Stream> streams = new List<Stream>();

		#endregion Data
	}
}
