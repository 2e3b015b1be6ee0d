/*
 * Tracks the effects rack slot id delivered through the assigner display path. HandleDisplay keeps
 * only EffectsRackSlotIdValueEventArgs and stores it through EffectsRackSlotId. A real change
 * raises PropertyChanged first and then EffectsRackSlotIdChanged.
 */
namespace PRIRORA.Effects.ViewModels
{
    using System;

    using NetworkTypes;

    using UIFramework.Assigner;

    public class EffectsRackSlotIdViewModel : AssignerControlViewModel
    {
        private EffectsRackSlotIdValueEventArgs effectsRackSlotId;

        public EffectsRackSlotIdViewModel()
        {
            this.effectsRackSlotId = null;
        }

        public EffectsRackSlotIdValueEventArgs EffectsRackSlotId
        {
            get => this.effectsRackSlotId;

            set
            {
                // object.Equals treats two nulls as equal and otherwise defers to the value's own
                // Equals. Equal assignments therefore raise neither notification.
                if (Equals(value, this.effectsRackSlotId))
                {
                    return;
                }

                this.effectsRackSlotId = value;
                this.OnPropertyChanged();
                this.OnEffectsRackSlotIdChanged();
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            // Any other ValueEventArgs type is ignored and leaves the current id as it is.
            if (e is EffectsRackSlotIdValueEventArgs effectsRackSlotIdValueEventArgs)
            {
                this.EffectsRackSlotId = effectsRackSlotIdValueEventArgs;
            }
        }

        public event EventHandler EffectsRackSlotIdChanged;

        protected virtual void OnEffectsRackSlotIdChanged()
        {
            this.EffectsRackSlotIdChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
