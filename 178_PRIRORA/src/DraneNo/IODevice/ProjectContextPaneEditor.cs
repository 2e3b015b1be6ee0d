/*
 * Abstract base that subclasses must give a Dispose. Its two channel enumerations, AllChannels and
 * RoutingMappedChannels, are implemented explicitly and throw NotSupportedException. So any caller
 * reaching them through IProvidesAudioChannelDrivers gets that exception.
 */
using System;
using System.Collections.Generic;
using PRIRORA.DraneNo.IODevice;

namespace DraneNo.IODevice
{
    internal abstract class ProjectContextPaneEditor : IProvidesAudioChannelDrivers, IDisposable
    {
        protected ProjectContextPaneEditor()
        {
        }

        public abstract void Dispose();

        IEnumerable<DanteDeviceIO> IProvidesAudioChannelDrivers.AllChannels
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        IEnumerable<DanteDeviceIO> IProvidesAudioChannelDrivers.RoutingMappedChannels
        {
            get
            {
                throw new NotSupportedException();
            }
        }
    }
}
