using System;

namespace PRIRORA.IONet
{
    /// <summary>
    /// Tells of an item being registered on or deregistered from the network.
    /// </summary>
    public class RegistrationEventArgs<T> : EventArgs
    {
        public RegistrationEventArgs(T item)
        {
            Item = item;
        }

        public T Item { get; }
    }

    /// <summary>
    /// Tells that the network status of an item changed.
    /// </summary>
    public class NetworkStatusEventArgs<T> : EventArgs
    {
        public NetworkStatusEventArgs(T id, NetworkStatus oldStatus, NetworkStatus newStatus)
        {
            Id = id;
            OldStatus = oldStatus;
            NewStatus = newStatus;
        }

        /// <summary>
        /// The item's status is now <paramref name="status"/>; what it was before is not known
        /// (<see cref="OldStatus"/> is the default).
        /// </summary>
        public NetworkStatusEventArgs(T id, NetworkStatus status)
        {
            Id = id;
            NewStatus = status;
        }

        public T Id { get; }
        public NetworkStatus OldStatus { get; }
        public NetworkStatus NewStatus { get; }
    }
}
