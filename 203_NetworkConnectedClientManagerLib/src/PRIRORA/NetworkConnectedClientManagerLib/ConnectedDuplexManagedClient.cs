using System.ServiceModel;
using System.ServiceModel.Channels;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.NetworkConnectedClientManagerLib
{
    /// <summary>A connected client whose service calls back on the given callback object.</summary>
    public class ConnectedDuplexManagedClient<TService, TCallback> : ConnectedManagedClient<TService>
        where TService : class, IKeepAlive where TCallback : class
    {
        private readonly TCallback m_callback;

        public ConnectedDuplexManagedClient(TCallback callback, NetworkComponentType componentType, string serviceTypeName,
            bool asynchronous, params Binding[] bindings)
            : base(NetworkConnectionManager.Instance, componentType, serviceTypeName, asynchronous, bindings)
        {
            m_callback = callback;
        }

        protected override ChannelFactory<TService> CreateFactory(Binding binding, EndpointAddress address)
        {
            return new DuplexChannelFactory<TService>(new InstanceContext(m_callback), binding, address);
        }
    }
}
