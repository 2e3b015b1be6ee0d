using System;
using System.Threading;
using System.ServiceModel;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;

namespace Project
{
    class LocalCallbackProxyClient : ProxyClient           // Local Remote Client Version   Project side  
    {
        /// <summary>
        /// This is the callback to the client. It may be null, and CommsReady reports that case.
        /// </summary>
        readonly          IProjectServiceCallback m_clientCallback;                      // wrap the remote client for local access project

        // construct local project service callback - wrapping the remote client callback, to use same pattern as project
        public LocalCallbackProxyClient(ProxyClientDetails details, Guid uniqueId, IProjectServiceCallback remoteClient, ThreadPriority priority )
            : base(details, uniqueId )
        {
            m_clientCallback = remoteClient;       // event handlers to get responses from requests.  
            // Each new instance gets its own request queue that runs at the given priority.
            TxRx = new RequestTxRx("Local ProxyClient requests", priority);
        }

        // clone constructor adopts the tx/rx request queues from the original
        private LocalCallbackProxyClient(ProxyClientDetails details, Guid uniqueId, IProjectServiceCallback remoteClient, RequestTxRx txRx )
            : base(details, uniqueId )
        {
            m_clientCallback = remoteClient;                           
            // A clone shares the original's queues, so requests from both are kept in one order.
            TxRx = txRx;                                                                    // tx/rx request+response queues
        }

        // com failure mitigation for when client doesn't call the init callback
        public override bool CommsReady { get { return m_clientCallback != null; } }

        protected override void ExecuteWorkRequest( ClientWorkRequest request )               // local version is transport on project side    
        {
            // The request is only put on the send queue; it runs later on the queue's thread. A
            // null callback fails at that point, not here.
            TxRx.SendRequestQueue.EnqueueTask(() => ForwardToClient(request));
        }

        protected override ProcessingStatus GetClientProcessingStatus(ClientWorkRequest request)      // get the curent status of the client
        {
            return m_clientCallback.GetProcessingStatus();
        }

        public override ProxyClient Clone()
        {
            // The details are copied, but the callback and the queues stay shared with the
            // original.
            return new LocalCallbackProxyClient(new ProxyClientDetails(Details), UniqueId, m_clientCallback, TxRx); 
        }

        // start client processing this request.  Usually requires blocking until the client finishes the request 
        // here, the responsibility is on the client
        void ForwardToClient(ClientWorkRequest request)
        {
            m_clientCallback.ExecuteWorkRequest(request);
        }
   }
}
