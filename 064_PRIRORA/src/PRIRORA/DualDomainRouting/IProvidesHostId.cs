/*
 * Exposes a host identifier together with an event raised when it changes.
 */
using System;
using PRIRORA.IONet;

namespace PRIRORA.DualDomainRouting
{
    public interface IProvidesHostId
    {
        HostID HostId { get; }

        event EventHandler HostIdChanged;
    }
}
