using System.ComponentModel.Composition;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
  // Builds the streams of a given node and stores them through the given delegate.
  internal sealed class NodeStreamBuilder
  {
    // The particular node we are considering
    private readonly StreamingNode _ParentNode;
    // Stores a created stream
    private readonly StoreStreamHandler _StoreStream;
    // Finds protocols and allocates streaming resources
    private readonly GlobalStreamingResourceAllocator _GlobalStreamingResourceAllocator;

    // The storeStream delegate and the globalStreamingResourceAllocator must not be null
    private NodeStreamBuilder(StreamingNode parentNode, StoreStreamHandler storeStream, GlobalStreamingResourceAllocator globalStreamingResourceAllocator)
    {
      // parentNode is not checked here; the factory below asserts it before construction.
      PriroraAssert.Assert(storeStream != null, "storeStream is null");
      PriroraAssert.Assert(globalStreamingResourceAllocator != null, "globalStreamingResourceAllocator is null");
      
      _ParentNode = parentNode;
      _StoreStream = storeStream;
      _GlobalStreamingResourceAllocator = globalStreamingResourceAllocator;
    }
    
    // Create and store an internal stream on the node
    // Args:
    //   uniqueSourceId: the id of the host which made the request
    //   path: the path to follow
    //   internalStream: the created internal stream.
    // Returns: the result of storing the stream
    public Result CreateInternalStream(HostID uniqueSourceId, Path path, out InternalStream internalStream)
    {
      PriroraAssert.Assert(path != null, "path is null");
      // The stream is created even if storing it then fails; the caller gets both the stream and
      // the store result.
      internalStream = new InternalStream(uniqueSourceId, _ParentNode.LocalID, path.Signal, path.Source, path.Destination);

      // Storing is delegated so the owning node decides where streams live and what Result is
      // returned.
      return _StoreStream(internalStream);
    }

    // Create and store an originating stream
    // Args:
    //   sourceId: the id of the host which made the request
    //   path: the path to follow
    //   sourceConnection: the txConnection to use
    //   requestorStreamId: slot number of the terminal
    //   streamToFeed: the stream the new stream feeds
    //   originStream: the created stream
    public Result CreateOriginStream(HostID sourceId, Path path, Connection sourceConnection, short requestorStreamId, IStreamsIn streamToFeed, out OriginStream originStream)
    {
      // The protocol lookup throws when the connection's classification has no known protocol.
      PriroraAssert.Assert(path != null, "path is null");
      PriroraAssert.Assert(sourceConnection != null, "txConnection is null");

      // Find out the protocol of the connection
      var protocol = _GlobalStreamingResourceAllocator.GetProtocol(sourceConnection);

      // First specify the terminal of the stream.
      var terminalSpecifier = new TerminalSpecifier(sourceConnection.FromTerminal, requestorStreamId, protocol, path.Source);

      // Now create the stream to be returned
      originStream = new OriginStream(sourceId, path.Signal, terminalSpecifier, path.Destination) { StreamToFeed = versionSetOrNull(streamToFeed) };

      // And then store it
      return _StoreStream(originStream);
    }

    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    static IStreamsIn versionSetOrNull(IStreamsIn streamToFeed) { return streamToFeed; }

    // Allocate the source resources for an originating stream and then create it
    // Args:
    //   uniqueSourceId: the id of the host which made the request
    //   path: the path to follow
    //   sourceConnection: the txConnection for this node
    //   originStream: the created stream
    // Returns: InsufficientSourceResources if the resources could not be allocated, else the result of creating the stream
    public Result AllocateAndCreateOriginStream(HostID uniqueSourceId, Path path, Connection sourceConnection, out OriginStream originStream)
    {
      PriroraAssert.Assert(path != null, "path is null");
      PriroraAssert.Assert(sourceConnection != null, "txConnection is null");

      // A specifier for the current stream
      var sourceResourceSpecification = new StreamingResourceSpecification(_ParentNode, path.Signal, sourceConnection);

      // The slot reserved by the allocator becomes the slot of the new origin stream's terminal.
      if (_GlobalStreamingResourceAllocator.AllocateForOriginStream(sourceResourceSpecification, path.Source))
        return CreateOriginStream(uniqueSourceId, path, sourceConnection, sourceResourceSpecification.Slot, null, out originStream);

      // On failed allocation nothing is created or stored.
      originStream = null;
      return Result.InsufficientSourceResources;
    }

    // Create and store a terminal stream for an rx connection
    // Args:
    //   parentHostId: the id of the host which made the request
    //   path: the path to follow
    //   targetConnection: the rxConnection for this node
    //   introducingStreamId: slot number of the feeding stream
    //   terminalStream: the created stream
    // Returns: the result of storing the stream
    public Result CreateTerminalStream(HostID parentHostId, Path path, Connection targetConnection, short introducingStreamId, out TerminalStream terminalStream)
    {
      PriroraAssert.Assert(path != null, "path is null");
      PriroraAssert.Assert(targetConnection != null, "rxConnection is null");

      // Find out the protocol of the connection
      var protocol = _GlobalStreamingResourceAllocator.GetProtocol(targetConnection);

      // Start with the terminal specification
      var terminalSpecifier = new TerminalSpecifier(targetConnection.ToTerminal, introducingStreamId, protocol, path.Destination);

      // Now create the rx stream
      terminalStream = new TerminalStream(parentHostId, path.Signal, terminalSpecifier, path.Source);

      // And then store it
      return _StoreStream(terminalStream);
    }

    /// <summary>
    /// Stores a stream and returns the outcome; builders rely on it for their result.
    /// </summary>
    public delegate Result StoreStreamHandler(Stream stream);

    // Exported factory of node-specific stream builders
    [PartCreationPolicy(CreationPolicy.Shared), Export]
    public class Factory
    {
      /// <summary>
      /// One shared allocator is passed to every builder this factory makes.
      /// </summary>
      readonly GlobalStreamingResourceAllocator _GlobalStreamingResourceAllocator;

      [ImportingConstructor]
      Factory([Import] GlobalStreamingResourceAllocator globalStreamingResourceAllocator)
      {
        _GlobalStreamingResourceAllocator = globalStreamingResourceAllocator;
      }

      public NodeStreamBuilder CreateBuilder(StreamingNode parentNode, StoreStreamHandler storeStream)
      {
        // Each builder belongs to one node; its LocalID becomes the destination of internal
        // streams.
        PriroraAssert.Assert(parentNode != null, "targetNode is null");
        return new NodeStreamBuilder(parentNode, storeStream, _GlobalStreamingResourceAllocator);
      }
    }
  }
}
