using System;

namespace PRIRORA.IONet.Groups
{
    /// <summary>Tells that the host at <see cref="Address"/> was put in a group.</summary>
    public class DomainGroupingEventArgs : EventArgs
    {
        public DomainGroupingEventArgs(Address address)
        {
            Address = address;
        }

        public Address Address { get; }
    }
}
