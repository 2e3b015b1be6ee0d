/*
 * Models one general-purpose input as a container holding a single switch control. The number it
 * is given marks it within the "Input." scope.
 */
using System.ComponentModel;
using DanteHC.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteHC.ViewModels
{
    [ScopeNamePrefix("Input.")]
    public class GpiVm : ContainerViewModel, IGpiVm, INotifyPropertyChanged
    {
        #region Fields

        private int _gpiNumber;
        private LedSwitchAssignerControlViewModel _gpInput;

        #endregion

        public GpiVm()
        {
            AddChildren(GpInput = new LedSwitchAssignerControlViewModel());
        }

        /// <summary>
        /// GpioRangeVm sets this through an object initializer with values from 1 to 12. It is the
        /// index specifier, so two inputs with the same number cannot be told apart in the scope.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int GpiNumber
        {
            get { return _gpiNumber; }
            set { _gpiNumber = value; }
        }

        /// <summary>
        /// Assigned as the function "DanteHC.GpioInput.State".
        /// </summary>
        [AssignableGpioInputControl("State")]
        public LedSwitchAssignerControlViewModel GpInput
        {
            get { return _gpInput; }
            private set { _gpInput = value; }
        }
    }
}
