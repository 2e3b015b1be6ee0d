/*
 * Abstract base whose DeviceIOCollections property always throws NotSupportedException, for
 * implementers of the device IO interface that offer no collections.
 */
using System;
using System.Collections.Generic;

namespace IODevice
{
    internal abstract class UnsupportedDeviceIOProvider :
        PRIRORA.IODevice.IHasDeviceIO
    {
        protected UnsupportedDeviceIOProvider()
        {
        }
        public IEnumerable<PRIRORA.IODevice.DeviceIOCollection> DeviceIOCollections { get { throw new NotSupportedException(); } }
    }
}
