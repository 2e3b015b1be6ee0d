using System;

namespace DanteFacade.Browsing
{
    public abstract partial class Browser
    {
        private static readonly unsafe db_node_changed_fn s_nodeChanged = OnNodeChanged;

        /// <summary>
        /// Makes the native browse for devices (and SDP sessions when asked), registers it under
        /// its handle and starts it; node changes then arrive at HandleNodeChanged.
        /// </summary>
        protected unsafe Browser(DapiEnvironment dapiEnvironment, bool browseForSdps)
        {
            if (dapiEnvironment == null)
            {
                throw new ArgumentNullException("dapiEnvironment");
            }
            m_browseForSdps = browseForSdps;
            db_browse* browse = Module1.db_browse_new(dapiEnvironment.Dapi, GetBrowseTypes());
            if (browse == null)
            {
                throw new ApplicationException("Failed to create Dante browse.");
            }
            m_dapiResourceId = new IntPtr(browse);
            Instances.Register(m_dapiResourceId, this);
            Module1.db_browse_set_node_changed_callback(browse, s_nodeChanged);
            uint result = Module1.db_browse_start(browse);
            if (result != 0)
            {
                throw new ApplicationException("Failed to start Dante browse: " + Module1.ResultToString((Result)result));
            }
        }

        /// <summary>
        /// Browses on the given network interfaces; a browse already running counts as started.
        /// </summary>
        public virtual unsafe bool Start(int[] networkInterfaceIndices)
        {
            m_interfaceIndices = networkInterfaceIndices;
            uint result = Module1.db_browse_start((db_browse*)m_dapiResourceId.ToPointer());
            return result == (uint)Result.AUD_SUCCESS || result == (uint)Result.AUD_ERR_ALREADY;
        }

        private int[] m_interfaceIndices;

        private static unsafe void OnNodeChanged(db_browse* browse, db_node_t* node, db_node_change_t change)
        {
            Browser browser = Instances.Get(new IntPtr(browse));
            if (browser != null)
            {
                browser.HandleNodeChanged(node, change);
            }
        }
    }
}
