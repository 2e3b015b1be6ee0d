using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;

namespace PRIRORA.NetworkConnectedClientManagerLib
{
    /// <summary>
    /// A WCF proxy (Client) to one endpoint of a service, opened with the client's binding for the endpoint's
    /// scheme. Callers lock the client object to keep a Connected() check and their calls together, and
    /// ClientLock around each call on the proxy; the channel is swapped only under the lock on the client.
    /// </summary>
    public abstract class ManagedClient<TService> where TService : class, IKeepAlive
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ManagedClient", SourceLevels.Information);

        protected readonly Binding[] m_bindings;
        protected readonly bool m_asynchronous;
        private ChannelFactory<TService> m_factory;
        private TService m_client;
        private Uri m_endpoint;

        /// <param name="asynchronous">False: the first attempt to connect runs on the caller's thread.</param>
        protected ManagedClient(bool asynchronous, Binding[] bindings)
        {
            m_asynchronous = asynchronous;
            m_bindings = bindings;
        }

        public object ClientLock { get; } = new object();

        /// <summary>The proxy to the service, while connected.</summary>
        public TService Client => m_client;

        /// <summary>An endpoint behaviour put on the client before it opens (e.g. ProtoBufBehaviourReplacer).</summary>
        public IEndpointBehavior BehaviorReplacer { get; set; }

        /// <summary>Current while the channel opens, so that its callbacks are dispatched there.</summary>
        public SynchronizationContext SynchronizationContextForClient { get; set; }

        /// <summary>The endpoint connected to, or an empty string.</summary>
        public string CurrentEndpoint => m_endpoint?.ToString() ?? string.Empty;

        /// <summary>Whether the endpoint connected to is on this machine.</summary>
        public bool LocalUri => NetworkConnectionManager.IsLocalEndpoint(m_endpoint);

        protected Uri Endpoint => m_endpoint;

        public bool Connected()
        {
            TService client = m_client;
            return client != null && ((ICommunicationObject)client).State == CommunicationState.Opened;
        }

        public void Show(string preamble)
        {
            Console.WriteLine("{0}{1} {2} {3}", preamble, typeof(TService).Name, Connected() ? "connected to" : "not connected",
                m_endpoint?.ToString() ?? "");
        }

        protected abstract ChannelFactory<TService> CreateFactory(Binding binding, EndpointAddress address);

        /// <summary>Opens a channel to the endpoint; false (and traced) when that fails.</summary>
        protected bool Open(Uri endpoint)
        {
            Binding binding = m_bindings.FirstOrDefault(b => b.Scheme == endpoint.Scheme);
            if (binding == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Open: no binding for {0}", endpoint);
                return false;
            }

            ChannelFactory<TService> factory = null;
            SynchronizationContext original = SynchronizationContext.Current;
            try
            {
                if (SynchronizationContextForClient != null)
                {
                    SynchronizationContext.SetSynchronizationContext(SynchronizationContextForClient);
                }
                factory = CreateFactory(binding, new EndpointAddress(endpoint));
                if (BehaviorReplacer != null)
                {
                    factory.Endpoint.Behaviors.Add(BehaviorReplacer);
                }
                TService client = factory.CreateChannel();
                ((ICommunicationObject)client).Open();
                lock (this)
                {
                    m_factory = factory;
                    m_client = client;
                    m_endpoint = endpoint;
                }
                s_trace.TraceEvent(TraceEventType.Information, 0, "Open: {0} connected to {1}", typeof(TService).Name, endpoint);
                return true;
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Open: {0} cannot connect to {1}: {2}", typeof(TService).Name, endpoint, e.Message);
                factory?.Abort();
                return false;
            }
            finally
            {
                if (SynchronizationContextForClient != null)
                {
                    SynchronizationContext.SetSynchronizationContext(original);
                }
            }
        }

        /// <summary>Closes the channel (aborts it when it cannot close).</summary>
        protected void CloseChannel()
        {
            TService client;
            ChannelFactory<TService> factory;
            lock (this)
            {
                client = m_client;
                factory = m_factory;
                m_client = null;
                m_factory = null;
                m_endpoint = null;
            }
            if (factory == null)
            {
                return;
            }
            try
            {
                if (((ICommunicationObject)client).State == CommunicationState.Opened)
                {
                    ((ICommunicationObject)client).Close();
                }
                factory.Close();
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "CloseChannel: {0}", e.Message);
            }
            ((ICommunicationObject)client).Abort();
            factory.Abort();
        }
    }
}
