/*
 * Holds the DSP allocation profile for one effect type. UpdateFromUsageData builds a
 * DspAllocationProfile from incoming usage data and assigns it inside the callback passed to
 * UpdateUI, so the Allocation change notification is raised from that callback.
 */
namespace PRIRORA.Effects.ViewModels
{
    using UIFramework;

    using NetworkTypes;

    public sealed class EffectTypeDspUsageViewModel : ViewModel
    {
        private DspAllocationProfile allocation;

        public EffectTypeDspUsageViewModel()
        {
        }

        public DspAllocationProfile Allocation
        {
            get => this.allocation;

            private set
            {
                this.allocation = value;
                this.OnPropertyChanged();
            }
        }

        public void UpdateFromUsageData(EffectsRackTypeDspUsageValueEventArgs.TypeDspUsageData usageData)
        {
            // The profile is built before UpdateUI is called, so only the finished object is
            // captured by the callback.
            var dspAllocationProfile = new DspAllocationProfile(usageData);
            this.UpdateUI(() =>
            {
                this.Allocation = dspAllocationProfile;
            }, false);
        }
    }
}
