using System;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Processes general assigner Prepare/Display and forwards as relevant for driving a single LED.
    /// </summary>
    public class LedAssignerOutputHandler : IDisplayer
    {
        /// <summary>
        /// Configuration flags for <seealso cref="TileLed"/> instances.
        /// </summary>
        [Flags]
        public enum Flags
        {
            None = 0x0,
            /// <summary>
            /// If this flag is set then backlight signalling is overridden to unlit, 
            /// such that Assigners don't turn on the tile backlit LEDs where supported.
            /// </summary>
            DisableBacklight = 0x1,

            /// <summary>
            /// If this flag is set then Assigner Displays are ignored and LED is left alone
            /// while not in test mode.
            /// </summary>
            IgnoreDisplayUpdates = 0x2,
            // The broadcast channel tiles (193) name the flag of their menu arrow keys, whose LEDs the tile drives
            // itself, by what the keys do.
            UpdateDuringHold = IgnoreDisplayUpdates,
            TreatMomentaryAsTimed = IgnoreDisplayUpdates,
        }

        private readonly TileLed tileLed;

        private ValueEventArgs lastValue;

        private LedColourType lastBaseColor;
        private readonly bool disableBacklightAtStartup;
        private readonly bool ignoreDisplayUpdatesWhileNotInTestMode;
        private bool ignoreDisplayUpdatesWhileInTestMode;
        private bool disableBacklight;
        private bool testMode;

        private OutputValidity outputValidity = OutputValidity.Invalid;
        private InputValidity inputValidity = InputValidity.Invalid;

        /// <summary>
        /// Lock mode forces the backlight off.
        /// </summary>
        public bool InLockMode
        {
            get { return inLockMode; }
            set
            {
                inLockMode = value;
                // Leaving lock mode restores only the startup setting and overrides a test mode
                // that is still on.
                disableBacklight = value || disableBacklightAtStartup;

                // Null after every prepare, so lock changes take effect on the next value.
                if (lastValue != null)
                {
                    // Will force backlight to be turned off if lock mode has engaged
                    HandleDisplay(lastValue);
                }
            }
        }

        private bool inLockMode;

        /// <summary>
        /// Test mode forces the backlight off and lets display updates through.
        /// </summary>
        public bool InTestMode
        {
            get { return testMode; }
            set
            {
                testMode = value;
                if (value)
                {
                    // Test mode lets updates through even when IgnoreDisplayUpdates was
                    // configured.
                    disableBacklight = true;
                    ignoreDisplayUpdatesWhileInTestMode = false;
                }
                else
                {
                    disableBacklight = disableBacklightAtStartup;
                    ignoreDisplayUpdatesWhileInTestMode = ignoreDisplayUpdatesWhileNotInTestMode;
                }
            }
        }

        /// <summary>
        /// Initializes a new LedAssignerOutputHandler instance to drive the contained TileLed with incoming A-R values.
        /// </summary>
        /// <param name="tileLed">The TileLed instance to drive with incoming A-R values.</param>
        /// <param name="flags">Configuration flags.</param>
        public LedAssignerOutputHandler(TileLed tileLed, Flags flags = Flags.None)
        {
            this.disableBacklight = this.disableBacklightAtStartup = (flags.HasFlag(Flags.DisableBacklight));
            this.ignoreDisplayUpdatesWhileInTestMode = this.ignoreDisplayUpdatesWhileNotInTestMode = flags.HasFlag(Flags.IgnoreDisplayUpdates);
            this.tileLed = tileLed;
            // Registers this handler with the LED, tying the two together.
            tileLed.SetAssignerOutputHandler(this);

            // Subscribed to a static event and never removed, so the handler lives as long as the
            // process.
            PriroraDeviceManager.BacklightColourChanged += BacklightColourChanged;
        }

        void BacklightColourChanged(object sender, EventArgs e)
        {
            if (lastValue != null)
            {
                HandleDisplay(lastValue);
            }
        }

        void IDisplayer.RequestPrepare(PrepareEventArgs e)
        {
            this.HandlePrepare(e);
        }

        /// <summary>
        /// This method is being called for each new PrepareEventArgs that arrive
        /// </summary>
        /// <param name="e">PrepareEventArgs class, which carries all values that come with the current prepare event</param>
        public void HandlePrepare(PrepareEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            var ledRing = this.tileLed;
            outputValidity = e.OutputValid;
            inputValidity = e.InputValid;
            lastBaseColor = e.BaseColour;

            // The backlight depends on input validity, while values shown in HandleDisplay depend
            // on output validity.
            if (inputValidity != InputValidity.LocalControl || disableBacklight)
            {
                ledRing.LedStatus = LedStatus.Off;
                ledRing.MainColour = LedColourType.Off;
                ledRing.DisplayAsBacklit = false;
            }
            else
            {
                ledRing.DisplayAsBacklit = true;
            }

            // Cleared so a lock or backlight change does not replay a value from before this
            // prepare.
            lastValue = null;

            return;
        }

        void IDisplayer.RequestDisplayValue(ValueEventArgs e, bool? bitChanged, uint? bitIndex)
        {
            this.HandleDisplay(e);
        }

        /// <summary>
        /// Shows an incoming LED value on the LED.
        /// </summary>
        /// <param name="e">The value to display.</param>
        public void HandleDisplay(ValueEventArgs e)
        {
            LedValueEventArgs ledValue = e as LedValueEventArgs;
            if (ledValue == null)
            {
                return;
            }

            // Stored even when ignored, so backlight changes can replay it.
            lastValue = e;

            var tileLed = this.tileLed;

            if (outputValidity == OutputValidity.LocalControl && ledValue.LedStatus != LedStatus.Off)
            {
                // Despite its name, this flag also holds the configured ignore setting while not
                // in test mode.
                if (!ignoreDisplayUpdatesWhileInTestMode)
                {
                    // If both the main colour and the base colour are off we display black
                    LedColourType color;
                    // Black is used instead of Off so the LED lights rather than showing off.
                    if (ledValue.MainColour == LedColourType.Off && lastBaseColor == LedColourType.Off)
                    {
                        color = LedColourType.Black;
                    }
                    else
                    {
                        color = LedColour.GetDisplayColour(ledValue.MainColour, lastBaseColor);
                    }

                    tileLed.MainColour = color;
                    tileLed.DisplayAsBacklit = false;
                    tileLed.AltColour = ledValue.AltColour;
                    tileLed.LedStatus = ledValue.LedStatus;
                }
            }
            else
            {
                // off or disabled slots
                if (inputValidity != InputValidity.LocalControl || disableBacklight)
                {
                    tileLed.LedStatus = LedStatus.Off;
                    tileLed.DisplayAsBacklit = false;
                }
                else
                {
                    tileLed.DisplayAsBacklit = true;
                }
            }
        }
    }
}
