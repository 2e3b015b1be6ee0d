/*
 * Describes GPIO access: a device exposes one IGpioVm, which holds a fitted switch, an ownership
 * flag and a range of numbered inputs and outputs.
 */
using System.Collections.ObjectModel;

using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasGpio
    {
        IGpioVm Gpio { get; }
    }

    /// <summary>
    /// PropertyChanged lets bindings follow values such as HasOwnership, which has no setter on
    /// this interface.
    /// </summary>
    public interface IGpioVm : System.ComponentModel.INotifyPropertyChanged
    {
        IGpioRangeVm GpioAll { get; }
        LedSwitchAssignerControlViewModel Fitted { get; }
        bool HasOwnership { get; }
    }

    public interface IGpioRangeVm
    {
        ReadOnlyObservableCollection<IGpiVm> Gpis { get; }
        ReadOnlyObservableCollection<IGpoVm> Gpos { get; }
    }

    public interface IGpiVm : System.ComponentModel.INotifyPropertyChanged
    {
        int GpiNumber { get; set; }
        LedSwitchAssignerControlViewModel GpInput { get; }
    }

    public interface IGpoVm : System.ComponentModel.INotifyPropertyChanged
    {
        int GpoNumber { get; set; }
        LedSwitchAssignerControlViewModel GpOutput { get; }
    }

    namespace Interfaces
    {
        /// <summary>
        /// Bulk ownership switches for outputs, declared in the nested Interfaces namespace apart
        /// from IGpioVm.
        /// </summary>
        public interface IHasOwnershipGpos
        {
            LedSwitchAssignerControlViewModel OwnAllUnownedGpos { get; }
            LedSwitchAssignerControlViewModel OwnOrTakeAllGpos { get; }
            LedSwitchAssignerControlViewModel ReleaseAllOwnedGpos { get; }
        }
    }
}
