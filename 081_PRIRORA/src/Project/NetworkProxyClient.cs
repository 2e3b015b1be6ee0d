using PRIRORA.ProjectLib;
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkUtils.Platform;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Project
{
    /// <summary>
    /// Proxy for one subscribed client, reaching it through the callback channel of the operation
    /// context captured when it subscribed.
    /// </summary>
    class NetworkProxyClient : ProxyClient
    {
        public NetworkProxyClient(ProxyClientDetails details, Guid id)
            : base(details, id)
        {
            TxRx = new RequestTxRx("NetworkProxyClient " + id + " requests", ThreadPriority.BelowNormal);
        }



        /// <summary>
        /// Used by Clone so the copy shares the same request queue rather than starting a new one.
        /// </summary>
        private NetworkProxyClient(ProxyClientDetails details, Guid id, RequestTxRx txRx)
            : base(details, id)
        {
            TxRx = txRx;
        }

        private OperationContext context; 
        public OperationContext CurrentContext
        {
            get { return context; }
            set { context = value; }
        }


        public IContextChannel Channel
        {
            get
            {
                // Null until a context is assigned, so callers must check Channel for null before
                // use.
                if (CurrentContext == null)
                    return null;
                return CurrentContext.Channel;
            }
        }


        public bool IsOpen
        {
            get { return Channel != null && Channel.State == CommunicationState.Opened; }
        }

        /// <summary>
        /// Ready only while the underlying channel is in the Opened state; a faulted or closed
        /// channel reports not ready.
        /// </summary>
        public override bool CommsReady
        {
            get { return IsOpen; }
        }

        protected override void ExecuteWorkRequest(ClientWorkRequest request)
        {
            try
            {
                CurrentContext.GetCallbackChannel<IProjectServiceCallback>().ExecuteWorkRequest(request);
            }
            catch (Exception e)
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "ExecuteViaQueue: threw: {0}", e);
                // Rethrown after logging so the base class sees the failure of this request.
                throw;
            }
        }

        /// <summary>
        /// Sends status request to the client with timeout specified in the request.
        /// </summary>
        protected override ProcessingStatus GetClientProcessingStatus(ClientWorkRequest request)
        {
            try
            {
                // Set channel timeout to allow to hang for specified seconds for particular request
                // some operations are heavy
                Channel.OperationTimeout = TimeSpan.FromSeconds(request.StatusTimeoutSeconds);
                // The timeout is set on the shared channel, so it also applies to any other call
                // made on it until the finally block resets it.
                Trace.TraceEvent(TraceEventType.Information, 0, "GetClientProcessingStatus: calling remote client with timeout of {0} seconds for {1}",
                    request.StatusTimeoutSeconds, request.Description);
                return CurrentContext.GetCallbackChannel<IProjectServiceCallback>().GetProcessingStatus();
            }
            catch (Exception e)
            {
                Trace.TraceEvent(TraceEventType.Warning, 0,
                    "GetClientProcessingStatus: threw: {0}", e);
                throw;
            }
            finally
            {
                // Channel can be null here if the context was never set; the reset is skipped
                // then.
                if (Channel != null)
                    Channel.OperationTimeout = TimeSpan.FromSeconds(60);  // default timeout
            }
        }

        /// <summary>
        /// Details are copied, while the context and request queue are shared with the original.
        /// </summary>
        public override ProxyClient Clone()
        {
            return new NetworkProxyClient(new ProxyClientDetails(Details), UniqueId, TxRx)
            {
                CurrentContext = CurrentContext
            };
        }
    }
}
