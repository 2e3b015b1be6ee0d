/*
 * Turns an I/O family profile into the GPI channel objects for its slot. It creates inputs or
 * outputs according to the profile's I/O style.
 */
using System;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
namespace MadiBridge.Driver {
    internal sealed class GpiChannelsBuilder : DeviceIOBuilder {
        public GpiChannelsBuilder() { }
        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile) {
            // Input and Output each yield four channels numbered 1 through 4, since Range(1, 4)
            // gives 1, 2, 3, 4. None raises ArgumentException, and any unlisted style raises
            // ArgumentOutOfRangeException.
            switch (ioFamilyProfile.IoStyle) {
                default:
                    throw new ArgumentOutOfRangeException();
                case IoStyle.None:
                    throw new ArgumentException();
                case IoStyle.Input:
                    return Enumerable.Range(1, 4).Select(channelNumber => new GpiInput(ioFamilyProfile.Slot, channelNumber)).ToArray<DeviceIO>();
                case IoStyle.Output:
                    return Enumerable.Range(1, 4).Select(channelNumber => new GpiOutput(ioFamilyProfile.Slot, channelNumber)).ToArray<DeviceIO>();
            }
        }
    }
}
