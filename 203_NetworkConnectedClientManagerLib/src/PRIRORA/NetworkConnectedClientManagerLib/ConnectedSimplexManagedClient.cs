using System.ServiceModel;
using System.ServiceModel.Channels;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.NetworkConnectedClientManagerLib
{
    public class ConnectedSimplexManagedClient<TService> : ConnectedManagedClient<TService> where TService : class, IKeepAlive
    {
        public ConnectedSimplexManagedClient(NetworkComponentType componentType, string serviceTypeName, bool asynchronous, params Binding[] bindings)
            : this(NetworkConnectionManager.Instance, componentType, serviceTypeName, asynchronous, bindings)
        {
        }

        internal ConnectedSimplexManagedClient(NetworkConnectionManager connectionManager, NetworkComponentType componentType,
            string serviceTypeName, bool asynchronous, params Binding[] bindings)
            : base(connectionManager, componentType, serviceTypeName, asynchronous, bindings)
        {
        }

        protected override ChannelFactory<TService> CreateFactory(Binding binding, EndpointAddress address)
        {
            return new ChannelFactory<TService>(binding, address);
        }
    }
}
