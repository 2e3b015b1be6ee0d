/*
 * Wraps a GPIO range view model and a "fitted" LED switch as children of a container, with the LED
 * starting in the on state.
 */
using System.ComponentModel;
using System.Linq;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    public class GpioVm : ContainerViewModel, IGpioVm, INotifyPropertyChanged
    {
        /// <summary>
        /// Readonly and assigned inside the AddChildren call, so the range exposed by GpioAll is
        /// that same child instance.
        /// </summary>
        private readonly GpioRangeVm _gpioAll;
        private LedSwitchAssignerControlViewModel _fitted;

        public GpioVm()
        {
            AddChildren(
                _gpioAll = new GpioRangeVm(),
                Fitted = new LedSwitchAssignerControlViewModel
                {
                    BoolLedState = true
                });
        }

        [AssignableComponent("IO")]
        public IGpioRangeVm GpioAll
        {
            get
            {
                return _gpioAll;
            }
        }

        public bool HasOwnership
        {
            // True as soon as one GPO in the range implements IOwnable; an empty Gpos sequence
            // yields false.
            get { return GpioAll.Gpos.Any(c => c is IOwnable); }
        }

        public LedSwitchAssignerControlViewModel Fitted
        {
            get
            {
                return _fitted;
            }
            private set
            {
                _fitted = value;
            }
        }
    }
}
