/*
 * Exposes a single channel switch view model through one property.
 */
namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasChannelSwitch
    {
        IChannelSwitchVm Switch { get; }
    }
}
