/*
 * Shows a control's value as one bool taken from several kinds of display event, and sends
 * requested values back to the control. Any other event type leaves the value unchanged.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public class BoolAssignerControlViewModel : AssignerControlViewModel
    {
        private bool _boolValue;

        public event EventHandler BoolValueChanged;

        public bool BoolValue
        {
            get => _boolValue;
            protected set
            {
                if (value == _boolValue)
                {
                    return;
                }

                _boolValue = value;
                OnPropertyChanged(nameof(BoolValue));
                OnBoolValueChanged();
            }
        }

        protected virtual void OnBoolValueChanged()
        {
            BoolValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This only sends the request. BoolValue changes when a display event comes back, and
        /// nothing is sent if no control is assigned.
        /// </summary>
        public void RequestSetValue(bool newBoolValue)
        {
            ((AssignableControl)EventAssignerControl)?.Send(new BoolValueEventArgs(newBoolValue));
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            switch (e)
            {
            case BoolValueEventArgs boolValueEventArgs:
                BoolValue = boolValueEventArgs.BoolValue;
                break;

            case IntValueEventArgs intValueEventArgs:
                // Only positive values count as true, so 0 and negative values give false.
                BoolValue = intValueEventArgs.IntValue > 0;
                break;

            case RealValueEventArgs realValueEventArgs:
                BoolValue = realValueEventArgs.RealValueAsInt > 0;
                break;

            case LedValueEventArgs ledValue:
                SetBoolValueFromLedValueEventArgs(ledValue);
                break;
            }
        }

        /// <summary>
        /// Any LED status other than LedOff counts as on. Subclasses can override this to read the
        /// LED args differently.
        /// </summary>
        protected virtual void SetBoolValueFromLedValueEventArgs(LedValueEventArgs ledValue)
        {
            BoolValue = ledValue.LedStatus != LedStatus.LedOff;
        }
    }
}
