/*
 * Turns DSP usage updates from the assigner into three bindable percentages. HandleDisplay accepts
 * only EffectsRackDspUsageValueEventArgs and copies its three values into properties with private
 * setters, each of which raises PropertyChanged under its own name.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels
{
    public sealed class RackDspUsageAssignerControlViewModel : AssignerControlViewModel
    {
        private double _percentageUsed;
        private double _percentageBatchSpare;
        private double _percentageUsedBySlots;

        public RackDspUsageAssignerControlViewModel()
        {
        }

        /// <summary>
        /// Gets the percentage DSP used of a DSP card.
        /// </summary>
        public double PercentageUsed
        {
            get
            {
                return this._percentageUsed;
            }

            private set
            {
                this._percentageUsed = value;
                this.OnPropertyChanged("PercentageUsed");
            }
        }

        /// <summary>
        /// Gets the percentage DSP batch spare on a DSP card.
        /// </summary>
        public double PercentageBatchSpare
        {
            get
            {
                return this._percentageBatchSpare;
            }

            private set
            {
                this._percentageBatchSpare = value;
                this.OnPropertyChanged("PercentageBatchSpare");
            }
        }

        /// <summary>
        /// Share of the card's DSP taken by slots, taken from PercentageDspUsedBySlots.
        /// </summary>
        public double PercentageUsedBySlots
        {
            get
            {
                return this._percentageUsedBySlots;
            }

            private set
            {
                this._percentageUsedBySlots = value;
                this.OnPropertyChanged("PercentageUsedBySlots");
            }
        }
        protected override void HandleDisplay(ValueEventArgs e)
        {
            EffectsRackDspUsageValueEventArgs valueEventArgs = e as EffectsRackDspUsageValueEventArgs;
            // Any other argument type is ignored, and the three percentages keep their previous
            // values.
            if (valueEventArgs == null)
            {
                return;
            }

            // The values are assigned one at a time, so a listener on PercentageUsed may run while
            // the other two still hold their old values.
            this.PercentageUsed = valueEventArgs.PercentageDspUsed;
            this.PercentageBatchSpare = valueEventArgs.PercentageDspBatchSpare;
            this.PercentageUsedBySlots = valueEventArgs.PercentageDspUsedBySlots;
        }
    }
}
