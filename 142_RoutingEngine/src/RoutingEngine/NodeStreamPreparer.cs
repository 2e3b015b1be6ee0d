/*
 * Builds internal, origin and terminal stream objects for one streaming node along a path, hands
 * each to the caller-supplied StoreStream delegate and returns its Result. Origin and terminal
 * streams get a TerminalSpecifier whose protocol comes from the shared allocator's lookup on the
 * connection. AllocateAndPrepareOriginStream first asks the allocator to reserve resources and set
 * a slot, then reuses PrepareOriginStream with that slot. Instances come only from the nested
 * MEF-exported Factory, which supplies the allocator.
 */
using System.ComponentModel.Composition;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;
using Path=PRIRORA.RoutingEngine.Path;
using Terminal = PRIRORA.IONet.Connections.Terminal;

namespace RoutingEngine
{
   /// <summary>
   /// Workhorse for the 'Path' class. This class manages the process of preparing nodes
   /// to stream contained signals.
   /// </summary>
   internal sealed class NodeStreamPreparer
   {
      private readonly StreamingNode                node;
      private readonly StoreStream storeStream;
      private readonly GlobalStreamingResourceAllocator globalStreamingResourceAllocator;

      /// <summary>
      /// Private, so only the nested Factory, which as a nested type can reach it, creates
      /// instances.
      /// </summary>
      private
         NodeStreamPreparer(StreamingNode node, StoreStream storeStream, GlobalStreamingResourceAllocator globalStreamingResourceAllocator)
      {
         PriroraAssert.Assert(storeStream != null, "storeStream is null");
         PriroraAssert.Assert(globalStreamingResourceAllocator != null, "globalStreamingResourceAllocator is null");

         this.node      = node;
         this.storeStream         = storeStream;
         this.globalStreamingResourceAllocator = globalStreamingResourceAllocator;
      }


      public Result PrepareInternalStream(HostID nodeId, Path path, out InternalStream instream)
      {
         PriroraAssert.Assert(path != null, "path is null");

         // The stream is built and the out parameter is set before storing, so it is assigned even
         // when storeStream returns a failing Result.
         instream = new InternalStream(nodeId, node.LocalID, path.Signal, path.Source, path.Destination);

         return storeStream(instream);
      }


      public Result PrepareOriginStream(HostID nodeId, Path path, Connection txConnection, short rxSlot, IStreamsIn storeIn, out OriginStream outstream)
      {
         PriroraAssert.Assert(path != null, "path is null");
         PriroraAssert.Assert(txConnection != null, "txConnection is null");

         CommunicationsProtocol protocol = globalStreamingResourceAllocator.GetProtocol(txConnection);
         // The origin end is the transmitting connection's FromTerminal, tagged with the path
         // source. PrepareTerminalStream mirrors this with ToTerminal and the path destination.
         TerminalSpecifier terminal = new TerminalSpecifier(txConnection.FromTerminal, rxSlot, protocol, path.Source);

         outstream = new OriginStream(nodeId, path.Signal, terminal, path.Destination)
                     {
                        StreamToFeed = storeIn
                     };

         return storeStream(outstream);
      }


      public Result AllocateAndPrepareOriginStream(HostID nodeId, Path path, Connection txConnection, out OriginStream outstream)
      {
         PriroraAssert.Assert(path != null, "path is null");
         PriroraAssert.Assert(txConnection != null, "txConnection is null");

         var resources = new StreamingResourceSpecification(node, path.Signal, txConnection);

         // The allocator is expected to set resources.Slot when it returns true; otherwise reading
         // Slot below throws InvalidOperationException, since an unset slot throws on read.
         if (false == globalStreamingResourceAllocator.AllocateForOriginStream(resources, path.Source))
         {
            // On refusal, nothing is stored and the out stream is null.
            outstream = null;
            return Result.InsufficientSourceResources;
         }

         // Passes null for storeIn, so a stream created through allocation has no StreamToFeed.
         return PrepareOriginStream(nodeId, path, txConnection, resources.Slot, null, out outstream);
      }


      public Result PrepareTerminalStream(HostID nodeId, Path path, Connection rxConnection, short txSlot, out TerminalStream instream)
      {
         PriroraAssert.Assert(path != null, "path is null");
         PriroraAssert.Assert(rxConnection != null, "rxConnection is null");

         //
         // Get the coms protocol that contains the rx node.
         //
         CommunicationsProtocol protocol = globalStreamingResourceAllocator.GetProtocol(rxConnection);
         TerminalSpecifier             terminal = new TerminalSpecifier(rxConnection.ToTerminal, txSlot, protocol, path.Destination);

         instream = new TerminalStream(nodeId, path.Signal, terminal, path.Source);

         return storeStream(instream);
      }


      /// <summary>
      /// Receives each prepared stream; its Result becomes the return value of the Prepare methods.
      /// </summary>
      public delegate Result StoreStream(Stream stream);



      /// <summary>
      /// This class assists in pulling things together and is exported though MEF for convenience.
      /// </summary>
      [Export]
      [PartCreationPolicy(CreationPolicy.Shared)]
      public class Factory
      {
         private readonly GlobalStreamingResourceAllocator globalStreamingResourceAllocator;


         [ImportingConstructor]
         private Factory([Import] GlobalStreamingResourceAllocator globalStreamingResourceAllocator)
         {
            this.globalStreamingResourceAllocator = globalStreamingResourceAllocator;
         }


         public NodeStreamPreparer Create(StreamingNode targetNode, StoreStream storeStream)
         {
            // storeStream is not checked here; the constructor's assertion covers it.
            PriroraAssert.Assert(targetNode != null, "targetNode is null");
            
            return new NodeStreamPreparer(targetNode, storeStream, globalStreamingResourceAllocator);
         }


      }
   }
}
