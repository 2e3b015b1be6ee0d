/*
 * Maps each communications protocol to the single streaming resource allocator that serves it,
 * filling the map from MEF-imported allocators and later Register calls. A reader-writer lock lets
 * lookups run concurrently while registration is exclusive.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using PRIRORA.IONet;

namespace PRIRORA.RoutingEngine.Streaming
{
   [Export]
   [PartCreationPolicy(CreationPolicy.Shared)]
   public sealed class StreamingResourceAllocatorRegistry
   {
      private readonly Dictionary<CommunicationsProtocol, IAllocatesStreamingResources> registry = 
                                                                                    new Dictionary<CommunicationsProtocol, IAllocatesStreamingResources>();
      private readonly ReaderWriterLockSlim                                            syncLock = new ReaderWriterLockSlim();


      [ImportingConstructor]
      private StreamingResourceAllocatorRegistry([ImportMany] IEnumerable<IAllocatesStreamingResources> allocators)
      {
         foreach (IAllocatesStreamingResources allocator in allocators)
         {
            Register(allocator);
         }
      }


      public void Register(IAllocatesStreamingResources allocator)
      {
         CommunicationsProtocol protocol = allocator.Protocol;

         syncLock.EnterWriteLock();
         try
         {
            // A second allocator for the same protocol throws, so a duplicate import makes
            // construction of this part fail.
            if (registry.ContainsKey(protocol))
               throw new System.InvalidOperationException("An allocator is already registered for protocol \"" + protocol + "\"");

            registry[protocol] = allocator;
         }
         finally
         {
            // Released in finally, so the duplicate-protocol exception does not leave the write
            // lock held.
            syncLock.ExitWriteLock();
         }
      }


      public IAllocatesStreamingResources? GetResourceAllocator(CommunicationsProtocol protocol)
      {
         syncLock.EnterReadLock();
         try
         {
            // Returns null rather than throwing when no allocator handles the protocol; callers
            // must check for it.
            return registry.TryGetValue(protocol, out IAllocatesStreamingResources? allocator) ? allocator : null;
         }
         finally
         {
            syncLock.ExitReadLock();
         }
      }
   }
}
