using System.Linq;
using DanteHC.Driver;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.DanteHC.Driver.Construction
{
    public sealed class GpiChannelsBuilder : DeviceIOBuilder
    {
        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            // Every channel shares the profile's slot; a None style throws ArgumentException, and
            // any style without a case throws ArgumentOutOfRangeException.
            switch (ioFamilyProfile.IoStyle)
            {
                case RoutingAssignerArgs.IoStyle.None:
                    throw new System.ArgumentException();
                // The device's buttons (its GPI inputs) come on the Output profile, its status
                // outputs (GPOs) on the Input one, as the device IO collection asks for them.
                case RoutingAssignerArgs.IoStyle.Output:
                    // Channels are numbered 1 through 12, not from zero, so the returned array
                    // holds channel n at index n-1.
                    return Enumerable.Range(1, 12)
                        .Select(channel => new GpiInput(ioFamilyProfile.Slot, channel))
                        .ToArray<DeviceIO>();
                case RoutingAssignerArgs.IoStyle.Input:
                    return Enumerable.Range(1, 12)
                        .Select(channel => new GpiOutput(ioFamilyProfile.Slot, channel))
                        .ToArray<DeviceIO>();
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
