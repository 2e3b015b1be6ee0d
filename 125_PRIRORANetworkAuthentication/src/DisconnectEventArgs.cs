/*
 * Event data carrying the IP address involved in a disconnect.
 */
using System;
using System.Net.NetworkInformation;
using System.Timers;

namespace PRIRORA.NetworkAuthentication
{
    public class DisconnectEventArgs : EventArgs
    {
        public string IpAddress { get; set; }
    }
}
