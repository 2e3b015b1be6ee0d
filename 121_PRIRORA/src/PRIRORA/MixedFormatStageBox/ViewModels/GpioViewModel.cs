using System;
using System.Linq;
using System.Runtime.CompilerServices;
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

        /// <summary>
        /// As above, for a box that says whether its GPIOs' source and operating level can be configured (the A16.D16
        /// says so). A call that fits both constructors takes the one above.
        /// </summary>
        [OverloadResolutionPriority(-1)]
        public GpioViewModel(ushort gpioInputCount, ushort gpioOutputCount, bool allowsSourceAndOperatingLevelConfiguration,
                             bool gpioOutputsHaveOwnership = true, Func<int, bool, string> gpioLabeller = null)
            : this(gpioInputCount, gpioOutputCount, gpioOutputsHaveOwnership, gpioLabeller)
        {
            AllowsSourceAndOperatingLevelConfiguration = allowsSourceAndOperatingLevelConfiguration;
        }

        /// <summary>Whether the GPIOs' source and operating level can be configured: no unless the box says so.</summary>
        public bool AllowsSourceAndOperatingLevelConfiguration { get; }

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
