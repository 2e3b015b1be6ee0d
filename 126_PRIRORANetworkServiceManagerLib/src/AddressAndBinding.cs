using System;
using System.ServiceModel.Channels;

namespace PRIRORA.NetworkServiceManagerLib
{
    /// <summary>One endpoint a managed service listens on: its address and the binding for it.</summary>
    public class AddressAndBinding
    {
        public AddressAndBinding(Uri address, Binding binding)
        {
            Address = address;
            Binding = binding;
        }

        public Uri Address { get; }

        public Binding Binding { get; }
    }
}
