/*
 * Gives the shared base view model for both Dante HC device variants. Its constructor builds the
 * whole child tree once: a GPIO container, four device-level switch controls and two PSU view
 * models. Every child is stored through a private setter, so after construction the properties
 * only expose these instances. The attributes on each property choose the name it is assigned
 * under, and Regular supplies the number used for the device's scope.
 */
using System.Collections.ObjectModel;
using DanteHC.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteHC.ViewModels
{
    public abstract class DanteHcBaseViewModel : DanteDeviceViewModel, IHasGpio, IHasPsus, IHasOwnershipGpos, IResettable
    {
        #region Fields

        private ReadOnlyObservableCollection<PsuViewModel> _psus;
        private IGpioVm _gpio;
        private LedSwitchAssignerControlViewModel _ownAllUnownedGpos;
        private LedSwitchAssignerControlViewModel _ownOrTakeAllGpos;
        private LedSwitchAssignerControlViewModel _releaseAllOwnedGpos;
        private LedSwitchAssignerControlViewModel _reset;

        #endregion

        protected DanteHcBaseViewModel()
        {
            // The assignment has the property's interface type, IGpioVm. The cast gets back the
            // GpioVm that was just created, so the value passed on is never null.
            AddChildren(
                (Gpio = new GpioVm()) as GpioVm,
                OwnAllUnownedGpos = new LedSwitchAssignerControlViewModel(),
                OwnOrTakeAllGpos = new LedSwitchAssignerControlViewModel(),
                ReleaseAllOwnedGpos = new LedSwitchAssignerControlViewModel(),
                Reset = new LedSwitchAssignerControlViewModel()
            );
            // BuildCollection is asked for two PSU view models, and each one's Number is set from
            // the index it receives.
            AddChildren(Psus = BuildCollection(2, i => new PsuViewModel {Number = i}));
        }

        /// <summary>
        /// Turns the index into a count that starts at one: Index 0 gives Regular 1, and Index 3
        /// gives 4.
        /// </summary>
        [ScopeRegularSpecifierProperty]
        public int Regular
        {
            get { return Index + 1; }
        }

        [AssignableComponent("PSUs")]
        public ReadOnlyObservableCollection<PsuViewModel> Psus
        {
            get { return _psus; }
            private set { _psus = value; }
        }

        [AssignableComponent("GPIO")]
        public IGpioVm Gpio
        {
            get { return _gpio; }
            private set { _gpio = value; }
        }

        [AssignableDeviceControl("OwnAllUnownedGpos")]
        public LedSwitchAssignerControlViewModel OwnAllUnownedGpos
        {
            get { return _ownAllUnownedGpos; }
            private set { _ownAllUnownedGpos = value; }
        }

        [AssignableDeviceControl("OwnOrTakeAllGpos")]
        public LedSwitchAssignerControlViewModel OwnOrTakeAllGpos
        {
            get { return _ownOrTakeAllGpos; }
            private set { _ownOrTakeAllGpos = value; }
        }

        [AssignableDeviceControl("ReleaseAllOwnedGpos")]
        public LedSwitchAssignerControlViewModel ReleaseAllOwnedGpos
        {
            get { return _releaseAllOwnedGpos; }
            private set { _releaseAllOwnedGpos = value; }
        }

        /// <summary>
        /// Reset uses the base attribute directly with a null function, so it gets no
        /// "DanteHC.Device." prefix, unlike the three ownership controls above.
        /// </summary>
        [AssignableControl("DeviceReset", null)]
        public LedSwitchAssignerControlViewModel Reset
        {
            get { return _reset; }
            private set { _reset = value; }
        }
    }
}
