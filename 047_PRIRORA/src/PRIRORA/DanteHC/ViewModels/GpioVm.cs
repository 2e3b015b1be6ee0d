/*
 * Gathers a device's GPIO into one container. It holds a "fitted" switch and a single range of
 * twelve inputs and twelve outputs, both created in the constructor and passed to AddChildren.
 */
using System.ComponentModel;
using System.Linq;
using DanteHC.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteHC.ViewModels
{
    public class GpioVm : ContainerViewModel, IGpioVm, INotifyPropertyChanged
    {
        #region Fields

        private readonly GpioRangeVm _gpioRangeAll;
        private LedSwitchAssignerControlViewModel _fitted;

        #endregion

        public GpioVm()
        {
            // The range is kept in a readonly field, so GpioAll always returns this same instance.
            AddChildren(Fitted = new LedSwitchAssignerControlViewModel(), _gpioRangeAll = new GpioRangeVm());
        }

        [AssignableComponent("IO")]
        public IGpioRangeVm GpioAll
        {
            get { return _gpioRangeAll; }
        }

        /// <summary>
        /// Returns true if any output implements IOwnable. Every GpoVm built by GpioRangeVm does,
        /// so with its twelve outputs this is true. It would be false only if the collection were
        /// empty or held other output types.
        /// </summary>
        public bool HasOwnership
        {
            get { return GpioAll.Gpos.Any(io => io is IOwnable); }
        }

        /// <summary>
        /// Assigned as "DanteHC.Device.GpioFitted" rather than under the "FittedGpio" control name.
        /// </summary>
        [AssignableDeviceControl("FittedGpio", "GpioFitted")]
        public LedSwitchAssignerControlViewModel Fitted
        {
            get { return _fitted; }
            private set { _fitted = value; }
        }
    }
}
