/*
 * Base for one connection to a remote client that runs work requests one at a time. ProcessRequest
 * sends a request through ExecuteWorkRequest and polls GetClientProcessingStatus until the client
 * stops reporting Busy. It then waits on the shared RequestTxRx for the reply and turns errors,
 * cancels and lost comms into exceptions. The ProcessingRequest flag and CurrentRequest on TxRx,
 * guarded by TxRx.Lock, are the shared state: SendRequest sets them, CancelAnyCurrentRequest
 * clears the flag, and CheckResult reads it. Subclasses supply the transport and must assign TxRx
 * before any member that goes through it is used.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using PRIRORA.Severity;

namespace PRIRORA.ProjectLib {
    public abstract class ProxyClient : IDisposable {
        /// <summary>
        /// Milliseconds slept between busy polls in ProcessRequest.
        /// </summary>
        private const int retryTaskStatusDelay = 20;

        protected static readonly SeverityTraceSource Trace = new SeverityTraceSource("ProxyClient", SourceLevels.Error);

        private RequestTxRx requestTxRx;
        private ProxyClientDetails clientDetails;
        private Guid uniqueId;

        protected ProxyClient(ProxyClientDetails details, Guid uniqueId) {
            Details = details;
            UniqueId = uniqueId;
        }

        public abstract bool CommsReady { get; }

        /// <summary>
        /// Assigned only by subclasses; the constructor leaves it null.
        /// </summary>
        protected RequestTxRx TxRx { get => requestTxRx; set => requestTxRx = value; }
        public ProxyClientDetails Details { get => clientDetails; private set => clientDetails = value; }
        public Guid UniqueId { get => uniqueId; private set => uniqueId = value; }

        public bool InSyncWithLoadedData {
            get => TxRx.InSyncWithLoadedData;
            set => TxRx.InSyncWithLoadedData = value;
        }


        public bool DisabledForServerCommands {
            get => TxRx.IsDisabled;
            set => TxRx.IsDisabled = value;
        }

        public abstract ProxyClient Clone();

        public void ReceiveRequestReply(ClientWorkRequest reply) { TxRx.ReceiveRequestReply(reply); }

        /// <summary>
        /// Sends, polls until not Busy, waits for the reply, then checks it. The finally clears
        /// ProcessingRequest only when this request is the current one, so a failure releases the
        /// busy flag but a rejection because another request was running leaves it set.
        /// </summary>
        public void ProcessRequest(ClientWorkRequest workRequest) {
            try {
                var startTickCount = Environment.TickCount;
                SendRequest(workRequest);

                var retryCount = 0;
                // There is no retry limit: the loop runs as long as the subclass reports Busy,
                // sleeping about 20 ms per pass, so 50 passes take roughly one second.
                while (GetClientProcessingStatus(workRequest) == ProcessingStatus.Busy) {
                    Trace.TraceEvent(TraceEventType.Verbose, 0,
                        "ProcessRequest: waiting for result for \"{0}\"", workRequest.Description);
                    Thread.Sleep(retryTaskStatusDelay);
                    retryCount++;
                }

                Trace.TraceEvent(TraceEventType.Information, 0,
                    "ProcessRequest polled {0} times (total {1}ms) for a non-busy status for \"{2}\"",
                    retryCount, Environment.TickCount - startTickCount, workRequest.Description);
                WaitForReply(workRequest);
                CheckResult(workRequest);

            }
            catch (Exception e) {
                Trace.TraceEvent(TraceEventType.Warning, 0,
                    "ProcessRequest: processing \"{0}\" threw {1}", workRequest.Description, e);
                throw;
            }
            finally {
                if (ReferenceEquals(TxRx.CurrentRequest, workRequest))
                    TxRx.ProcessingRequest = false;
            }
        }

        private void SendRequest(ClientWorkRequest request) {
            lock (TxRx.Lock) {
                // The check and the claim happen under the same lock, so two callers cannot both
                // take the client.
                if (TxRx.ProcessingRequest) {
                    request.StatusString = "Showfile system is busy.";
                    throw new InvalidOperationException("WorkElement request already in process.");
                }

                try {
                    // Set before sending, so if ExecuteWorkRequest throws, CurrentRequest already
                    // matches and the finally in ProcessRequest releases the flag.
                    TxRx.ProcessingRequest = true;
                    TxRx.CurrentRequest = request;
                    Trace.TraceEvent(TraceEventType.Information, 0,
                        "ProcessRequest: sending {0}", request.Description);
                    ExecuteWorkRequest(request);
                }
                catch (Exception e) {
                    request.StatusString = "Network connection failed whilst executing a showfile command.";
                    Trace.TraceEvent(TraceEventType.Warning, 0,
                        "ProcessRequest threw: {0}", e);
                    throw;
                }
            }
        }

        protected abstract void ExecuteWorkRequest(ClientWorkRequest request);

        protected abstract ProcessingStatus GetClientProcessingStatus(ClientWorkRequest request);

        private void WaitForReply(ClientWorkRequest request) {
            try {
                var reply = TxRx.WaitForRequestReply();
                // A reply carrying a different request id is rejected; this exception is also
                // caught by the general handler below, which replaces the StatusString with the
                // timeout text.
                if (reply.RequestId != request.RequestId) {
                    request.StatusString = "Communication error whilst executing a command.";
                    Trace.TraceEvent(TraceEventType.Warning, 0,
                        "ProcessRequest got unknown request reply {0}", reply);
                    throw new InvalidOperationException("Incorrect reply received for request");
                }

                request.UpdateResult(reply.OutputData, reply.Status, reply.StatusString, reply.ExceptionDetailsString);
            }
            catch (OperationCanceledException oce) {
                request.UpdateResult(new System.Collections.Generic.List<WorkElementData>(),
                    RequestStatus.ExecutedWithError, "System cancel of command.", oce.Message);
                throw;
            }
            catch (Exception e) {
                TxRx.CurrentRequest.StatusString = "System timeout whilst executing a showfile command.";
                Trace.TraceEvent(TraceEventType.Error, 0,
                    "ProcessRequest Exception: {0}", e);
                throw;
            }
        }

        private void CheckResult(ClientWorkRequest request) {
            lock (TxRx.Lock) {
                // Checks run in order: lost comms first, then an external cancel, which forces
                // ExecutedWithError so the last check throws with the cancel message.
                if (!CommsReady) {
                    request.UpdateResult(new System.Collections.Generic.List<WorkElementData>(),
                        RequestStatus.ExecutedWithError, "System communication shutdown.", "");
                    throw new CommunicationException("Could not get a reply: Comms shut down.");
                }

                // A cleared flag is read as an outside cancel, which is the state
                // CancelAnyCurrentRequest leaves when it runs during the wait.
                if (!TxRx.ProcessingRequest) {
                    request.UpdateResult(new System.Collections.Generic.List<WorkElementData>(),
                        RequestStatus.ExecutedWithError, "External cancel of command.", "");
                }
                // A reply that left the status Pending counts as a failed execution.
                if (request.Status == RequestStatus.Pending) {
                    Trace.TraceEvent(TraceEventType.Error, 0,
                        "ProcessRequest: Client failed to execute the request properly");
                    throw new InvalidOperationException("Client request failed: Client could not complete the request");
                }

                if (request.Status == RequestStatus.ExecutedWithError) {
                    Trace.TraceEvent(TraceEventType.Error, 0,
                        "ProcessRequest: Client error: {0}", request.ExceptionDetailsString);
                    throw new InvalidOperationException("Client request failed: " + request.StatusString);
                }
            }
        }

        public void CancelAnyCurrentRequest() {
            lock (TxRx.Lock) {
                // Clearing the flag is what CheckResult later reads as an external cancel;
                // CancelWait is called even when no request is running.
                if (TxRx.ProcessingRequest)
                    TxRx.ProcessingRequest = false;
                TxRx.CancelWait();
            }
        }

        public override string ToString() {
            return string.Format("{0} Comms={1} Synced={2} GUID={3} CmdDisabled={4}", Details, CommsReady,
                InSyncWithLoadedData, UniqueId, DisabledForServerCommands);
        }

        /// <summary>
        /// Disposes the shared TxRx, after which no member that goes through TxRx should be used.
        /// </summary>
        public void Dispose() { TxRx.Dispose(); }
    }
}
