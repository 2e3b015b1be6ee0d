using System;
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
  /// <summary>
  /// Builds the through-stream at the host that joins an incoming and an outgoing connection.
  /// </summary>
  internal class MenuFactoryPaneEditor : ServerTablePaneEditor
  {
    private readonly List<Stream> _ActiveStreams;

    // Args:
    //  path: the path to follow
    //  activeStreams: the streams among which the feeding stream is found
    public MenuFactoryPaneEditor(Path path, List<Stream> activeStreams):base(path)
    {
      PriroraAssert.Assert(activeStreams != null);

      _ActiveStreams = activeStreams;
    }

    StreamingNode GetJoiningNode(Connection sourceConnection, Connection targetConnection)
    {
      // The host the rx connection goes to must be the host the tx connection comes from
      var nodeHost = sourceConnection.ToTerminal.HostID;

      // The two connections must meet at one host; otherwise there is no joining node and the call
      // throws rather than returning a Result.
      if (nodeHost != targetConnection.FromTerminal.HostID)
        throw new ArgumentException("Invalid combination of connections");

      return RouteStreamer.Instance.Nodes.Get(nodeHost);
    }

    // Attempt to create a through-stream from the feeding stream to the outgoing connection.
    public Result OpenSolution(Connection sourceConnection, Connection targetConnection, out ThroughStream throughStream)
    {
      PriroraAssert.Assert(sourceConnection != null, "rxConnection is null");
      PriroraAssert.Assert(targetConnection != null, "txConnection is null");

      throughStream = null;

      // The node of the host joining both connections
      var joiningNode = GetJoiningNode(sourceConnection, targetConnection);

      // The joining host has no streaming node registered.
      if (joiningNode == null)
        return Result.UnknownNode;

      // The node of the host the outgoing connection goes to
      var ingressNode = RouteStreamer.Instance.Nodes.Get(targetConnection.ToTerminal.HostID);

      // The host downstream of the outgoing connection must also have a node.
      if (ingressNode == null)
        return Result.UnknownNode;

      // Static nodes are not supported here
      if (ingressNode as StaticStreamingNode != null)
        return Result.NotSupported;

      // The joining node must be dynamic to build a through-stream; the downstream node only has
      // to be non-static.
      var egressNode = joiningNode as DynamicStreamingNode;

      // Can't allocate such a stream without a stream builder, which only dynamic nodes have
      if (egressNode == null)
        return Result.NoStream;

      // Here the feeding stream must be an origin stream, unlike the terminal case which accepts
      // any stream that sends out.
      var originatingStream = SelectionInvokerPaneEditor.ListDomain(_ActiveStreams) as OriginStream;

      if (originatingStream == null)
      {
        // Reaching here with no origin stream among the active streams breaks an expected
        // invariant; NoStream is returned if execution continues.
        PriroraAssert.Fail("feedingStream is null");
        return Result.NoStream;
      }

      // Get the feeding slot number
      var feedingSlot = originatingStream.Tx.SlotNumber;

      // Get an existing through-stream, if any.
      throughStream = joiningNode.ThroughStreams.FirstAllocated<ThroughStream>(originatingStream, targetConnection);

      // Maybe we're done ...
      if (throughStream != null)
        return Result.Ok;

      // Otherwise have the node create it
      throughStream = egressNode.UpdateProcess(sourceConnection, feedingSlot, targetConnection, originatingStream, Path);

      // If it still doesn't exist, then we fail
      return throughStream == null ? Result.InsufficientResources : Result.Ok;
    }
  }
}
