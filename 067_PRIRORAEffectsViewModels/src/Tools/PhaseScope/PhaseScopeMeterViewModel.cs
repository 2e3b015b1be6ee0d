using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools.PhaseScope
{
    /// <summary>
    /// The phase scope's signal meter (the scope's front panel, PhaseScopeBasicFrontPanelVm, builds it as its
    /// "SignalMeter").
    /// </summary>
    public class PhaseScopeMeterViewModel : MeterViewModel
    {
    }
}
