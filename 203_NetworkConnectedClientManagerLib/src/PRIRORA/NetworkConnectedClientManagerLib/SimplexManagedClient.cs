using System;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.NetworkConnectedClientManagerLib
{
    /// <summary>A proxy to the service at a given endpoint, opened once: at construction, or in the background when asynchronous.</summary>
    public class SimplexManagedClient<TService> : ManagedClient<TService> where TService : class, IKeepAlive
    {
        public SimplexManagedClient(Uri endpoint, bool asynchronous, params Binding[] bindings)
            : base(asynchronous, bindings)
        {
            if (asynchronous)
            {
                ThreadPool.QueueUserWorkItem(state => Open(endpoint));
            }
            else
            {
                Open(endpoint);
            }
        }

        /// <summary>Whether the channel is open.</summary>
        public bool ConnectedOk => Connected();

        public void Close()
        {
            CloseChannel();
        }

        protected override ChannelFactory<TService> CreateFactory(Binding binding, EndpointAddress address)
        {
            return new ChannelFactory<TService>(binding, address);
        }
    }
}
