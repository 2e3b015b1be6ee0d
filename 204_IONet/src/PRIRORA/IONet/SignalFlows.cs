using System;

namespace PRIRORA.IONet
{
    /// <summary>
    /// The directions in which signals flow between a host and what it hosts.
    /// </summary>
    [Flags]
    public enum SignalFlows
    {
        Neither = 0,
        Rx = 1 << 0,
        Tx = 1 << 1,
    }
}
