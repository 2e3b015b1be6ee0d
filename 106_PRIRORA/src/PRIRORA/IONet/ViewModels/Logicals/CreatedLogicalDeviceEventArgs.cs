using System;
using PRIRORA.IONet.Logicals;

namespace PRIRORA.IONet.ViewModels.Logicals
{
    /// <summary>
    /// Tells that the logicals factory service made <see cref="Device"/> at <see cref="Address"/>.
    /// </summary>
    public class CreatedLogicalDeviceEventArgs : EventArgs
    {
        public CreatedLogicalDeviceEventArgs(LogicalDevice device, Address address)
        {
            Device = device;
            Address = address;
        }

        public LogicalDevice Device { get; }

        public Address Address { get; }
    }
}
