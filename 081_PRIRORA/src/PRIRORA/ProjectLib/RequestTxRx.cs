/*
 * Pairs a named action queue for outgoing requests with a reply channel that a caller can block
 * on. ReceiveRequestReply first drops any reply still waiting and then adds the new one.
 * WaitForRequestReply blocks until a reply arrives or until CancelWait cancels the token that this
 * wait created. The other properties are plain flags and a lock object that other code reads and
 * sets; this class does not use them itself.
 */
namespace PRIRORA.ProjectLib
{
    using PRIRORA.UtilsLib;
    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;

    public class RequestTxRx : IDisposable
    {
        private bool disposed;
        private CancellationTokenSource waitCancellation;
        /// <summary>
        /// Normally holds only the newest reply, because ReceiveRequestReply takes out any earlier
        /// one before it adds.
        /// </summary>
        private readonly BlockingCollection<ClientWorkRequest> replies = new BlockingCollection<ClientWorkRequest>();
        private object lockObject;
        private ClientWorkRequest currentRequest;
        private bool inSyncWithLoadedData;
        private bool isDisabled;
        private PcActionQueue sendRequestQueue;
        private bool processingRequest;

        public RequestTxRx(string queueName, ThreadPriority qThreadPriority)
        {
            // Exposed so that callers can synchronize on it; nothing in this class locks it.
            this.Lock = new object();
            this.SendRequestQueue = new PcActionQueue(queueName, RequestTxRx.trace, qThreadPriority);
        }
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("RequestTxRx", SourceLevels.Warning);
        public object Lock
        {
            get
            {
                return this.lockObject;
            }
            private set
            {
                this.lockObject = value;
            }
        }
        public ClientWorkRequest CurrentRequest
        {
            get
            {
                return this.currentRequest;
            }
            set
            {
                this.currentRequest = value;
            }
        }
        public bool InSyncWithLoadedData
        {
            get
            {
                return this.inSyncWithLoadedData;
            }
            set
            {
                this.inSyncWithLoadedData = value;
            }
        }
        public bool IsDisabled
        {
            get
            {
                return this.isDisabled;
            }
            set
            {
                this.isDisabled = value;
            }
        }
        public PRIRORA.UtilsLib.PcActionQueue SendRequestQueue
        {
            get
            {
                return this.sendRequestQueue;
            }
            private set
            {
                this.sendRequestQueue = value;
            }
        }
        public bool ProcessingRequest
        {
            get
            {
                return this.processingRequest;
            }
            set
            {
                this.processingRequest = value;
            }
        }
        public void ReceiveRequestReply(ClientWorkRequest reply)
        {
            ClientWorkRequest tmp;
            // Discards a stale reply that no waiter took, so the next WaitForRequestReply returns
            // this newer reply. On an empty collection TryTake just returns false.
            this.replies.TryTake(out tmp);
            RequestTxRx.trace.TraceEvent(TraceEventType.Information, 0, "ReceiveRequestReply called with reply for '{0}' in {1}", reply.Description, reply.ProxyClientTagName);
            this.replies.Add(reply);
        }
        public ClientWorkRequest WaitForRequestReply()
        {
            // Each wait gets its own token source, so CancelWait ends only this Take. When the
            // wait is cancelled, Take throws OperationCanceledException and leaves before the
            // field is reset to null.
            this.waitCancellation = new CancellationTokenSource();
            var r = this.replies.Take(this.waitCancellation.Token);
            this.waitCancellation = null;
            RequestTxRx.trace.TraceEvent(TraceEventType.Information, 0, "WaitForRequestReply got {0} in {1}", r.ToDebugString(), r.ProxyClientTagName);
            return r;
        }
        public void CancelWait()
        {
            try
            {
                // This does nothing when no wait is in progress. Any exception from Cancel,
                // including ones thrown by registered callbacks, is only traced, so CancelWait
                // never throws.
                if (this.waitCancellation != null && !this.waitCancellation.IsCancellationRequested)
                {
                    this.waitCancellation.Cancel();
                }
            }
            catch (Exception ex)
            {
                RequestTxRx.trace.TraceEvent(TraceEventType.Information, 0, "CancelWait threw {0}", ex);
            }
        }
        public void Dispose()
        {
            // This guard makes repeated calls harmless. The queue is disposed before the reply
            // collection.
            if (this.disposed)
            {
                return;
            }
            this.SendRequestQueue.Dispose();
            this.replies.Dispose();
            this.disposed = true;
        }
    }
}
