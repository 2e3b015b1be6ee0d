/*
 * Models one general-purpose output. It holds a state switch and an ownership sub-model, both
 * created in the constructor. By implementing IOwnable it marks itself as an owned output, which
 * is what GpioVm.HasOwnership looks for.
 */
using System.ComponentModel;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DanteHC.ViewModels.Annotations;

namespace PRIRORA.DanteHC.ViewModels
{
    [ScopeNamePrefix("Output.")]
    public class GpoVm : ContainerViewModel, IGpoVm, INotifyPropertyChanged, IOwnable
    {
        #region Fields

        /// <summary>
        /// Readonly, so Ownership keeps returning the instance that was added as a child in the
        /// constructor.
        /// </summary>
        private readonly GpoOwnershipViewModel _ownershipVm;
        private int _gpoNumber;
        private LedSwitchAssignerControlViewModel _gpOutput;

        #endregion

        public GpoVm()
        {
            AddChildren(
                GpOutput = new LedSwitchAssignerControlViewModel(),
                _ownershipVm = new GpoOwnershipViewModel());
        }

        /// <summary>
        /// Set to a value from 1 to 12 by GpioRangeVm, and used as the index within the "Output."
        /// scope.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int GpoNumber
        {
            get { return _gpoNumber; }
            set { _gpoNumber = value; }
        }

        /// <summary>
        /// Function "DanteHC.GpioOutput.State", which is separate from the input's
        /// "DanteHC.GpioInput.State".
        /// </summary>
        [AssignableGpioOutputControl("State")]
        public LedSwitchAssignerControlViewModel GpOutput
        {
            get { return _gpOutput; }
            private set { _gpOutput = value; }
        }

        /// <summary>
        /// Exposes only the IOwnership interface, and there is no setter, so callers cannot replace
        /// the ownership sub-model.
        /// </summary>
        [AssignableComponent("Ownership")]
        public IOwnership Ownership
        {
            get { return _ownershipVm; }
        }
    }
}
