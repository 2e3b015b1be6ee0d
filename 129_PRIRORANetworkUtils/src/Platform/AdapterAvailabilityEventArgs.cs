/*
 * Carries one flag in an event payload telling subscribers whether an adapter is available.
 */
using System;

namespace PRIRORA.NetworkUtils.Platform
{
    public class AdapterAvailabilityEventArgs : EventArgs
    {
        public AdapterAvailabilityEventArgs(bool adapterAvailable)
        {
            AdapterAvailable = adapterAvailable;
        }
        public bool AdapterAvailable { get; }
    }
}
