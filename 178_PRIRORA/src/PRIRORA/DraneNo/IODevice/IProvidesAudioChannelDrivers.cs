/*
 * Disposable source of DanteDeviceIO channels, exposing all channels and, separately, those mapped
 * for routing.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.DraneNo.IODevice
{
    public interface IProvidesAudioChannelDrivers : IDisposable
    {
        IEnumerable<DanteDeviceIO> AllChannels { get; }
        IEnumerable<DanteDeviceIO> RoutingMappedChannels { get; }
    }
}
