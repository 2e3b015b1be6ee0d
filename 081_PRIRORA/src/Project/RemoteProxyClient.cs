/*
 * Proxy client for a remote client, reached through the WCF callback channel of the
 * OperationContext held in CurrentContext. Each new instance creates its own below-normal-priority
 * request queue named after its id, while clones share that queue and copy the context. CommsReady
 * is true only while the context's channel exists and is in the Opened state. Work requests and
 * status queries both go through IProjectServiceCallback, and failures are logged as warnings and
 * rethrown. A status query sets the channel's operation timeout to the request's own value for
 * that call, then sets it back to 60 seconds.
 */
using System;
using PRIRORA.Severity;
using PRIRORA.ProjectLib;
using System.ServiceModel;

namespace Project
{
    class RemoteProxyClient : ProxyClient
    {
        /// <summary>
        /// Both ExecuteWorkRequest and GetClientProcessingStatus dereference this, so it must be
        /// set before either runs.
        /// </summary>
        private OperationContext currentContext;

        public RemoteProxyClient(ProxyClientDetails details, Guid uniqueId)
            : base(details, uniqueId)
        {
            TxRx = new RequestTxRx("NetworkProxyClient " + uniqueId + " requests", System.Threading.ThreadPriority.BelowNormal);
        }
        private RemoteProxyClient(ProxyClientDetails details, Guid uniqueId, RequestTxRx txRx)
            : base(details, uniqueId)
        {
            TxRx = txRx;
        }

        public OperationContext CurrentContext
        {
            get {
                return currentContext;
            }
            set {
                currentContext = value;
            }
        }
        public IContextChannel ContextChannel
        {
            get {
                if (CurrentContext == null)
                {
                    // With no context there is no channel, and IsChannelOpen then reports false.
                    return null;
                }
                return CurrentContext.Channel;
            }
        }
        public bool IsChannelOpen
        {
            get {
                return ContextChannel != null && ContextChannel.State == CommunicationState.Opened;
            }
        }
        public override bool CommsReady
        {
            get
            {
                return IsChannelOpen;
            }
        }

        protected override void ExecuteWorkRequest(ClientWorkRequest request)
        {
            try
            {
                // This method calls the callback directly on the calling thread instead of
                // enqueuing it on TxRx, so the caller waits for the remote call.
                CurrentContext.GetCallbackChannel<IProjectServiceCallback>().ExecuteWorkRequest(request);
            }
            catch (Exception e)
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "ExecuteViaQueue: threw: {0}", e);
                throw;
            }
        }
        protected override ProcessingStatus GetClientProcessingStatus(ClientWorkRequest request)
        {
            try
            {
                // The timeout applies to this one status call, e.g. StatusTimeoutSeconds of 5 lets
                // the remote client 5 seconds to answer.
                ContextChannel.OperationTimeout = TimeSpan.FromSeconds(request.StatusTimeoutSeconds);
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "GetClientProcessingStatus: calling remote client with timeout of {0} seconds for {1}", request.StatusTimeoutSeconds, request.Description);
                return CurrentContext.GetCallbackChannel<IProjectServiceCallback>().GetProcessingStatus();
            }
            catch (Exception e)
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "GetClientProcessingStatus: threw: {0}", e);
                throw;
            }
            finally
            {
                if (ContextChannel != null)
                {
                    // Runs whether the call succeeded or threw, and is skipped only if the context
                    // has been cleared in the meantime.
                    ContextChannel.OperationTimeout = TimeSpan.FromSeconds(60);
                }
            }
        }

        public override ProxyClient Clone()
        {
            // The copy shares TxRx and the same OperationContext, so both objects talk over one
            // channel.
            return new RemoteProxyClient(new ProxyClientDetails(Details), UniqueId, TxRx)
            {
                CurrentContext = CurrentContext
            };
        }
    }
}
