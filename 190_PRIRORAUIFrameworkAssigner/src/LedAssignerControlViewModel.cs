/*
 * Drives an LED view from LED values. HandleDisplay sets the on state, colour and status, and
 * HandlePrepare switches the LED off when output is not valid. The Status setter subscribes to the
 * shared FlashThread event only for flashing statuses, and ReceiveFlashSignal then toggles
 * BoolLedState from the flash phase. BoolStateChanged is raised after PropertyChanged whenever
 * BoolLedState really changes.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using DisplayUtils;
    using NetworkTypes;

    /// <summary>
    /// Uses the value of a channel as a binary state.
    /// </summary>
    public class LedAssignerControlViewModel : AssignerControlViewModel, IHasBoolLedStateAndMainColour
    {
        private bool m_State;
        private LedStatus m_Status;

        public LedAssignerControlViewModel()
        {
        }

        /// <summary>What the LED shows, for its view (183's fan and power supply status LEDs).</summary>
        public PRIRORA.UIFramework.Properties.ControlMetadata Metadata { get; } = new PRIRORA.UIFramework.Properties.ControlMetadata();

        public bool BoolLedState
        {
            get
            {
                return this.m_State;
            }

            set
            {
                if (value == this.m_State)
                {
                    return;
                }

                this.m_State = value;
                this.OnPropertyChanged(nameof(this.BoolLedState));
                this.OnBoolStateChanged();
            }
        }

        public event EventHandler BoolStateChanged;

        protected virtual void OnBoolStateChanged()
        {
            this.BoolStateChanged?.Invoke(this, EventArgs.Empty);
        }

        public LedStatus Status
        {
            get
            {
                return this.m_Status;
            }

            set
            {
                if (value == this.m_Status)
                {
                    return;
                }

                this.m_Status = value;
                // Steady and off statuses drop the flash subscription. Any status not listed here
                // leaves the subscription as it was.
                switch (this.m_Status)
                {
                    case LedStatus.NotFlashing:
                    case LedStatus.NotFlashing_UserDefinedColour_1:
                    case LedStatus.NotFlashing_UserDefinedColour_2:
                    case LedStatus.Off:
                        Singleton<FlashThread>.Instance.Event -= this.ReceiveFlashSignal;
                        break;
                    case LedStatus.FlashOnOff:
                    case LedStatus.FlashOnOffFast:
                    case LedStatus.FlashOnOff_UserDefinedColour_1:
                    case LedStatus.FlashOnOffFast_UserDefinedColour_1:
                        // Removing before adding keeps a single subscription when moving from one
                        // flashing status to another, for example from FlashOnOff to
                        // FlashOnOffFast.
                        Singleton<FlashThread>.Instance.Event -= this.ReceiveFlashSignal;
                        Singleton<FlashThread>.Instance.Event += this.ReceiveFlashSignal;
                        break;
                }
                this.OnPropertyChanged(nameof(this.Status));
            }
        }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            // Only an invalid output changes anything here; a valid one leaves the state to
            // HandleDisplay.
            if (e.OutputValid != OutputValidity.Valid)
            {
                this.BoolLedState = false;
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            // Values of any other type are ignored, leaving state, colour and status unchanged.
            var led = e as LedValueEventArgs;
            if (led != null)
            {
                var colour = LedColour.GetDisplayColour(led.MainColour, this.BaseColour);
                // No need to raise value changed event unless the LED's state has changed.
                this.BoolLedState = this.OutputValid == OutputValidity.Valid && led.LedStatus != LedStatus.Off;
                this.MainColour = colour;
                // Status is set after BoolLedState. For a flashing status with valid output, the
                // LED is therefore first shown on, and the flash events take over from there.
                this.Status = led.LedStatus;
            }
        }

        private void ReceiveFlashSignal(object sender, FlashDataEventArgs e)
        {
            this.UpdateUI(() =>
            {
                if (this.OutputValid == OutputValidity.Valid)
                {
                    // Normal flashing follows FlashOn and fast flashing follows FastFlashOn. For
                    // any other status, or while output is invalid, the state is left alone.
                    if (this.Status == LedStatus.FlashOnOff || this.Status == LedStatus.FlashOnOff_UserDefinedColour_1)
                    {
                        this.BoolLedState = e.FlashOn;
                    }
                    else if (this.Status == LedStatus.FlashOnOffFast || this.Status == LedStatus.FlashOnOffFast_UserDefinedColour_1)
                    {
                        this.BoolLedState = e.FastFlashOn;
                    }
                }
            }, false);
        }
    }
}
