/*
 * Removes a logical device by passing its domain address to the logicals factory service. A null
 * device is ignored.
 */
using PRIRORA.IONet.Remote.Logicals;
using PRIRORA.RemotingFramework;
using PRIRORA.UIFramework;
using JetBrains.Annotations;

namespace PRIRORA.IONet.ViewModels.Logicals
{
    /// <summary>
    ///     Provides the removal of logical devices by using the ILogicalsFactoryService.
    /// </summary>
    public class LogicalDevicesDeleterViewModel : ViewModel
    {
        public LogicalDevicesDeleterViewModel()
        {
        }

        public void DeleteLogicalDevice([CanBeNull] LogicalDeviceViewModel logicalDevice)
        {
            if (logicalDevice == null)
            {
                return;
            }

            var address = logicalDevice.Domain.Domain.Address;

            // The result of AccessServiceAsync is discarded, so this method gives callers no
            // completion or failure signal.
            Imports.Instance.AccessServiceAsync<ILogicalsFactoryService>(service => service.DestroyLogical(address));
        }
    }
}
