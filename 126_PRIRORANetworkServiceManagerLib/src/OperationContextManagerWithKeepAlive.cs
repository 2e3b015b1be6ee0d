using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.NetworkServiceManagerLib
{
    /// <summary>
    /// The operation contexts of a service's subscribers, by key, through which the service reaches each
    /// subscriber's callback channel. A context whose channel has closed or faulted is dropped when it is
    /// next looked up. Made without a timeout, the contexts stay until replaced or dropped.
    /// </summary>
    public class OperationContextManagerWithKeepAlive<TKey, TCallback> where TCallback : class, IKeepAlive
    {
        private readonly Dictionary<TKey, OperationContext> m_contexts = new Dictionary<TKey, OperationContext>();
        private readonly Timer m_keepAliveTimer;

        public OperationContextManagerWithKeepAlive()
        {
        }

        /// <summary>
        /// Made with the session timeout of the subscribers' channels: each stored subscriber then gets
        /// a one-way keep-alive call every half timeout, so an idle session does not time out.
        /// </summary>
        public OperationContextManagerWithKeepAlive(TimeSpan keepAliveTimeout)
        {
            TimeSpan period = TimeSpan.FromTicks(keepAliveTimeout.Ticks / 2);
            m_keepAliveTimer = new Timer(_ => SendKeepAlives(), null, period, period);
        }

        /// <summary>Stores a context under the key, in place of any before.</summary>
        public void StoreOperationContext(TKey key, OperationContext context)
        {
            if (context == null)
            {
                return;
            }
            lock (m_contexts)
            {
                m_contexts[key] = context;
            }
        }

        public void RemoveOperationContext(TKey key)
        {
            lock (m_contexts)
            {
                m_contexts.Remove(key);
            }
        }

        private void SendKeepAlives()
        {
            foreach (KeyValuePair<TKey, OperationContext> pair in GetOperationContexts())
            {
                try
                {
                    GetCallbackChannel(pair.Key)?.OneWayKeepAlive("KeepAlive");
                }
                catch (Exception)
                {
                    // A subscriber that cannot be reached is dropped.
                    RemoveOperationContext(pair.Key);
                }
            }
        }

        /// <summary>Stores the context of the service call now running under the key, in place of any before.</summary>
        public void StoreCurrentOperationContext(TKey key)
        {
            OperationContext context = OperationContext.Current;
            if (context == null)
            {
                return;
            }
            lock (m_contexts)
            {
                m_contexts[key] = context;
            }
        }

        /// <summary>A copy of the stored contexts.</summary>
        public List<KeyValuePair<TKey, OperationContext>> GetOperationContexts()
        {
            lock (m_contexts)
            {
                return m_contexts.ToList();
            }
        }

        /// <summary>The callback channel of the subscriber under the key, or null when none is stored or its channel is gone.</summary>
        public TCallback GetCallbackChannel(TKey key)
        {
            lock (m_contexts)
            {
                if (!m_contexts.TryGetValue(key, out OperationContext context))
                {
                    return null;
                }
                CommunicationState state = context.Channel.State;
                if (state == CommunicationState.Closed || state == CommunicationState.Faulted)
                {
                    m_contexts.Remove(key);
                    return null;
                }
                return context.GetCallbackChannel<TCallback>();
            }
        }

        public void Show(string preamble)
        {
            foreach (KeyValuePair<TKey, OperationContext> pair in GetOperationContexts())
            {
                Console.WriteLine($"{preamble}Key [{pair.Key}] session {pair.Value.SessionId} channel {pair.Value.Channel.State}");
            }
        }
    }
}
