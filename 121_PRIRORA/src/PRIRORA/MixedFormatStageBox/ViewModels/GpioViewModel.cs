using System;
using System.Linq;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.MixedFormatStageBox.ViewModels.Annotations;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    public class GpioViewModel : ContainerViewModel, IGpioVm
    {
        private readonly GpioRangeViewModel gpios;

        /// <summary>
        /// All defaults give a device with no GPIO and owned outputs, should any exist.
        /// </summary>
        public GpioViewModel(ushort gpioInputCount = 0, ushort gpioOutputCount = 0, bool gpioOutputsHaveOwnership = true, Func<int, bool, string> gpioLabeller = null)
        {
            AddChildren(
                gpios = new GpioRangeViewModel(gpioInputCount, gpioOutputCount, gpioOutputsHaveOwnership, gpioLabeller),
                Lock = new LedSwitchAssignerControlViewModel {BoolLedState = false},
                Fitted = new LedSwitchAssignerControlViewModel { BoolLedState = true }
            );
        }

        [AssignableComponent("IO")]
        public IGpioRangeVm GpioAll { get { return gpios; } }

        /// <summary>
        /// False when there are no outputs, even with ownership requested, since Any on an empty
        /// collection is false.
        /// </summary>
        public bool HasOwnership
        {
            get { return GpioAll.Gpos.Any(g => (g is IOwnable)); }
        }

        public LedSwitchAssignerControlViewModel Lock{ get; private set; }

        public LedSwitchAssignerControlViewModel Fitted { get; private set; }

    }
}
