namespace PRIRORA.DeviceManagement.IO.Leds
{
    using PRIRORA.Severity;
    using System.Diagnostics;
    using NetworkTypes;

    /// <summary>
    /// Models an LED on a Tile.<br/>
    /// Public methods are all thread safe.
    /// </summary>
    public abstract class TileLed : TileOutput
    {
        #region Members.

        /// <summary>
        /// An enumeration holding the valid LED states.
        /// </summary>
        public enum TileLedState : byte
        {
            /// <summary>
            /// Byte values sent to the Tile as the LED state. GetTileLedValueFromLedStatus maps
            /// LedStatus onto these.
            /// </summary>
            TileLedOff = 0,
            TileLedOn = 1,
            TileLedFlash = 2,
            TileLedFlashFast = 3,
            TileLedPulse = 4,
            TileLedPulseFast = 5
        }

        /// <summary>
        /// Maximum LED percentage value.
        /// </summary>
        private const double MaxLedPercent = 100.0;

        /// <summary>
        /// Minimum LED percentage value.
        /// </summary>
        private const double MinLedPercent = 0.0;

        /// <summary>
        /// Main LED colour.
        /// </summary>
        private LedColourType mainColour;

        /// <summary>
        /// Alt LED Colour.
        /// </summary>
        private LedColourType altColour;

        /// <summary>
        /// Holds whether this TileLed is currently displayed as part of the
        /// surface's backlight; null until first set.
        /// </summary>
        private bool? displayAsBacklit;

        /// <summary>
        /// The current LED status.
        /// </summary>
        private LedStatus ledStatus = LedStatus.Off;

        /// <summary>
        /// Main Percentage brightness level of LED.
        /// </summary>
        private double mainBrightnessPercent = 100.0;

        /// <summary>
        /// Alt percentage brightness level of LED.
        /// </summary>
        private double altBrightnessPercent;

        /// <summary>
        /// Optional. It stays null until SetAssignerOutputHandler is called, and the test and lock
        /// mode setters do nothing while it is null.
        /// </summary>
        private LedAssignerOutputHandler assignerOutputHandler;

        private static readonly SeverityTraceSource Ts = new SeverityTraceSource("TileLed", SourceLevels.Warning);

        /// <summary>
        /// Control for controlling LED behaviour during call updates. Used by AssignerIntegration
        /// </summary>
        protected LedAssignerOutputHandler AssignerOutputHandler
        {
            get { return this.assignerOutputHandler; }
            private set { this.assignerOutputHandler = value; }
        }

        private bool AssignerOutputHandlerAvailable()
        {
            return AssignerOutputHandler != null;
        }

        /// <summary>
        /// Set the Led Output Handler via Dependency injection
        /// </summary>
        /// <param name="ledHandler">See <see cref ="LedAssignerOutputHandler"/></param>
        public virtual void SetAssignerOutputHandler(LedAssignerOutputHandler ledHandler)
        {
            AssignerOutputHandler = ledHandler;
        }

        public void SetTestMode(bool inTestmode)
        {
            if (AssignerOutputHandlerAvailable())
            {
                AssignerOutputHandler.InTestMode = inTestmode;
            }
        }

        public void SetLockMode(bool inLockMode)
        {
            if (AssignerOutputHandlerAvailable())
            {
                AssignerOutputHandler.InLockMode = inLockMode;
            }
        }

        #endregion Members.

        #region Properties.

        /// <summary>
        /// Gets or sets a value indicating whether displayed as part of the backlight
        /// </summary>
        public bool DisplayAsBacklit
        {
            get
            {
                // An unset (null) state reads as false.
                return displayAsBacklit.GetValueOrDefault();
            }

            set
            {
                lock (m_lockObject)
                {
                    // Comparing with the nullable field means the first assignment, even of false,
                    // always calls SendBacklightState.
                    if (value != displayAsBacklit)
                    {
                        displayAsBacklit = value;

                        this.SendBacklightState();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the LED's main colour.
        /// </summary>
        public LedColourType MainColour
        {
            get { return mainColour; }

            set
            {
                lock (m_lockObject)
                {
                    if (value != mainColour)
                    {
                        mainColour = value;

                        this.SendMainColour();
                    }
                }
            }
        }

        /// <summary>
        /// Ensures thats the input is within the valid range.
        /// </summary>
        /// <param name="percent">An input that should be within 0-100.</param>
        /// <returns>A value if within the range; the closest boundary otherwise.</returns>
        private double ConstrainLedPercent(double percent)
        {
            // Out-of-range values are clamped and logged, never rejected. For example, 150 becomes
            // 100 and -5 becomes 0.
            if (percent > MaxLedPercent)
            {
                Ts.TraceEvent(TraceEventType.Warning, 0, "TileLed trying to set percentage {0}. Limiting to 100", percent);
                percent = MaxLedPercent;
            }

            if (percent < MinLedPercent)
            {
                Ts.TraceEvent(TraceEventType.Warning, 0, "TileLed trying to set percentage {0}. Limiting to 0", percent);
                percent = MinLedPercent;
            }

            return percent;
        }

        /// <summary>
        /// Gets or sets the LED's main brightness percentage.
        /// </summary>
        /// <value>The brightness percentage.</value>
        public double MainBrightnessPercentage
        {
            get { return mainBrightnessPercent; }

            set
            {
                // Clamping happens outside the lock because it reads only constants and the
                // argument.
                var brightness = ConstrainLedPercent(value);

                lock (m_lockObject)
                {
                    // Exact double comparison: only a change after clamping triggers a send.
                    if (brightness != mainBrightnessPercent)
                    {
                        mainBrightnessPercent = brightness;

                        this.SendMainBrightness();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the LED's alt colour.
        /// </summary>
        public LedColourType AltColour
        {
            get { return altColour; }

            set
            {
                lock (m_lockObject)
                {
                    if (value != altColour)
                    {
                        altColour = value;
                        this.SendAltColour();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the LED's alt brightness percentage.
        /// </summary>
        /// <value>The brightness percentage.</value>
        public double AltBrightnessPercentage
        {
            get { return altBrightnessPercent; }

            set
            {
                var brightness = ConstrainLedPercent(value);

                lock (m_lockObject)
                {
                    if (brightness != altBrightnessPercent)
                    {
                        altBrightnessPercent = brightness;

                        this.SendAltBrightness();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the LED's LED state.<br/>
        /// This is how the LED is visualised, e.g. on, dim, flashing, etc.
        /// </summary>
        public LedStatus LedStatus
        {
            get { return ledStatus; }

            set
            {
                lock (m_lockObject)
                {
                    if (value != ledStatus)
                    {
                        ledStatus = value;

                        this.SendLedStatus();
                    }
                }
            }
        }

        #endregion Properties.

        /// <summary>
        /// Initializes a new instance of the <see cref="TileLed"/> class.
        /// </summary>
        /// <param name="tile">The underlying transport.</param>
        /// <param name="num">Unique identifier for controlling the LED.</param>
        protected TileLed(PriroraDevice tile, int num)
            : base(tile, num)
        {
            // Main starts at full brightness and alt at zero. These repeat the field initial
            // values.
            mainBrightnessPercent = MaxLedPercent;
            altBrightnessPercent = MinLedPercent;
        }

        /// <summary>
        /// Resends all the LED state to the Tile.
        /// </summary>
        public override void Resend()
        {
            // Forces every aspect out in turn. Each Send method is a no-op here and is overridden
            // by derived LEDs.
            lock (m_lockObject)
            {
                // Resend Main & Alt colours ...
                this.SendMainColour(true);
                this.SendAltColour(true);

                // Resend brightness levels ...
                this.SendMainBrightness(true);
                this.SendAltBrightness(true);

                // ... led status
                this.SendLedStatus(true);

                // Send backlight state
                this.SendBacklightState(true);
            }
        }

        /// <summary>
        /// Converts the LED status to the correct tile value.
        /// </summary>
        /// <param name="status">The LedStatus to be converted.</param>
        /// <returns>The value to be sent to tiles.</returns>
        public static byte GetTileLedValueFromLedStatus(LedStatus status)
        {
            byte value;
            // A status with no case here, such as dim, is sent as Off and logged as an error.
            switch (status)
            {
                case LedStatus.Off:
                    value = (byte)TileLedState.TileLedOff;
                    break;
                case LedStatus.On:
                    value = (byte)TileLedState.TileLedOn;
                    break;
                case LedStatus.FlashDisplayStatusOn:
                    value = (byte)TileLedState.TileLedFlash;
                    break;
                case LedStatus.FlashFastDisplayStatusOn:
                    value = (byte)TileLedState.TileLedFlashFast;
                    break;
                case LedStatus.PulseDisplayStatusOff:
                    value = (byte)TileLedState.TileLedPulse;
                    break;
                case LedStatus.PulseFastDisplayStatusOff:
                    value = (byte)TileLedState.TileLedPulseFast;
                    break;
                default:
                    value = (byte)TileLedState.TileLedOff;
                    Ts.TraceEvent(TraceEventType.Error, "GetLedValueFromLedStatus called with unsupported LedStatus {0}", status);
                    break;
            }
            return value;
        }

        #region Protected methods.

        /// <summary>
        /// Function used to handle sending alt colour to tile.<br/>
        /// Because this method is optional, it is defined as one that does nothing.
        /// </summary>
        /// <param name="forceSend">If true instructs tile immediately.</param>
        protected virtual void SendAltColour(bool forceSend = false)
        {
        }

        /// <summary>
        /// Instructs Tile of Main colour.<br/>
        /// </summary>
        protected virtual void SendMainColour(bool forceSend = false)
        {
        }

        /// <summary>
        /// Instructs Tile of Main brightness.<br/>
        /// Some devises may not support variable brightness.
        /// </summary>
        /// <param name="forceSend">If true, instruct tile immediately.</param>
        protected virtual void SendMainBrightness(bool forceSend = false)
        {
        }

        /// <summary>
        /// Instructs Tile of alt brightness.<br/>
        /// Some devises may not support variable brightness.
        /// </summary>
        /// <param name="forceSend">If true, instruct tile immediately.</param>
        protected virtual void SendAltBrightness(bool forceSend = false)
        {
        }
        #endregion Protected methods.

        /// <summary>
        /// Sends backlight state to Tile.<br/>
        /// Called when the backlight status has been set.
        /// </summary>
        /// <param name="forceSend">If true, instruct the Tile.</param>
        protected virtual void SendBacklightState(bool forceSend = false)
        {
        }

        /// <summary>
        /// Sends LED status to Tile.<br/>
        /// Called when the LED status has been set. 
        /// </summary>
        /// <param name="forceSend">Force command on first use.</param>
        protected abstract void SendLedStatus(bool forceSend = false);

        /// <summary>
        /// Gets whether the LED supports variable brightness.
        /// </summary>
        public abstract bool SupportsVariableBrightness { get; }
    }
}
