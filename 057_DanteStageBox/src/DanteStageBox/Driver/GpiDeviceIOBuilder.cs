/*
 * Builds the general-purpose input or output channel objects for one slot. The caller sets
 * InputCount and OutputCount first, then BuildDeviceIO uses the profile's IoStyle to choose which
 * kind to make. Channels are numbered from 1 up to the matching count, and a small nested factory
 * keeps the profile so that each channel gets its slot.
 */
using System;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace DanteStageBox.Driver
{
    internal sealed class GpiDeviceIOBuilder : DeviceIOBuilder
    {
        private ushort inputCount;
        private ushort outputCount;

        public GpiDeviceIOBuilder()
        {
        }

        public ushort InputCount
        {
            get
            {
                return inputCount;
            }
            set
            {
                inputCount = value;
            }
        }

        public ushort OutputCount
        {
            get
            {
                return outputCount;
            }
            set
            {
                outputCount = value;
            }
        }

        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            ChannelFactory filter = new ChannelFactory
            {
                ioFamilyProfile = ioFamilyProfile,
            };

            switch (filter.ioFamilyProfile.IoStyle)
            {
                // A profile with no style is rejected.
                case IoStyle.None:
                    throw new ArgumentException();
                case IoStyle.Input:
                    // With InputCount 3 this gives inputs numbered 1, 2 and 3 on the profile's
                    // slot, while a count of 0 gives an empty array; OutputCount is not read on
                    // this path.
                    return Enumerable.Range(1, (int)InputCount).Select<int, GpiInput>(filter.CreateInput).ToArray<DeviceIO>();
                case IoStyle.Output:
                    return Enumerable.Range(1, (int)OutputCount).Select<int, GpiOutput>(filter.CreateOutput).ToArray<DeviceIO>();
                default:
                    // Any IoStyle value other than None, Input or Output lands here and throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Holds the profile so that the method groups passed to Select can read its Slot for each
        /// channel number.
        /// </summary>
        private sealed class ChannelFactory
        {
            public IoFamilyProfile ioFamilyProfile;

            internal GpiInput CreateInput(int channelNumber)
            {
                return new GpiInput(ioFamilyProfile.Slot, channelNumber);
            }

            internal GpiOutput CreateOutput(int channelNumber)
            {
                return new GpiOutput(ioFamilyProfile.Slot, channelNumber);
            }
        }
    }
}
