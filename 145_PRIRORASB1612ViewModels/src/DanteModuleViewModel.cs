using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>A Dante module of the SB 16.12 (the box has no fitted parameter, so IsFitted joins no function).</summary>
    [ScopeNamePrefix("DanteModule.")]
    public class DanteModuleViewModel : ContainerViewModel, IDanteModuleVm
    {
        public DanteModuleViewModel()
        {
            AddChildren(IsFitted = new LedAssignerControlViewModel());
        }

        [ScopeIndexSpecifierProperty]
        public int Number { get; set; }

        [AssignableControl("IsFitted", null)]
        public LedAssignerControlViewModel IsFitted { get; private set; }
    }
}
