/*
 * Builds the numbered GPIO drivers for one slot, sized by the settable InputCount and OutputCount,
 * so set both before BuildDeviceIO. The profile's IoStyle picks the kind, and it is inverted:
 * IoStyle.Output yields input drivers and IoStyle.Input yields output drivers.
 */
using System;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;


namespace MixedFormatStageBox.Driver
{
    internal sealed class CountedDeviceIOBuilder : DeviceIOBuilder
    {
        private ushort inputCount;
        private ushort outputCount;
        /// <summary>
        /// Defaults to true, so outputs get the ownership-aware driver unless this is cleared.
        /// </summary>
        private bool outputsHaveOwnership = true;

        public CountedDeviceIOBuilder() { }

        public ushort InputCount { get => inputCount; set => inputCount = value; }
        public ushort OutputCount { get => outputCount; set => outputCount = value; }
        public bool OutputsHaveOwnership { get => outputsHaveOwnership; set => outputsHaveOwnership = value; }

        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            switch (ioFamilyProfile.IoStyle)
            {
                case IoStyle.None:
                    // A profile with no IO style is rejected.
                    throw new ArgumentException();

                case IoStyle.Output: // the device's inputs, as for audio (DeviceIOCollection.Inputs)
                    // Range(1, InputCount) numbers drivers from 1, e.g. InputCount 3 gives drivers
                    // 1, 2 and 3; a count of 0 gives an empty array.
                    return Enumerable.Range(1, InputCount).Select(number => new GpioInputDriver(ioFamilyProfile.Slot, number)).ToArray<DeviceIO>();

                case IoStyle.Input: // the device's outputs
                    if (!OutputsHaveOwnership)
                    {
                        return Enumerable.Range(1, OutputCount).Select(number => new GpioOutputWithoutOwnershipDriver(ioFamilyProfile.Slot, number)).ToArray<DeviceIO>();
                    }
                    else
                    {
                        return Enumerable.Range(1, OutputCount).Select(number => new GpioOutputDriver(ioFamilyProfile.Slot, number)).ToArray<DeviceIO>();
                    }

                default:
                    // Any IoStyle value other than the three handled above.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
