/*
 * Two generic base classes connect to a remote service, one registering a callback implementation
 * and one without a callback. ConnectToService must run once before AccessService does anything:
 * it creates a PcActionQueue named from the context, obtains the service accessor from
 * ServiceConnector, and then calls the OnConnectedToService hook. Before that, AccessService
 * returns false; afterwards it queues the accessor and returns true, which means the call was
 * queued, not that it finished. A second connect throws InvalidOperationException.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.RemotingFramework;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.UtilsLib;

namespace PRIRORA.Routing.ViewModels
{
    public class ServiceClient<TService, TServiceCallback>
            where TService : class, ISubscribesServiceCallbacks, IKeepAlive
            where TServiceCallback : class
    {
        private readonly TraceSource _trace;
        private IAccessesService<TService> _accessService;
        private PcActionQueue _actionQueue;

        public ServiceClient(TraceSource trace)
        {
            _trace = trace;
        }

        protected TraceSource Trace { get { return _trace; } }

        /// <summary>
        /// Ready means an accessor has been obtained; the queue is always created before the
        /// accessor, so a ready client always has a queue.
        /// </summary>
        protected internal bool ServiceIsReady { get { return _accessService != null; } }
        protected internal bool AccessService(Action<TService> accessor)
        {
            PriroraAssert.Assert(accessor != null, "accessor is null");
            if (!ServiceIsReady)
            {
                return false;
            }
            // The accessor runs later on the queue's thread; the null-conditional skips the call
            // if the accessor is null when the task runs.
            _actionQueue.EnqueueTask(() => _accessService?.AccessService(accessor));
            return true;
        }

        protected internal void ConnectToService<TServiceCallbackImplementation>(
            TServiceCallbackImplementation serviceCallback,
            ServiceClientContext serviceClientContext)
            where TServiceCallbackImplementation : ServiceCallback<TService>, TServiceCallback
        {
            if (ServiceIsReady)
            {
                throw new InvalidOperationException("Already connected to service.");
            }
            var contextString = serviceClientContext.ToString();
            _actionQueue = new PcActionQueue(contextString, Trace, ThreadPriority.Normal);
            _accessService = RemotingFramework.ServiceConnector.ConfigureConnectionToRemoteService<TService, TServiceCallback, TServiceCallbackImplementation>(serviceCallback);
            // Called after _accessService is assigned, so overrides can already call
            // AccessService.
            OnConnectedToService();
        }

        protected virtual void OnConnectedToService()
        {
        }

    }

    public class ServiceClient<TService> 
        where TService : class, IKeepAlive
    {
        private readonly TraceSource _trace;
        private IAccessesService<TService> _accessService;
        private PcActionQueue _actionQueue;

        public ServiceClient(TraceSource trace)
        {
            _trace = trace;
        }

        protected TraceSource Trace { get { return _trace; } }

        protected internal bool ServiceIsReady { get { return _accessService != null; } }
        
        /// <summary>
        /// Unlike the callback variant, there is no null check on accessor here.
        /// </summary>
        protected internal bool AccessService(Action<TService> accessor)
        {
            if (!ServiceIsReady)
            {
                return false;
            }
            _actionQueue.EnqueueTask(() => _accessService?.AccessService(accessor));
            return true;
        }

        protected internal void ConnectToService(ServiceClientContext serviceClientContext)
        {
            if (ServiceIsReady)
            {
                throw new InvalidOperationException("Already connected to service.");
            }
            var contextString = serviceClientContext.ToString();
            _actionQueue = new PcActionQueue(contextString, Trace, ThreadPriority.Normal);
            _accessService = RemotingFramework.ServiceConnector.ConfigureConnectionToRemoteService<TService>();
            OnConnectedToService();
            // Only this variant writes a verbose trace entry on connect.
            Trace.TraceEvent(TraceEventType.Verbose, 0, "Connected to service.");
        }

        protected virtual void OnConnectedToService()
        {
        }
    }
}
