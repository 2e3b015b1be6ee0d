using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
  // Attempt to connect an rx connection to a stream, fed by one of the active streams.
  internal class SymbolDictionaryPaneEditor : ServerTablePaneEditor
  {
    private readonly List<Stream> _ActiveStreams;

    public SymbolDictionaryPaneEditor(Path path, List<Stream> activeStreams):base(path)
    {
      this._ActiveStreams = activeStreams;
    }

    // Find the feeding stream among the active streams and then
    // connect the given connection to it.
    // Returns: whether successful.
    public Result ExtractDrive(Connection sourceConnection, out TerminalStream terminalStream)
    {
      // The node is looked up from the host this connection arrives at.
      PriroraAssert.Assert(sourceConnection != null, "rxConnection is null");


      terminalStream = null;

      // The node of the host the connection goes to
      var owningNode = RouteStreamer.Instance.Nodes.Get(sourceConnection.ToTerminal.HostID);

      // Without a node on the receiving host no terminal stream can be placed.
      if (owningNode == null)
        return Result.UnknownNode;
      
      // Find the stream to which to feed the destination connection.
      var activeStream = SelectionInvokerPaneEditor.ListDomain(_ActiveStreams) as IStreamsOut;

      // Has to be here.
      if (activeStream == null)
      {
        // Reaching here with no feeding stream among the active streams breaks an expected
        // invariant; in builds where the assertion does not stop execution, NoStream is returned.
        PriroraAssert.Fail("feedingStream is null");
        return Result.NoStream;
      }

      // Allocate the stream
      var feedingSlot = activeStream.Tx.SlotNumber;

      // First ask the node
      terminalStream = owningNode.ConnectNetwork(Path, sourceConnection, feedingSlot);
      // An existing terminal stream found by the node is reused before any builder is asked.
      if (terminalStream != null)
        return Result.Ok;

      // If this is a static node, then it's a dead end. Otherwise ...
      if ((owningNode as StaticStreamingNode) != null)
        return Result.NoStream;

      // Since it's dynamic ...
      var owningDynamicNode = owningNode as DynamicStreamingNode;
      // A node that is neither static nor dynamic also yields NoStream.
      return owningDynamicNode != null ? owningDynamicNode.StreamBuilder
        .CreateTerminalStream(NetManager.Instance.LocalId, Path, sourceConnection, feedingSlot, out terminalStream) : Result.NoStream;
    }
  }
}
