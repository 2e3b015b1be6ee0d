using System;
using System.Threading;

namespace DanteFacade.Browsing
{
    /// <summary>
    /// A node found by browsing: a device or an SDP session. Each node gets its own id, kept when
    /// the node is revalidated under a new native handle.
    /// </summary>
    public abstract class NetworkNode
    {
        private static int s_lastNetworkNodeId;
        private readonly uint m_networkNodeId;

        internal static NetworkNodeRegistry s_instances = new NetworkNodeRegistry();

        protected NetworkNode()
        {
            m_networkNodeId = (uint)Interlocked.Increment(ref s_lastNetworkNodeId);
        }

        public uint NetworkNodeId
        {
            get { return m_networkNodeId; }
        }

        public abstract bool IsInvalidated { get; }

        internal abstract void Invalidate();

        internal abstract void Refresh();

        /// <summary>
        /// Finds or builds the node for a native node; built tells whether it is new.
        /// </summary>
        internal static unsafe NetworkNode Get(db_node_t* node, ref bool built)
        {
            IntPtr dapiResourceId = new IntPtr(node->resource);
            switch (node->type)
            {
                case db_node_type_t.db_node_type_device:
                    return Device.RevalidateOrBuild(dapiResourceId, ref built);
                case db_node_type_t.db_node_type_sdp:
                    return Sdp.RevalidateOrBuild(dapiResourceId, ref built);
                default:
                    built = false;
                    return null;
            }
        }
    }

    /// <summary>
    /// Finds the registered device or SDP of a native node.
    /// </summary>
    internal class NetworkNodeRegistry
    {
        internal unsafe NetworkNode Get(db_node_t* node)
        {
            IntPtr dapiResourceId = new IntPtr(node->resource);
            return (NetworkNode)Device.Instances.Get(dapiResourceId) ?? Sdp.Instances.Get(dapiResourceId);
        }
    }
}
