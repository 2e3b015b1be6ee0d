using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// The bindings the programs' services and clients share: TCP between machines and named pipes on one
    /// machine, without transport security (the console network is closed); the large-message ones lift the
    /// size limits for bulk data.
    /// </summary>
    public static class DefaultBindings
    {
        public static Binding MakeDefaultTcpBinding()
        {
            return new NetTcpBinding(SecurityMode.None);
        }

        public static Binding MakeDefaultNetPipeBinding()
        {
            return new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
        }

        /// <summary>The pipe between the sync card's program and the sync card service on the same machine.</summary>
        public static Binding MakeSyncCardNetPipeBinding()
        {
            return MakeDefaultNetPipeBinding();
        }

        public static Binding MakeLargeMessageTcpBinding()
        {
            var binding = new NetTcpBinding(SecurityMode.None);
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MaxBufferSize = int.MaxValue;
            binding.MaxBufferPoolSize = int.MaxValue;
            binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
            return binding;
        }

        public static Binding MakeLargeMessageNetPipeBinding()
        {
            var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MaxBufferSize = int.MaxValue;
            binding.MaxBufferPoolSize = int.MaxValue;
            binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
            return binding;
        }

        /// <summary>The large-message pipe and TCP bindings, for a service reached on this machine and from others.</summary>
        public static Binding[] GetLargeMessageServiceBindings()
        {
            return new[] { MakeLargeMessageNetPipeBinding(), MakeLargeMessageTcpBinding() };
        }
    }
}
