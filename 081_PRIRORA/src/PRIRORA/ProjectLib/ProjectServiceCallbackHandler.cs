/*
 * Implements the client side of the project service callback contract, through which the server
 * asks the client to run work requests, pings it and polls its processing status. A shared Status,
 * guarded by its own lock, becomes Busy when a request is accepted and Idle when it finishes or
 * when the connection becomes available again. Accepted requests run on a below-normal-priority
 * action queue; a request arriving while Busy is not executed, and its reply is queued straight
 * back. Subclasses supply the transport through ConnectToService, DisconnectFromService and
 * SendRequestReplyToServer, and report connection changes through
 * CallConnectionAvailabilityChanged.
 */
using System;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ProjectLib
{
    public abstract class ProjectServiceCallbackHandler : KeepAliveService, IProjectServiceCallback
    {
        /// <summary>
        /// Queue that runs request execution and replies off the calling thread.
        /// </summary>
        private readonly PcActionQueue m_workQ;
        /// <summary>
        /// Read by the server through GetProcessingStatus and written on accept, finish and
        /// reconnect.
        /// </summary>
        private readonly Status m_status;

        /// <summary>
        /// Invoked by CallConnectionAvailabilityChanged with the new availability; left null when
        /// nobody assigns it.
        /// </summary>
        public ServerAvailabilityChanged ServerConnectionAvailabilityChanged;

        protected static readonly SeverityTraceSource Trace =
            new SeverityTraceSource("ProjectServiceCallbackHandler", System.Diagnostics.SourceLevels.Error);

        protected ProjectServiceCallbackHandler(Client projectClient)
        {
            ProjectClient = projectClient;
            m_workQ = new PcActionQueue("Project Service Callback Q", Trace, ThreadPriority.BelowNormal);
            m_status = new Status();
        }

        private Status ProcStatus { get { return m_status; } }

        protected Client ProjectClient { get; private set; }

        void IProjectServiceCallback.ExecuteWorkRequest(ClientWorkRequest cwr)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ProjectServiceCallbackHandler.ExecuteWorkRequest");

                // While Busy, a new request is not run; the server still receives a reply for it.
                if (ProcStatus.GetStatus() != ProcessingStatus.Busy)
                {
                    ProcStatus.SetStatus(ProcessingStatus.Busy);
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, 
                        "ExecuteWorkRequest called, setting status to Busy");
                    m_workQ.EnqueueTask(() => ExecuteRequest(cwr));
                }
                else
                {
                    try
                    {
                        Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, 
                            "ExecuteWorkRequest Cannot execute the request, there is a request already executing!");
                        // The reply carries the request as received, because Execute never ran on
                        // it.
                        m_workQ.EnqueueTask(() => SendRequestReplyToServer(cwr));
                    }
                    catch (Exception e)
                    {
                        Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, 
                            "ExecuteWorkRequest failed to return a reply: {0}", e);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, 
                    string.Format("ExecuteWorkRequest: Failed with {0}", e));
                // Rethrown only when ProcessUtil.UnhandledExceptionsTerminateProcess is true;
                // otherwise the failure is only logged.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        void IProjectServiceCallback.PingClient(string test)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ProjectServiceCallbackHandler.PingClient");

                Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, 
                    "PingClient for {0} with {1}", ProjectClient, test);
            }
            catch (Exception e)
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, 
                    string.Format("PingClient: Failed with {0}", e));
                if (ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// A simple way to get the status of the connected node.  This way the client can determine the state
        ///  of the client.  For example, it can determine if a client is properly closed or not, because
        ///  the status would be 'Busy'
        /// </summary>
        /// <returns>Current status</returns>
        ProcessingStatus IProjectServiceCallback.GetProcessingStatus()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ProjectServiceCallbackHandler.GetProcessingStatus");
              
                return ProcStatus.GetStatus();
            }
            catch (Exception e)
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, string.Format("GetProcessingStatus: Failed with {0}", e));
                if (ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }

            // Reached only when the try throws and the exception is not rethrown, so a failed
            // query reports Idle.
            return ProcessingStatus.Idle;
        }

        /// <summary>
        /// Runs on the work queue thread after ExecuteWorkRequest has set Busy.
        /// </summary>
        private void ExecuteRequest(ClientWorkRequest workRequest)
        {
            // If Execute throws, FinishExecution is skipped and the status stays Busy until a reconnect
            // sets Idle.
            workRequest.Execute(ProjectClient);

            // FinishExecution sets Idle before sending the reply, so a server that polls after
            // receiving the reply sees Idle.
            FinishExecution(workRequest);
        }

        public abstract void DisconnectFromService();
        public abstract void ConnectToService();
        protected abstract void SendRequestReplyToServer(ClientWorkRequest workRequest);

        /// <summary>
        /// A true state resets the status to Idle, clearing a Busy left behind by a request whose
        /// Execute threw; a false state leaves the status unchanged. Exceptions from subscribers
        /// are logged and swallowed.
        /// </summary>
        protected void CallConnectionAvailabilityChanged(bool state)
        {
            try
            {
                if (state)
                {
                    ProcStatus.SetStatus(ProcessingStatus.Idle);
                }

                ServerConnectionAvailabilityChanged?.Invoke(state);
            }
            catch (Exception e)
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "CallConnectionAvailabilityChanged threw: {0}", e);
            }
        }

        private void FinishExecution(ClientWorkRequest workRequest)
        {
            try
            {
                // Execution has finished, the request is no longer Busy
                ProcStatus.SetStatus(ProcessingStatus.Idle);
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "FinishExecution for {0}, setting status to Idle", ProjectClient);
                SendRequestReplyToServer(workRequest);
            }
            catch (Exception e)
            {
                // If setting Idle or sending the reply fails, the error is logged and the client
                // is told to switch to Browser command mode.
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                    "SendRequestReplyToServer: exception {0}", e);
                ((IProjectClient)ProjectClient).NotifyCommandModeChange(CommandMode.Browser);
            }
        }

        #region GetProcessingStatus

        /// <summary>
        /// Until SetStatus is first called, GetStatus returns the default value of
        /// ProcessingStatus.
        /// </summary>
        private class Status
        {
            private readonly object m_statusLock = new object();
            private ProcessingStatus m_processingStatus;

            public Status() { }

            public void SetStatus(ProcessingStatus status)
            {
                lock (m_statusLock) m_processingStatus = status;
            }

            public ProcessingStatus GetStatus()
            {
                lock (m_statusLock) return m_processingStatus;
            }
        }

        #endregion
    }
}
