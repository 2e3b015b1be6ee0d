/*
 * Mirrors a sample-rate enum setting. Prepare args supply the valid rates, and display args set
 * the current value, raising ValueChanged and PropertyChanged only on a change. RequestSetInServer
 * sends a rate only if it is in the supported list, and args of any other type are ignored.
 */
namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using System.Linq;
    using NetworkTypes;

    public class SampleRateAssignerControlViewModel : AssignerControlViewModel
    {
        private SampleRate m_value;

        public SampleRate Value
        {
            get => this.m_value;
            private set
            {
                if (this.m_value == value)
                {
                    return;
                }

                this.m_value = value;
                this.OnValueChanged();
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts empty, so every request is rejected until the first enum prepare arrives.
        /// </summary>
        private SampleRate[] m_supportedValues = Array.Empty<SampleRate>();

        public SampleRate[] SupportedValues
        {
            get => this.m_supportedValues;
            private set
            {
                this.m_supportedValues = value;
                this.OnPropertyChanged();
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (e is not EnumValueEventArgs<SampleRate> enumValueEventArgs)
            {
                return;
            }

            this.Value = enumValueEventArgs.EnumValue;
        }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            if (e is not EnumPrepareEventArgs<SampleRate> enumPrepareEventArgs)
            {
                return;
            }

            // Cloned so later changes to the args' array don't alter the supported list.
            this.SupportedValues = (SampleRate[])enumPrepareEventArgs.ValidEnumEntries.Clone();
        }

        public event EventHandler ValueChanged;

        private void OnValueChanged()
        {
            this.ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RequestSetInServer(SampleRate requestValue)
        {
            // Checked against the list from the most recent prepare.
            if (!this.SupportedValues.Contains(requestValue))
            {
                // Requested sample rate is not in the list of currently valid sample rates
                return;
            }

            EnumValueEventArgs<SampleRate> effectiveSetInServerArgs = new(requestValue);
            // Nothing is sent before the control is built.
            this.EventAssignerControl?.Send(effectiveSetInServerArgs);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Removes all ValueChanged subscribers on dispose so none are called or kept
                    // alive afterwards.
                    this.ValueChanged = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
