/*
 * Represents a Dante module that has an SRC enable switch alongside its number and fitted LED; the
 * constructor creates both controls and registers them as children. It also implements
 * IDanteModuleVm, so it can sit in the same module list as the plain DanteModuleViewModel.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.SB_32_24.ViewModels
{
    [ScopeNamePrefix("DanteModuleWithSrc.")]
    public class DanteModuleWithSrcViewModel : ContainerViewModel, IDanteModuleWithSrcVm, IDanteModuleVm
    {
        private int number;
        private LedAssignerControlViewModel isFitted;
        private LedSwitchAssignerControlViewModel srcEnabled;

        public DanteModuleWithSrcViewModel()
        {
            AddChildren(new UIFramework.ViewModel[]
            {
                IsFitted = new LedAssignerControlViewModel(),
                SrcEnabled = new LedSwitchAssignerControlViewModel()
            });
        }

        [ScopeIndexSpecifierProperty]
        public int Number
        {
            get { return number; }
            set { number = value; }
        }

        [AssignableControl("IsFitted", "PRIRORA.SB_32_24.DanteModuleWithSrcParameterId.Fitted")]
        public LedAssignerControlViewModel IsFitted
        {
            get { return isFitted; }
            private set { isFitted = value; }
        }

        /// <summary>
        /// SrcEnabled is a switch rather than a plain LED like IsFitted. Both of its ids come from
        /// the DanteModuleWithSrcParameterId group instead of DanteModuleParameterId.
        /// </summary>
        [AssignableControl("SrcEnabled", "PRIRORA.SB_32_24.DanteModuleWithSrcParameterId.SrcEnabled")]
        public LedSwitchAssignerControlViewModel SrcEnabled
        {
            get { return srcEnabled; }
            private set { srcEnabled = value; }
        }
    }
}
