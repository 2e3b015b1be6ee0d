/*
 * Receives callbacks from the assigner service and routes each one to the right consumer. Display
 * messages go to the ISupportsAssignerClient on a background task. Batches go to it directly.
 * Direct data goes to at most one handler per data type, added earlier through
 * RegisterDirectDataHandler. Resynchronise requests go to the AssignerClient. The assigner and
 * client are fixed at construction, and a null assigner turns the display and batch callbacks into
 * no-ops.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using PRIRORA.AssignerInterface;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.DirectData;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo
{
    /// <summary>
    /// WCF delivers these callbacks one at a time and on the synchronization context captured when
    /// the channel was set up. A slow callback therefore delays every later one, which is why the
    /// display callbacks hand their work to the thread pool.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = true, ConcurrencyMode = ConcurrencyMode.Single)]
    public class AssignerServiceCallbackHandler : KeepAliveService, IAssignerServiceCallback
    {
        private static readonly SeverityTraceSource sevSource = new SeverityTraceSource("AssignerServiceCallbackHandler");

        /// <summary>
        /// The value AssignerServiceCallbackVersion reports, identifying which revision of the
        /// callback contract this handler implements.
        /// </summary>
        private const int AssignerServiceCallbackLatestVersion = 4;

        private readonly ISupportsAssignerClient mAssigner;
        private readonly AssignerClient mClient;

        /// <summary>
        /// Holds at most one handler per data type. Every read and write locks the dictionary
        /// itself, because registration and dispatch can run on different threads.
        /// </summary>
        private readonly Dictionary<DirectDataType, Action<DirectDataEventArgs>> mDirectDataHandlers =
            new Dictionary<DirectDataType, Action<DirectDataEventArgs>>();

        public AssignerServiceCallbackHandler(ISupportsAssignerClient assigner, AssignerClient client)
        {
            mAssigner = assigner;
            mClient = client;
        }

        #region IAssignerServiceCallback Members

        public int AssignerServiceCallbackVersion()
        {
            return AssignerServiceCallbackLatestVersion;
        }

        public void ReturnMessage(string mess)
        {
            sevSource.TraceEvent(TraceEventType.Information, 0, "got message \"{0}\"", mess);
        }
        public void ReturnProxyDisplayMessage(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation,
                                              int functionHandle, MsgEventArgs e)
        {
            try
            {
                if (mAssigner != null)
                {
                    // The callback returns without waiting for the injection to finish. Nothing
                    // observes the task, so the inner catch is the only place its failures get
                    // logged. The outer catch only sees failures to start the task.
                    Task.Run(() =>
                    {
                        try
                        {
                            ThreadManager.AddAndSetDebugName("ReturnProxyDisplayMessage");
                            mAssigner.InjectProxyDisplayMessage(clientsIdeaOfServerLocation, functionHandle, e);
                        }
                        catch (Exception reason)
                        {
                            sevSource.TraceEvent(TraceEventType.Error, 0, "ReturnProxyDisplayMessage: {0}", reason);
                        }
                        finally
                        {
                            ThreadManager.ClearDebugName();
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                sevSource.TraceEvent(TraceEventType.Error, 0, "ReturnProxyDisplayMessage failed with {0}", ex);
            }
        }
        public void ReturnProxyAllDisplayMessage(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation,
                                                 int functionHandle, MsgEventArgs e)
        {
            try
            {
                if (mAssigner != null)
                {
                    Task.Run(() =>
                    {
                        try
                        {
                            ThreadManager.AddAndSetDebugName("ReturnProxyAllDisplayMessage");
                            mAssigner.InjectProxyAllDisplayMessage(clientsIdeaOfServerLocation, functionHandle, e);
                        }
                        catch (Exception reason)
                        {
                            sevSource.TraceEvent(TraceEventType.Error, 0, "ReturnProxyAllDisplayMessage: {0}", reason);
                        }
                        finally
                        {
                            ThreadManager.ClearDebugName();
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                sevSource.TraceEvent(TraceEventType.Error, 0, "ReturnProxyAllDisplayMessage failed with {0}", ex);
            }
        }

        public void ReturnBatch(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation, AssignerBatchSend batch)
        {
            // Unlike the display callbacks, the batch is handled synchronously on the callback
            // thread.
            mAssigner?.HandleBatchDisplay(serverInstanceId, clientsIdeaOfServerLocation, batch);
        }

        public void ReturnDirectData(DirectDataType type, DirectDataEventArgs e)
        {
            try
            {
                sevSource.TraceEvent(TraceEventType.Information, 0, "ReturnDirectData (client {0}) called with data type {1}",
                                     mClient.Name, type);

                // The handler runs while the lock is held. A registration from another thread
                // therefore waits until the handler returns. If the handler throws, the outer
                // catch logs the exception.
                lock (mDirectDataHandlers)
                {
                    // A type with no registered handler is dropped after the information trace
                    // above.
                    if (mDirectDataHandlers.TryGetValue(type, out var handler))
                    {
                        handler(e);
                    }
                }
            }
            catch (Exception ex)
            {
                sevSource.TraceEvent(TraceEventType.Error, 0, "ReturnDirectData failed with {0}", ex);
            }
        }
        public void RegisterDirectDataHandler(DirectDataType type, Action<DirectDataEventArgs> handler)
        {
            lock (mDirectDataHandlers)
            {
                // A second registration for the same type throws instead of replacing the first
                // one. Nothing here removes a handler, so the first one stays for this object's
                // lifetime.
                if (mDirectDataHandlers.ContainsKey(type))
                {
                    throw new InvalidOperationException("An action for this type is already reigstered.");
                }

                mDirectDataHandlers[type] = handler;
            }
        }

        /// <summary>
        /// The instance id and location are ignored; only the client is asked to resynchronise.
        /// </summary>
        public void PleaseResynchronise(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation)
        {
            mClient.RequestResynchronise();
        }
        #endregion
    }
}
