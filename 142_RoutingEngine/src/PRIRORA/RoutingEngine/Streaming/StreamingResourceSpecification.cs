using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using Terminal = PRIRORA.IONet.Connections.Terminal;

namespace PRIRORA.RoutingEngine.Streaming
{
   /// <summary>
   /// Describes specific parameters to use for the requested streaming resources.
   /// </summary>
   public sealed class StreamingResourceSpecification
   {
      private readonly StreamingNode      node;
      private readonly Connection         txConnection;
      private readonly Signals             signal;
      private          short?             slot;


      /// <summary>
      /// The slot is left unset here; an allocator assigns it later through the Slot setter.
      /// </summary>
      internal StreamingResourceSpecification(StreamingNode node, Signals signal, Connection txConnection)
      {
         this.node       = node;
         this.txConnection = txConnection;
         this.signal       = signal;
      }


      /// <summary>
      /// Gets the node within which the resources should be streamed.
      /// </summary>
      public StreamingNode Node { get { return node; } }


      /// <summary>
      /// Gets the connection over which the streaming is to be performed.
      /// </summary>
      public Connection TxConnection { get { return txConnection; } }


      /// <summary>
      /// Gets the type of signal to be streamed.
      /// </summary>
      public Signals Signal { get { return signal; } }


      /// <summary>
      /// Gets or sets the slot within which stream data is to be multiplexed, should
      /// the connection signal classification support slotting.
      /// </summary>
      /// <remarks>
      /// This property may only be written once.
      /// </remarks>
      public short Slot
      {
         // Reading before allocation throws, so check SlotHasBeenAllocated first if the slot may
         // not be set yet.
         get { return slot ?? throw new System.InvalidOperationException("Slot has not been set."); }
         // Write-once rule: a second assignment throws even when the value is the same.
         set
         {
            if (slot != null)
               throw new System.InvalidOperationException("Slot has already been set.");

            slot = value;
         }
      }


      /// <summary>
      /// Gets a value indicating if the stream's slot has been provisioned.
      /// </summary>
      public bool SlotHasBeenAllocated { get { return slot != null; } }
   }
}
