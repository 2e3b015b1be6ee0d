using System;
using System.Diagnostics;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkConnectedClientManagerLib
{
    /// <summary>
    /// Runs code against a connected client's service: while connected, under the client's locks; a call
    /// that fails or finds no connection gives false (or the default value) and is traced.
    /// </summary>
    public class ManagedClientServiceAccessor<TService> : IAccessesService<TService> where TService : class, IKeepAlive
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ManagedClientServiceAccessor");
        private readonly ManagedClient<TService> m_managedClient;

        public ManagedClientServiceAccessor(ConnectedSimplexManagedClient<TService> managedClient)
            : this((ManagedClient<TService>)managedClient)
        {
        }

        protected ManagedClientServiceAccessor(ManagedClient<TService> managedClient)
        {
            m_managedClient = managedClient;
        }

        public bool AccessService(Action<TService> action)
        {
            return AccessService(service =>
            {
                action(service);
                return true;
            });
        }

        public TResult AccessService<TResult>(Func<TService, TResult> func)
        {
            try
            {
                lock (m_managedClient)
                {
                    if (m_managedClient.Connected())
                    {
                        lock (m_managedClient.ClientLock)
                        {
                            return func(m_managedClient.Client);
                        }
                    }
                }
                s_trace.TraceEvent(TraceEventType.Warning, 0, "AccessService: {0} is not connected", typeof(TService).Name);
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "AccessService: call on {0} failed: {1}", typeof(TService).Name, e);
            }
            return default(TResult);
        }
    }

    public class ManagedClientServiceAccessor<TService, TCallback> : ManagedClientServiceAccessor<TService>
        where TService : class, IKeepAlive where TCallback : class
    {
        public ManagedClientServiceAccessor(ConnectedDuplexManagedClient<TService, TCallback> managedClient)
            : base(managedClient)
        {
        }
    }
}
