/*
 * Receives per-effect-type DSP usage from the assigner as a read-only control. Display stores the
 * incoming arguments and raises UsageByEffectTypeChanged, while Prepare sends nothing back.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.Effects.ViewModels
{
    public sealed class PerEffectTypeDspUsageAssignerControl : AssignerControl, IProvidesDspUsageByEffectType
    {
        private EffectsRackTypeDspUsageValueEventArgs _usageByEffectType;

        public PerEffectTypeDspUsageAssignerControl(ControlId controlId)
            : base(controlId)
        {
        }

        public EffectsRackTypeDspUsageValueEventArgs UsageByEffectType
        {
            get
            {
                return this._usageByEffectType;
            }
            // The event is raised on every assignment, even when the value stored is the same as
            // before or null.
            private set
            {
                this._usageByEffectType = value;
                this.OnUsageByEffectTypeChanged();
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            // We never send info to the DSP.
        }

        public override void Display(ValueEventArgs e)
        {
            // The as cast yields null for any other argument type, so the property is cleared to
            // null and the change event still fires.
            this.UsageByEffectType = e as EffectsRackTypeDspUsageValueEventArgs;
        }

        public event EventHandler UsageByEffectTypeChanged;

        private void OnUsageByEffectTypeChanged()
        {
            if (this.UsageByEffectTypeChanged != null)
            {
                this.UsageByEffectTypeChanged(this, EventArgs.Empty);
            }
        }
    }
}
