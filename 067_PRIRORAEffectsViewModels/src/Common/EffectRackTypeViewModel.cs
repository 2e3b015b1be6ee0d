/*
 * Tracks the effects rack type shown by an assigner control and raises an event when a new type
 * arrives. Display values come in through HandleDisplay. Only effects rack slot content values are
 * accepted; their rack type is stored, and then EffectsRackTypeChanged is raised.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Common
{
    public class EffectRackTypeViewModel : AssignerControlViewModel
    {
        public EffectRackTypeViewModel()
        {
        }

        private static readonly SeverityTraceSource Log = new SeverityTraceSource("EffectRackTypeViewModel");

        public EffectsRackType EffectsRackType
        {
            get => _effectsRackType;
            private set => _effectsRackType = value;
        }

        public event EventHandler EffectsRackTypeChanged;

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            // Any other event args type is logged as a warning and dropped, which leaves the
            // stored type as it was and raises no event.
            if (!(valueEventArgs is EffectsRackSlotContentValueEventArgs args))
            {
                ((TraceSource)Log).TraceEvent(TraceEventType.Warning, 0, "Invalid EventArgs");
                return;
            }

            EffectsRackType = args.EffectsRackType;

            // Raised for every accepted display value, even when the type is the same as before.
            OnEffectsRackTypeChanged();
        }

        private void OnEffectsRackTypeChanged()
        {
            EffectsRackTypeChanged?.Invoke(this, EventArgs.Empty);
        }

        EffectsRackType _effectsRackType;
    }
}
