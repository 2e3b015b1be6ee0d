/*
 * Base for builders that create numbered source IO items. Only output-style IO families get items;
 * every other family gets an empty array.
 */
using System;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    public abstract class SourceDeviceIOBuilder<TDeviceIO> : DeviceIOBuilder where TDeviceIO : DeviceIO
    {
        private ushort count;
        public ushort Count
        {
            get
            {
                return(count);
            }
            set
            {
                count = value;
            }
        }
        public sealed override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            if(ioFamilyProfile.IoStyle == NetworkTypes.RoutingAssignerArgs.IoStyle.Output)
            {
                // The items are numbered from 1 to Count inclusive. For example, Count 3 calls
                // BuildOne with 1, 2 and 3. Count 0 gives an empty array.
                return(Enumerable.Range(1, Count).Select(slotNumber => BuildOne(ioFamilyProfile.Slot, slotNumber)).Cast<DeviceIO>().ToArray());
            }
            return(new DeviceIO[0]);
        }
        protected abstract TDeviceIO BuildOne(Slot slot, int number);
    }
}
