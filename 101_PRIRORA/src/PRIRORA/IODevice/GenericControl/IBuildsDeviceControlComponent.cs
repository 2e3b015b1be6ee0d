/*
 * Builds a device control component for a given assigner regularity.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.IODevice.GenericControl
{
    public interface IBuildsDeviceControlComponent
    {
        IDeviceControlComponent Build(AssignerRegularity regularity, int regular);
    }
}
