/*
 * Resolves a connection's protocol from its classification title, then asks that protocol's
 * streaming resource allocator to reserve resources for an originating or a through stream. The
 * protocol registry comes from a singleton, while the allocator registry is imported through MEF,
 * and the class is exported as a shared part. Both allocation methods go through ConnectDevice, so
 * an unknown classification throws ArgumentException instead of returning false.
 */
using System.ComponentModel.Composition;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
  // Finds the protocol of a connection and asks the protocol's resource allocator for streaming resources
  [Export, PartCreationPolicy(CreationPolicy.Shared)]
  internal sealed class BuilderEditorPaneEditor
  {
    readonly CommunicationsProtocolRegistry _Parent;

    readonly StreamingResourceAllocatorRegistry _StreamingResourceAllocatorRegistry;
    
    [ImportingConstructor]
    BuilderEditorPaneEditor([Import]StreamingResourceAllocatorRegistry streamingResourceAllocatorRegistry)
    {
      _Parent = Singleton<CommunicationsProtocolRegistry>.Instance;
      
      _StreamingResourceAllocatorRegistry = streamingResourceAllocatorRegistry;
    }

    public CommunicationsProtocol ConnectDevice(Connection connection)
    {
      PriroraAssert.Assert(connection != null);
      // The lookup key is the classification's Title.
      var maybe = _Parent.GetProtocol(connection.Classification.Title);

      if (maybe == null)
        throw new System.ArgumentException("Connection is of a classification for which there is no known protocol.", "connection");

      return maybe;
    }

    public bool ExtractDrive(StreamingResourceSpecification sourceResourceSpecification, Address address)
    {
      PriroraAssert.Assert(sourceResourceSpecification != null);
      // First find the protocol of the connection
      var protocol = ConnectDevice(sourceResourceSpecification.TxConnection);

      var allocator = _StreamingResourceAllocatorRegistry.GetResourceAllocator(protocol);

      // A protocol with no registered allocator gives false, and the short-circuit keeps
      // AllocateForOriginStream from being called on null.
      return allocator != null && allocator.AllocateForOriginStream(sourceResourceSpecification, address);
    }

    public bool DeployDeployment(StreamingResourceSpecification sourceResourceSpecification, IStreamsOut sourceStreamsOut, Connection rxConnection)
    {
      PriroraAssert.Assert(sourceResourceSpecification != null);
      PriroraAssert.Assert(sourceStreamsOut != null);

      // First find the protocol of the connection
      var protocol = ConnectDevice(sourceResourceSpecification.TxConnection);

      var allocator = _StreamingResourceAllocatorRegistry.GetResourceAllocator(protocol);

      // As with origin streams, the protocol is taken from the source specification's
      // TxConnection.
      return allocator != null && allocator.AllocateForThroughStream(sourceResourceSpecification, sourceStreamsOut);
    }
  }
}
