namespace PRIRORA.DeviceManagement.IO.Leds
{
    using PRIRORA.Severity;
    using NetworkTypes;

    /// <summary>
    /// Models an RGB LED on a specific Tile.
    /// Public methods are all thread safe.
    /// </summary>
    public abstract class RgbLed : TileLed
    {
        /// <summary>
        /// Custom user-defined main RGB
        /// </summary>
        private Rgb customMainRgb;

        /// <summary>
        /// Last values sent to the Tile. UpdateTile compares against these so only changed parts
        /// are sent, unless forceSend is set.
        /// </summary>
        private Rgb lastMainRgb;
        private Rgb lastAltRgb;

        /// <summary>
        /// Null until the first send, so the first LED value never compares equal and is always
        /// sent.
        /// </summary>
        private byte? lastLedValue;

        /// <summary>
        /// Sends the given main Rgb values to the Tile.
        /// </summary>
        /// <param name="rgbColour">Rgb colour to send to Tile.</param>
        protected abstract void SendMainRgbToTile(Rgb rgbColour);

        /// <summary>
        /// Sends the given alt Rgb values to the Tile.
        /// </summary>
        /// <param name="rgbColour">Rgb colour to send to Tile.</param>
        protected abstract void SendAltRgbToTile(Rgb rgbColour);

        /// <summary>
        /// Sends the given LED value to the Tile.
        /// </summary>
        /// <param name="ledValue">LED value to send to Tile.</param>
        protected abstract void SendLedValueToTile(byte ledValue);


        /// <summary>
        /// Initializes a new instance of the <see cref="RgbLed"/> class.
        /// </summary>
        /// <param name="tile">The underlying transport.</param>
        /// <param name="num">Unique identifier for controlling the LED.</param>
        protected RgbLed(PriroraDevice tile, int num)
            : base(tile, num)
        {
        }


        /// <summary>
        /// Resends the brightness levels and forces the colours and LED value to be sent to the Tile.
        /// </summary>
        public override void Resend()
        {
            // Brightness goes first, then UpdateTile(true). Both paths end in UpdateTile, so a
            // full resend sends the colours and LED value more than once.
            lock (m_lockObject)
            {
                // Resend brightness levels ...
                SendMainBrightness(true);
                SendAltBrightness(true);

                // ... and force the colours and LED value to be sent
                UpdateTile(true);
            }
        }

        #region Protected methods.

        /// <summary>
        /// Sends backlight state to Tile.<br/>
        /// Called when the backlight status has been set.
        /// </summary>
        /// <param name="forceSend">If true, instruct the Tile.</param>
        protected sealed override void SendBacklightState(bool forceSend = false)
        {
            UpdateTile(forceSend);
        }

        /// <summary>
        /// Sends RGB LED status to Tile.<br/>
        /// Called when the RGB LED status has been set.
        /// </summary>
        /// <param name="forceSend">Force command on first use.</param>
        protected sealed override void SendLedStatus(bool forceSend = false)
        {
            UpdateTile(forceSend);
        }

        /// <summary>
        /// Instructs Tile of Main colour.<br/>
        /// </summary>
        protected sealed override void SendMainColour(bool forceSend = false)
        {
            UpdateTile(forceSend);
        }

        /// <summary>
        /// Sends alt colour to Tile.<br/>
        /// </summary>
        /// <param name="forceSend">If true, instruct the Tile.</param>
        protected sealed override void SendAltColour(bool forceSend = false)
        {
            UpdateTile(forceSend);
        }
        #endregion Protected methods.

        /// <summary>
        /// RGB is simplified to be on or off thus not supporting variable brightness.
        /// </summary>
        public sealed override bool SupportsVariableBrightness
        {
            get { return false; }
        }

        /// <summary>
        /// Variable brightness is not supported; a brightness of zero switches the LED off.
        /// </summary>
        /// <param name="forceSend">Forces sending of a message of the brightness.</param>
        protected override void SendMainBrightness(bool forceSend = false)
        {
            UpdateTile(forceSend);
        }

        /// <summary>
        /// Sets the main colour for the button to a color not defined in <see cref="LedColourType"/>
        /// </summary>
        /// <param name="customRgb">Colour to display the button</param>
        public void SetMainCustomRgb(Rgb customRgb)
        {
            lock (m_lockObject)
            {
                // Rgb is compared by value here. An unchanged custom colour causes no traffic.
                if (customRgb != this.customMainRgb)
                {
                    this.customMainRgb = customRgb;

                    // Update on the next UpdateTile
                    this.UpdateTile(false);
                }
            }
        }

        /// <summary>
        /// Sends the rgb and led value to tile if any value has changed
        /// </summary>
        /// <param name="forceSend">Set to to true if you want to force sending the main rgb, alt rgb and led values to the tile.</param>
        private void UpdateTile(bool forceSend)
        {
            lock (m_lockObject)
            {
                Rgb mainRgbColour, altRgbColour;
                byte ledStatusValue;

                // Backlit display overrides the LED status and both colours: main and alt take the
                // surface backlight colour, and the LED is held solid on (value 1).
                if (DisplayAsBacklit)
                {
                    mainRgbColour = PriroraDeviceManager.BacklightColourRgb;
                    altRgbColour = PriroraDeviceManager.BacklightColourRgb;
                    ledStatusValue = 1;
                }
                else
                {
                    // Converts user-speak to display-speak:
                    LedStatus requestedStatus = LedStatus;
                    LedStatus displayStatus = requestedStatus;

                    // Brightness is only on or off here, so zero forces Off whatever status was
                    // requested. Any non-zero brightness shows at full level.
                    if (MainBrightnessPercentage == 0)
                    {
                        displayStatus = LedStatus.Off;
                    }
                    else if (requestedStatus == LedStatus.PulseDisplayStatusOff)
                    {
                        displayStatus = LedStatus.FlashDisplayStatusOn;
                    }
                    else if (requestedStatus == LedStatus.PulseFastDisplayStatusOff)
                    {
                        displayStatus = LedStatus.FlashFastDisplayStatusOn;
                    }
                    else if (requestedStatus == LedStatus.SolidDisplayStatusDim)
                    {
                        displayStatus = LedStatus.On;
                    }

                    // A custom main colour, once set, takes priority over MainColour and ignores
                    // dimming. The alt colour has no custom override.
                    mainRgbColour = customMainRgb ?? (requestedStatus == LedStatus.SolidDisplayStatusDim ? MainColour.ToTileDimRgb() : MainColour.ToTileRgb());
                    altRgbColour = requestedStatus == LedStatus.SolidDisplayStatusDim ? AltColour.ToTileDimRgb() : AltColour.ToTileRgb();
                    ledStatusValue = GetTileLedValueFromLedStatus(displayStatus);
                }

                // Main, alt and LED value are each sent only when they differ from the last sent
                // value, or when forcing.
                if (mainRgbColour != lastMainRgb || forceSend)
                {
                    this.lastMainRgb = mainRgbColour;
                    SendMainRgbToTile(mainRgbColour);
                }

                if (altRgbColour != lastAltRgb || forceSend)
                {
                    this.lastAltRgb = altRgbColour;
                    SendAltRgbToTile(altRgbColour);
                }

                if (ledStatusValue != lastLedValue || forceSend)
                {
                    lastLedValue = ledStatusValue;
                    SendLedValueToTile(ledStatusValue);
                }
            }
        }
    }
}
