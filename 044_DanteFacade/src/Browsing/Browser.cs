/*
 * Base class for a network browser tied to one native db_browse handle, stored as an IntPtr and
 * cast back to a pointer for each native call. Rediscover, Restart and Reconfirm each make one
 * call and pass the raw result code, cast to Result, to the request's ProcessResponse. Native node
 * notifications come in through HandleNodeChanged, which looks nodes up in NetworkNode.s_instances
 * and reports them to the derived class through the abstract OnNode callbacks. All browsers share
 * one TraceSource, which subclasses set through SetTrace. Dispose deletes the native handle and
 * then zeroes it.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace DanteFacade.Browsing
{
    public abstract partial class Browser : IDisposable
    {
        /// <summary>
        /// Static, so one trace source serves every browser; it stays null until a derived class
        /// calls SetTrace.
        /// </summary>
        private static TraceSource s_traceSource;
        private IntPtr m_dapiResourceId;

        /// <summary>
        /// When true, both Rediscover and GetBrowseTypes use 141 instead of 13 as the browse type
        /// value.
        /// </summary>
        private bool m_browseForSdps;
        private string[] m_interfaceNames;

        /// <summary>
        /// Registry shared across the process, keyed by native handle value.
        /// </summary>
        internal static BrowserRegistry Instances = new BrowserRegistry();

        protected abstract void OnNetworkChanged();
        protected abstract void OnNodeAdded(NetworkNode node);
        protected abstract void OnNodeModified(NetworkNode node);
        protected abstract void OnNodeRemoved(NetworkNode node);

        unsafe private void Dapi_db_browse_delete()
        {
            Module1.db_browse_delete((db_browse*)m_dapiResourceId.ToPointer());
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool Stop()
        {
            Module1.db_browse_stop((db_browse*)m_dapiResourceId.ToPointer());
            return true;
        }

        public string[] InterfaceNames
        {
            get { return m_interfaceNames; }
        }

        public unsafe bool IsBrowsingLocalHost
        {
            // Only a native result of exactly 1 counts as browsing localhost; any other value
            // gives false.
            get { return 1 == Module1.db_browse_using_localhost((db_browse*)m_dapiResourceId.ToPointer()); }
        }

        /// <summary>
        /// With interfaces "eth0" and "eth1" this yields "Dante network Browser", a newline,
        /// "Interfaces: [0: eth0][1: eth1]" and a final newline; with no interface array only the
        /// first part appears.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("Dante network Browser");

            if (IsBrowsingLocalHost) sb.Append("[browsing localhost]");
            if (m_interfaceNames != null)
            {
                sb.AppendLine();
                sb.Append("Interfaces: ");
                for (int i = 0; i < m_interfaceNames.Length; ++i)
                {
                    sb.Append("[").Append(i).Append(": ").Append(m_interfaceNames[i]).Append("]");
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }

        public static TraceSource Trace
        {
            get { return s_traceSource; }
        }

        protected static void SetTrace(TraceSource traceSource)
        {
            Browser.s_traceSource = traceSource;
        }

        /// <summary>
        /// Uses the same type choice as GetBrowseTypes and forwards the native result code to the
        /// request without checking it.
        /// </summary>
        protected void Rediscover(RediscoverRequest rediscoverRequest)
        {
            uint whichToBrowse = 13;
            if (m_browseForSdps) whichToBrowse = 141;

            uint dapiResult;
            unsafe
            {
                dapiResult = Module1.db_browse_rediscover((db_browse*)m_dapiResourceId.ToPointer(),
                                                                       whichToBrowse);
            }
            rediscoverRequest.ProcessResponse((Result)dapiResult);
        }

        protected void Restart(RestartRequest restartRequest)
        {
            uint dapiResult;
            unsafe
            {
                dapiResult = Module1.db_browse_restart((db_browse*)m_dapiResourceId.ToPointer());
            }
            restartRequest.ProcessResponse((Result)dapiResult);
        }

        protected void Reconfirm(ReconfirmRequest reconfirmRequest)
        {
            uint dapiResult;
            // Reconfirm is done through the request's device, not through this browser's native
            // handle.
            dapiResult = reconfirmRequest.BrowsingDevice.Reconfirm(true);
            reconfirmRequest.ProcessResponse((Result)dapiResult);
        }

        private int NumberOfDevicesOnNetwork
        {
            get
            {
                unsafe
                {
                    // Reads the network object owned by the browse handle first, then asks that
                    // network for its device count.
                    return (int)Module1.db_browse_network_get_num_devices(Module1.db_browse_get_network((db_browse*)m_dapiResourceId.ToPointer()));
                }
            }
        }

        private uint GetBrowseTypes()
        {
            uint types = 13;
            if (m_browseForSdps)
            {
                types = 141;
            }
            return types;
        }

        /// <summary>
        /// Access-point and device-info changes either refresh a node that is already known or
        /// create one. Invalidation reports the node as removed. Any other change type is only
        /// traced as an error.
        /// </summary>
        internal unsafe void HandleNodeChanged(db_node_t* nodeId, db_node_change_t change)
        {
            switch (change)
            {
                case db_node_change_t.db_node_change_access_point:
                case db_node_change_t.db_node_change_device_info:
                    // Check whether DeviceNode already exists.
                    NetworkNode existingNode = NetworkNode.s_instances.Get(nodeId);
                    if (existingNode != null)
                    {
                        // Refresh runs before OnNodeModified so the handler sees the updated node.
                        existingNode.Refresh();
                        OnNodeModified(existingNode);
                    }
                    else
                    {
                        // New DeviceNode (added) or invalidation?
                        bool newDevice = false;
                        // Get can set newDevice through the ref: true raises OnNodeAdded, false
                        // raises OnNodeModified, and a null node raises neither.
                        NetworkNode node = NetworkNode.Get(nodeId, ref newDevice);
                        if (node != null)
                        {
                            if (newDevice)
                            {
                                OnNodeAdded(node);
                            }
                            else
                            {
                                OnNodeModified(node);
                            }
                        }
                    }
                    break;

                case db_node_change_t.db_node_change_invalidated:
                    NetworkNode networkNode = NetworkNode.s_instances.Get(nodeId);
                    if (null != networkNode)
                    {
                        // OnNodeRemoved runs before Invalidate, so handlers receive the node while
                        // it still holds its handle; an unknown node id is ignored.
                        OnNodeRemoved(networkNode);
                        networkNode.Invalidate();
                    }
                    break;

                default:
                    s_traceSource.TraceEvent(TraceEventType.Error, 0, "Browser got notification of unsupported node change type");
                    break;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing path frees the native handle, and zeroing it afterwards makes a
            // second Dispose do nothing.
            if (disposing && m_dapiResourceId != IntPtr.Zero)
            {
                Dapi_db_browse_delete();
                m_dapiResourceId = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
