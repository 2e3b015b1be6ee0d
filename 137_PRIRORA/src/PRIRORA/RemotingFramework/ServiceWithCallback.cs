/*
 * Provides a base for WCF services that push callbacks to subscribed clients. A client calls
 * SubscribeCallback, which stores that call's OperationContext in a shared client list, and
 * UnsubscribeCallback removes it. Derived classes call MakeAnnouncement with an action; the action
 * is queued on a named action queue and later run against each stored client's callback channel,
 * with clients whose callback fails dropped from the list. Dispose marks the service disposed,
 * then disposes the queue and the client list. The client list doubles as the lock that keeps
 * these steps from overlapping.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.UtilsLib;
using System.ServiceModel;
using RemotingFramework;

namespace PRIRORA.RemotingFramework
{
    // 각 파생 서비스 클래스는 하나의 TServiceCallback 클래스를 가진다
    // TServiceCallback 클래스는 제공하는 계약(Interface)을 가지고 있다
    public abstract class ServiceWithCallback<TServiceCallback> : KeepAliveService, ISubscribesServiceCallbacks, IDisposable
        where TServiceCallback : class
    {
        private readonly TraceSource traceSource;                           // 로그를 남길 TraceSource
        private readonly PcActionQueue actionQueue;               // 작업을 순서대로 처리하는 큐
        /// <summary>
        /// Also serves as the lock object, so adding, removing, announcing and disposing never
        /// touch the list at the same time.
        /// </summary>
        private readonly OperationContextList clients = new OperationContextList();       // 우리와 연결된 클라이언트들을 보관할 리스트
        /// <summary>
        /// Volatile so MakeAnnouncement on any thread sees the flag that Dispose sets without
        /// taking a lock.
        /// </summary>
        private volatile bool disposed;
        /// <summary>
        /// Both arguments must be non-null, and the name is reused as the action queue's name.
        /// </summary>
        protected ServiceWithCallback(string name,                                                 // 서비스 이름
            TraceSource traceSource)                                                 // 우리를 찍을 때 사용할 TraceSource
        {
            PriroraAssert.Assert(name != null, "name is null");
            PriroraAssert.Assert(traceSource != null, "traceSource is null");
            this.traceSource = traceSource;
            actionQueue =
                new PcActionQueue(name,                                  // queue name
                    traceSource,                            // traceSource
                    ThreadPriority.Normal);                 // thread priority
        }

        /// <summary>
        /// Must be called inside a service operation, because it stores OperationContext.Current of
        /// the calling client's session.
        /// </summary>
        private void AddClient()           // 클라이언트 리스트에 현재 OperationContext를 추가한다
        {
            lock (clients)
            {
                clients.Add(OperationContext.Current);
            }
        }

        private void RemoveClient()       // 클라이언트 리스트에서 현재 OperationContext를 제거한다
        {
            lock (clients)
            {
                clients.Remove(OperationContext.Current);
            }
        }

        /// <summary>
        /// Returns true once the announcement is queued, not once it has reached clients; it
        /// returns false after disposal or when queuing fails, and the failure is logged.
        /// </summary>
        protected bool MakeAnnouncement(Action<TServiceCallback> announcementAction)    // 외부에서 콜백함수를 호출할 수 있도록 하기 위한 함수
        {
            PriroraAssert.Assert(announcementAction != null, "announcementAction is null");
            // Fast exit after Dispose; a Dispose that races past this check surfaces as the
            // ObjectDisposedException caught below.
            if (disposed)
            {
                return false;
            }
            try
            {
                // The lambda runs later on the queue, so it sees the client list as it is at that
                // time, not as it is now.
                actionQueue.EnqueueTask(() => AnnounceToClients(announcementAction));
            }
            catch (ObjectDisposedException ode)
            {
                traceSource.TraceEvent(
                    TraceEventType.Warning,
                    0,
                    "{0} was disposed while queuing announcement task, so announcement will not take place: {1}.",
                    this,
                    ode.Message
                    );
                return false;
            }
            catch (InvalidOperationException ioe)
            {
                traceSource.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "{0} failed to queue announcement task: {1}.",
                    this,
                    ioe.Message
                    );
                return false;
            }
            return true;
        }

        /// <summary>
        /// Calls the action once per subscribed client with that client's callback channel, and
        /// collects every client whose call throws for removal.
        /// </summary>
        private void AnnounceToClients(Action<TServiceCallback> announcementAction)
        {
            PriroraAssert.Assert(announcementAction != null, "announcementAction is null");
            using (OperationContextList clientsToRemove = new OperationContextList())
            {
                // The lock is held while every callback runs, so subscribe and unsubscribe calls
                // wait until the whole pass ends.
                lock (clients)
                {
                    foreach (OperationContext clientContext in clients)
                    {
                        try
                        {
                            // With three clients where the second times out, the first and third
                            // still get the call and only the second is removed.
                            announcementAction(clientContext.GetCallbackChannel<TServiceCallback>());
                        }
                        catch (ObjectDisposedException)
                        {
                            traceSource.TraceEvent(
                                TraceEventType.Warning,
                                0,
                                "Client of {0} has been disposed.",
                                this
                                );
                            clientsToRemove.Add(clientContext);
                        }
                        catch (TimeoutException)
                        {
                            traceSource.TraceEvent(
                                TraceEventType.Warning,
                                0,
                                "Client of {0} has timed-out.",
                                this
                                );
                            clientsToRemove.Add(clientContext);
                        }
                        catch (CommunicationException e)
                        {
                            traceSource.TraceEvent(
                                TraceEventType.Warning,
                                0,
                                "Communication with client of {0} has terminated: {1}.",
                                this,
                                e.Message
                                );
                            clientsToRemove.Add(clientContext);
                        }
                        catch (Exception e)
                        {
                            traceSource.TraceEvent(
                                TraceEventType.Error,
                                0,
                                "Unexpected exception notifying client: {0}",
                                e.Message
                                );
                            // When unhandled exceptions are set to terminate the process, the
                            // exception leaves the queued task and this pass stops here; otherwise
                            // the client is dropped like the others.
                            if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                            {
                                throw;
                            }
                            clientsToRemove.Add(clientContext);
                        }
                    }
                    // Removal waits until the loop ends, so the list being walked is not changed
                    // during iteration.
                    foreach (OperationContext clientContext in clientsToRemove)
                    {
                        clients.Remove(clientContext);
                    }
                }
            }
        }

        // ISubscribesServiceCallbacks implementation

        void ISubscribesServiceCallbacks.SubscribeCallback()                // 클라이언트의 SubscribeCallback에서 호출됨
        {
            // Exceptions are logged rather than returned to the subscribing client, and the debug
            // name is cleared in the finally block either way.
            try
            {
                ThreadManager.AddAndSetDebugName("ServiceWithCallback.SubscribeCallback");
                AddClient();      // 연결된 클라이언트 리스트에 현재 OperationContext 추가
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    $"SubscribeCallback: Encountered exception {ex}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        void ISubscribesServiceCallbacks.UnsubscribeCallback()                // 클라이언트의 UnsubscribeCallback에서 호출됨
        {
            // Same pattern as SubscribeCallback: failures are only logged.
            try
            {
                ThreadManager.AddAndSetDebugName("ServiceWithCallback.UnsubscribeCallback");
                RemoveClient(); // 연결된 클라이언트 리스트에서 현재 OperationContext 제거
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    $"UnsubscribeCallback: Encountered exception {ex}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        // IDisposable implementation

        public void Dispose()                            // 디스포져
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // With disposing false nothing is released.
            if (disposing)
            {
                // Set first so that new MakeAnnouncement calls stop before the queue is disposed.
                disposed = true;
                ((PcDataQueue<Action>)this.actionQueue).Dispose();
                // Dispose clients to clean-up callback proxies.
                lock (clients)
                {
                    // Taken under the lock so it cannot overlap a running announcement pass or a
                    // subscribe or unsubscribe call.
                    clients.Dispose();
                }
            }
        }
    }
}
