/*
 * Two abstract interface bases whose explicitly implemented getters throw NotSupportedException.
 * Reading these members through the interface therefore throws.
 */
using System;
using System.Collections.Generic;
using PRIRORA.Blacklight;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;

namespace Blacklight
{
    internal abstract class AssemblyService : IBlacklightEnvironment
    {
        SampleRateStatus IBlacklightEnvironment.SampleRateStatus
        {
            get
            {
                throw new NotSupportedException();
            }
        }
    }

    internal abstract class ConfigAttribute : ISpecifiesConfiguredDeviceTypes
    {
        Dictionary<uint, BlacklightDeviceType>
            ISpecifiesConfiguredDeviceTypes.DeviceTypeByPortNumber
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Classes deriving from this one must still provide the change event.
        /// </summary>
        public abstract event EventHandler DeviceTypesByPortNumberChanged;
    }
}
