namespace RoutingEngine
{
	using PRIRORA.IONet;
	using PRIRORA.RoutingEngine;
	using PRIRORA.RoutingEngine.Streaming;
	using PRIRORA.UtilsLib;

	/// <summary>
	/// Assists in the assembly of streams within the source host
	/// </summary>
	internal sealed class ControlSitePaneEditor : ProcessManagerPaneEditor
	{
		/// <summary>
		/// Creates an instance of an internal routed configurer
		/// </summary>
		/// <param name="path">Path to configure</param>
		public ControlSitePaneEditor(Path path)
						: base(path)
		{
			PriroraAssert.Assert(this.Path.IsInternal, "Path is not suitable for internal streaming");
		}

		protected override Result ExtractDrive()
		{
			StreamingNode ownNode = RouteStreamer.Instance.Nodes.Get(this.Path.Source.HostID);
			if (ownNode == null)
			{
				return Result.UnknownNode;
			}

			InternalStream internalStream = ownNode.ExtractDrive(this.Path);
			// The host may already own an internal stream for this path; otherwise a dynamic host
			// can build one.
			if (internalStream == null)
			{
				// If no internal stream is allocated, allocate it as a dynamic port
				if (!(ownNode is DynamicStreamingNode localDynamicHost))
				{
					// A host that is not dynamic cannot allocate a stream on demand.
					return Result.UnknownStream;
				}

				HostID localId = NetManager.Instance.LocalId;
				Result result = localDynamicHost.StreamBuilder.CreateInternalStream(localId, this.Path, out internalStream);
				if (!result.IsOk())
				{
					return result;
				}

				// Success without a stream is treated as exhausted resources.
				if (internalStream == null)
				{
					return Result.InsufficientResources;
				}
			}

			this.Streams.Add(internalStream);

			return Result.Ok;
		}
	}
}
