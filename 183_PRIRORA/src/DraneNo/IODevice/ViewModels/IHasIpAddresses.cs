/*
 * Exposes IP addresses as a string list assigner control.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasIpAddresses
    {
        StringListAssignerControlViewModel IpAddresses { get; }
    }
}
