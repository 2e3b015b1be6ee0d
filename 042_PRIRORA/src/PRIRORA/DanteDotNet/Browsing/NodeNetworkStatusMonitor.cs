/*
 * Declares the three-state node status and DeviceStatusEventArgs, which reports one of those
 * states against a device name.
 */
using System;

namespace PRIRORA.DanteDotNet.Browsing
{
    /// <summary>
    /// Unknown is the first member, so it is the enum's default value.
    /// </summary>
    public enum NodeNetworkStatus
    {
        Unknown,
        Offline,
        Online
    }

    public class DeviceStatusEventArgs : EventArgs
    {
        private readonly string _deviceName;
        private readonly NodeNetworkStatus _status;
        
        public DeviceStatusEventArgs(string deviceName, NodeNetworkStatus status)
        {
            _deviceName = deviceName;
            _status = status;
        }

        public string DeviceName => _deviceName;

        public NodeNetworkStatus Status => _status;

        public override string ToString()
        {
            return $"DeviceStatus[{DeviceName}][{Status}]";
        }
    }
}
