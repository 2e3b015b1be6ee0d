/*
 * View model for an AD4Q device. It extends the shared stagebox view model with one channel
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
    [DeviceClassification("AD4Q")]
    [ScopeNamePrefix("NetIoAD4Q.")]
    public class AD4Q_ViewModel : RenveliaWirelessStagebox_ViewModel, IHasChannels
    {
        readonly IChannelsVm channels;

        public AD4Q_ViewModel()
        {
            // Four inputs numbered 1 to 4, and one output numbered 1.
            channels = new AxientAudioChannelsViewModel(4, 1);
            AddChildren(Channels as AxientAudioChannelsViewModel);
        }

        [AssignableComponent("Channels")]
        public IChannelsVm Channels => channels;
    }
}
