/*
 * View model for a ULXD4Q device. It extends the shared stagebox view model with one
 * ULXD4_AudioChannelsViewModel, created in the constructor and added as a child, and exposes it as
 * the assignable Channels component.
 */
using System.Diagnostics.CodeAnalysis;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces.Device;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.RenveliaWirelessStagebox.ViewModels
{
    [ScopeRegularity(Regularity)]
    [DeviceClassification("ULXD4Q")]
    [ScopeNamePrefix("NetIoULXD4Q.")]
    public class ULXD4Q_ViewModel : RenveliaWirelessStagebox_ViewModel, IHasChannels
    {
        readonly IChannelsVm channels;

        public ULXD4Q_ViewModel()
        {
            // Built with the arguments 4 and 0, using a different container type from the AD4
            // devices.
            channels = new ULXD4_AudioChannelsViewModel(4, 0);
            AddChildren(Channels as ULXD4_AudioChannelsViewModel);
        }

        [AssignableComponent("Channels")]
        public IChannelsVm Channels => channels;
    }
}
