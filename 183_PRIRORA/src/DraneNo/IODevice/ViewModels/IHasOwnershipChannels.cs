/*
 * Bulk channel ownership switches: own all unowned channels, own or take all, and release all
 * owned.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasOwnershipChannels
    {
        LedSwitchAssignerControlViewModel OwnAllUnownedChannels { get; }
        LedSwitchAssignerControlViewModel OwnOrTakeAllChannels { get; }
        LedSwitchAssignerControlViewModel ReleaseAllOwnedChannels { get; }
    }
}
