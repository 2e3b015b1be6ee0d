/*
 * Routes streaming resource requests to the allocator for the protocol of the transmitting
 * connection. The protocol is looked up by the connection's classification name in the shared
 * protocol registry. The allocator for that protocol is then fetched from the injected registry
 * and asked to do the work.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;
using Path=PRIRORA.RoutingEngine.Path;
using Terminal = PRIRORA.IONet.Connections.Terminal;

namespace RoutingEngine
{
   [Export]
   [PartCreationPolicy(CreationPolicy.Shared)]
   internal sealed class GlobalStreamingResourceAllocator
   {
      private readonly CommunicationsProtocolRegistry    protocols;
      private readonly StreamingResourceAllocatorRegistry allocators;

      [ImportingConstructor]
      private GlobalStreamingResourceAllocator([Import] StreamingResourceAllocatorRegistry allocators)
      {
         this.protocols  = Singleton<CommunicationsProtocolRegistry>.Instance;
         this.allocators = allocators;
      }


      public CommunicationsProtocol GetProtocol(Connection connection)
      {
         PriroraAssert.Assert(connection != null);

         CommunicationsProtocol protocol = protocols.GetProtocol(connection.Classification.Name);
         // An unknown classification is a hard error (ArgumentException), whereas a missing
         // allocator only makes allocation report false.
         if (protocol == null)
            throw new ArgumentException(
               "Connection is of a classification for which there is no known protocol."
               , nameof(connection));

         return protocol;
      }


      public bool AllocateForOriginStream(StreamingResourceSpecification resources, Address destination)
      {
         PriroraAssert.Assert(resources != null);

         CommunicationsProtocol protocol  = this.GetProtocol(resources.TxConnection);
         IAllocatesStreamingResources?  allocator = allocators.GetResourceAllocator(protocol);

         // With no registered allocator, the null-conditional call yields null, and null == true
         // is false, so the result is false, the same as when the allocator refuses.
         return allocator?.AllocateForOriginStream(resources, destination) == true;
      }


      public bool AllocateForThroughStream(StreamingResourceSpecification resources, IStreamsOut output, Connection connection)
      {
         PriroraAssert.Assert(resources != null);
         PriroraAssert.Assert(output != null);

         // The protocol is taken from resources.TxConnection.
         CommunicationsProtocol       protocol  = this.GetProtocol(resources.TxConnection);
         IAllocatesStreamingResources? allocator = allocators.GetResourceAllocator(protocol);

         return allocator?.AllocateForThroughStream(resources, output) == true;
      }
   }
}
