using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>The SB 16.12's Dante module with a sample rate converter, and the switch that engages it.</summary>
    [ScopeNamePrefix("DanteModuleWithSrc.")]
    public class DanteModuleWithSrcViewModel : ContainerViewModel, IDanteModuleWithSrcVm
    {
        public DanteModuleWithSrcViewModel()
        {
            AddChildren(IsFitted = new LedAssignerControlViewModel(),
                        SrcEnabled = new LedSwitchAssignerControlViewModel());
        }

        [ScopeIndexSpecifierProperty]
        public int Number { get; set; }

        [AssignableControl("IsFitted", null)]
        public LedAssignerControlViewModel IsFitted { get; private set; }

        [AssignableControl("SrcEnabled", "PRIRORA.SB_16_12.DanteModuleWithSrcParameterId.SrcEnabled")]
        public LedSwitchAssignerControlViewModel SrcEnabled { get; private set; }
    }
}
