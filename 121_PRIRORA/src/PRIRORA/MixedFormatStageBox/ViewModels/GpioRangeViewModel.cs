/*
 * Builds the numbered GPIO input and output view models for one device and exposes them as
 * read-only collections named "Inputs" and "Outputs". The constructor chooses the output type from
 * the ownership flag in two places: once to create the items and once to cast them back when
 * registering them as children. Those two branches must stay in step.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.MixedFormatStageBox.ViewModels.Annotations;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    public class GpioRangeViewModel : ContainerViewModel, IGpioRangeVm
    {
        public GpioRangeViewModel(ushort gpioInputCount, ushort gpioOutputCount, bool gpioOutputsHaveOwnership, Func<int, bool, string> gpioLabeller)
        {
            // Numbering starts at 1, so an input count of 3 gives GpiNumber 1, 2 and 3, and a
            // count of 0 gives an empty list. With a null labeller every label is null. The
            // labeller receives true for inputs and false for outputs.
            Gpis = new ReadOnlyObservableCollection<IGpiVm>(new ObservableCollection<IGpiVm>(Enumerable.Range(1, gpioInputCount).Select(i => new GpioInputViewModel(gpioLabeller?.Invoke(i, true)){GpiNumber = i}).ToArray()));

            // Owned outputs get GpioOutputViewModel, and the rest get
            // GpioOutputWithoutOwnershipViewModel. Both use the same 1-based numbering.
            if (gpioOutputsHaveOwnership)
                Gpos = new ReadOnlyObservableCollection<IGpoVm>(new ObservableCollection<IGpoVm>(Enumerable.Range(1, gpioOutputCount).Select(i => new GpioOutputViewModel(gpioLabeller?.Invoke(i, false)){GpoNumber = i}).ToArray()));
            else
                Gpos = new ReadOnlyObservableCollection<IGpoVm>(new ObservableCollection<IGpoVm>(Enumerable.Range(1, gpioOutputCount).Select(i => new GpioOutputWithoutOwnershipViewModel(gpioLabeller?.Invoke(i, false)){GpoNumber = i}).ToArray()));

            // Cast throws InvalidCastException during enumeration if an item is not of the target
            // type. The output cast below must therefore name the type created above.
            AddChildren(Gpis.Cast<GpioInputViewModel>());
            if (gpioOutputsHaveOwnership)
                AddChildren(Gpos.Cast<GpioOutputViewModel>());
            else
                AddChildren(Gpos.Cast<GpioOutputWithoutOwnershipViewModel>());
        }

        #region GPI Functions

        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<IGpiVm> Gpis { get; private set; }
        #endregion

        #region GPO Functions

        [AssignableComponent("Outputs")]
        public ReadOnlyObservableCollection<IGpoVm> Gpos { get; private set; }
        #endregion
    }
}
