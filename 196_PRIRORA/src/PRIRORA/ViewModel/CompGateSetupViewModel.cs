using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel
{
    /// <summary>
    /// The set-up page of the gate or of the compressor of a dynamics section; the mode says which,
    /// and its description is the page's label.
    /// </summary>
    public class CompGateSetupViewModel : ContainerViewModel
    {
        public CompGateSetupViewModel(CompGateSetupViewModelMode mode)
        {
            Mode = mode;
        }

        public CompGateSetupViewModelMode Mode { get; private set; }
    }
}
