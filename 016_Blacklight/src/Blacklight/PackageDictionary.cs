/*
 * Abstract base for configured-device-type specifiers whose change event is left to subclasses;
 * reading DeviceTypeByPortNumber through the interface always throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes.IODevice;

namespace Blacklight
{
    internal abstract class PackageDictionary : ISpecifiesConfiguredDeviceTypes
    {
        public abstract event EventHandler DeviceTypesByPortNumberChanged;

        Dictionary<uint, BlacklightDeviceType> ISpecifiesConfiguredDeviceTypes.DeviceTypeByPortNumber
        {
            get { throw new NotSupportedException(); }
        }
    }
}
