/*
 * Holds a batch element together with the client's view of the server location, in instances taken
 * from and returned to one shared static pool. Reset restores the location to Local and clears the
 * element, and Free returns the instance to the pool.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerService;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.MemoryPool;

namespace PRIRORA.AssignerNetworked
{
    public class ProxyPrepareDisplayData : IMemoryPoolable
    {
        // Fields
        private AssignerBatchElem elem;
        private ServerLocation clientsIdeaOfServerLocation;
        /// <summary>
        /// One pool shared by every instance; Free returns instances here.
        /// </summary>
        private static readonly MemoryPool<ProxyPrepareDisplayData> pool = new MemoryPool<ProxyPrepareDisplayData>(true);


        // Constructors
        public ProxyPrepareDisplayData()
        {
        }


        // Properties
        public static MemoryPool<ProxyPrepareDisplayData> MemoryPool {
            get {
                return pool;
            }
        }
        public ServerLocation ClientsIdeaOfServerLocation {
            get {
                return clientsIdeaOfServerLocation;
            }
            set {
                clientsIdeaOfServerLocation = value;
            }
        }
        public AssignerBatchElem Elem {
            get {
                return elem;
            }
            set {
                elem = value;
            }
        }


        // Methods
        public void Reset()
        {
            // Puts the fields back to Local and null, so stale data is not carried into the next
            // use.
            ClientsIdeaOfServerLocation = ServerLocation.Local;
            Elem = null;
        }

        public void Free()
        {
            // Returns this instance to the shared pool.
            MemoryPool.Free(this);
        }
    }
}
