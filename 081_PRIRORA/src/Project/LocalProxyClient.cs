/*
 * Proxy client for an in-process client, reached through a callback object held directly rather
 * than over a channel. Work requests are queued onto the TxRx send queue and run against the
 * callback when the queue reaches them. Processing status is read from the callback synchronously.
 * A clone shares both the callback and the TxRx instance, so work from a clone and from its source
 * goes through one queue.
 */
using System;
using System.ServiceModel;
using PRIRORA.Severity;
using PRIRORA.ProjectLib;

namespace Project
{
    class LocalProxyClient : ProxyClient
    {
        private readonly IProjectServiceCallback callback;

        public LocalProxyClient(ProxyClientDetails details, Guid uniqueId, IProjectServiceCallback callback, System.Threading.ThreadPriority priority)
            : base(details, uniqueId)
        {
            this.callback = callback;
            TxRx = new RequestTxRx("Local ProxyClient requests", priority);
        }
        /// <summary>
        /// Used only by Clone, so the copy reuses the existing request queue instead of building a
        /// new one.
        /// </summary>
        private LocalProxyClient(ProxyClientDetails details, Guid uniqueId, IProjectServiceCallback callback, RequestTxRx txRx)
            : base(details, uniqueId)
        {
            this.callback = callback;
            TxRx = txRx;
        }
        public override bool CommsReady
        {
            get
            {
                // Readiness here means only that a callback was supplied.
                return callback != null;
            }
        }
        protected override void ExecuteWorkRequest(ClientWorkRequest request)
        {
            // Returns as soon as the work is queued; the callback runs later, when the queue
            // executes the task.
            TxRx.SendRequestQueue.EnqueueTask(() => ExecuteOnCallback(request));
        }

        protected override ProcessingStatus GetClientProcessingStatus(ClientWorkRequest request)
        {
            return callback.GetProcessingStatus();
        }

        public override ProxyClient Clone()
        {
            return new LocalProxyClient(new ProxyClientDetails(Details), UniqueId, callback, TxRx);
        }
        private void ExecuteOnCallback(ClientWorkRequest request)
        {
            callback.ExecuteWorkRequest(request);
        }
    }
}
