using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
  // Encapsulates the task, once an originating connection has arrived, to find the streaming node that will produce the according originating stream,
  // and have the node generate the stream.
  internal sealed class AssistantCollectionPaneEditor : ServerTablePaneEditor
  {
    // Args:
    //  path: the path to follow
    public AssistantCollectionPaneEditor(Path path):base(path) {}

    // Attempt to find the node that can produce the stream. First ask the node of the source host.
    // If it has no stream and is dynamic, look for the stream at the other end of the connection
    // and have the node's stream builder generate the originating stream.
    public Result ConnectDevice(Connection originConnection, Connection targetConnection, out OriginStream originStream)
    {
      // Both hosts of this connection are looked up below, so it must be present.
      PriroraAssert.Assert(originConnection != null, "originConnection is null");

      originStream = null;

      // Attempt to find the streaming node that can produce the stream described by the Path and the originating connection
      var originNode = RouteStreamer.Instance.Nodes.Get(originConnection.FromTerminal.HostID);

      // Short-circuit exit
      if (originNode == null)
        return Result.UnknownNode;

      // Attempt to find the corresponding originating stream
      originStream = originNode.DeployDeployment(Path, originConnection);

      // If a stream was found, we're done.
      if (originStream != null)
        return Result.Ok;

      // Only dynamic nodes carry a stream builder, so a static source node ends the search here.
      var dynamicNode = originNode as DynamicStreamingNode;

      // If it's not dynamic, then there is no stream builder either.
      if (dynamicNode == null)
        return Result.NoStream;

      // Now attempt to find whatever node owns the other end of the connection
      var targetNode = RouteStreamer.Instance.Nodes.Get(originConnection.ToTerminal.HostID);

      // If we didn't find a node then we're out of luck. Otherwise keep trying.
      if (targetNode == null)
        return Result.UnknownNode;

      // If this is a real connection then try to find the stream at the other end
      if (!originConnection.IsVirtual)
      {
        // Virtual connections skip this lookup and go straight to the static check and fresh
        // allocation.
        var myVisibleStream = targetNode.OpenSolution(Path, originConnection, targetConnection);

        // When the far end already has a stream, the new origin stream is built to feed it at its
        // rx slot.
        if (myVisibleStream != null)
        {
          // Slot of the stream at the other end
          var feedingStreamId = myVisibleStream.Rx.SlotNumber;

          // And try to use the node's stream builder to generate it
          return dynamicNode.StreamBuilder.CreateOriginStream(NetManager.Instance.LocalId, Path, originConnection, feedingStreamId, myVisibleStream, out originStream);
        }
      }

      // A static node at the other end is a dead end.
      if ((targetNode as StaticStreamingNode) != null)
        return Result.NoStream;

      // Try to get the node to allocate a new originating stream
      return dynamicNode.StreamBuilder.AllocateAndCreateOriginStream(NetManager.Instance.LocalId, Path, originConnection, out originStream);
    }
  }
}
