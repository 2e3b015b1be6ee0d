/*
 * View model for an AD4D device. It extends the shared stagebox view model with one channel
 * container, created in the constructor and added as a child, and exposes that container as its
 * assignable Channels component.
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
    [DeviceClassification("AD4D")]
    [ScopeNamePrefix("NetIoAD4D.")]
    public class AD4D_ViewModel : RenveliaWirelessStagebox_ViewModel, IHasChannels
    {
        readonly IChannelsVm channels;

        public AD4D_ViewModel()
        {
            // Two inputs numbered 1 and 2, and one output numbered 1.
            channels = new AxientAudioChannelsViewModel(2, 1);
            AddChildren(Channels as AxientAudioChannelsViewModel);
        }
        
        [AssignableComponent("Channels")]
        public IChannelsVm Channels => channels;
    }
}
