namespace PRIRORA.NorsaRo
{
    using System.Diagnostics;
    using System.Collections.Generic;
    using Severity;
    
    using NetworkTypes;
    using AssignerLib;

    /// <summary>
    /// Assigner function for a soft key that sends a sequence of keyboard key commands
    /// </summary>
    public class KeyboardSoftKeyAssignerFunction : DisableableAssignerFunction
    {
        /// <summary>
        /// The key sequence to send
        /// </summary>
        private IReadOnlyList<HidKeyCommand> keySequence;

        /// <summary>
        /// Backs TileIdToUse
        /// </summary>
        private int? tileId;

        /// <summary>
        /// New instance of KeyboardSoftKeyAssignerFunction that is a soft key sending multiple keypresses
        /// </summary>
        /// <param name="name">Name of this assigner function</param>
        /// <param name="regularity">Regularity of this assigner function</param>
        /// <param name="regular">Regular of this assigner function</param>
        /// <param name="index">Index of this assigner function</param>
        /// <param name="legends">Legends of this assigner function </param>
        /// <param name="baseColour">The base colour</param>
        public KeyboardSoftKeyAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, LedColourType baseColour = LedColourType.Off)
            : base(name, regularity, regular, index, DisplayAs.AnalogPushbutton, null, InputValidity.Pot, OutputValidity.Bool, DisplayUnits.Bool, baseColour)
        {
            // Both legends and validity are set here, so a soft key built without a sequence
            // starts invalid.
            this.AddLegends(legends);

            this.SetValidity();
        }

        /// <summary>
        /// New instance of KeyboardSoftKeyAssignerFunction that is a soft key sending multiple keypresses
        /// </summary>
        /// <param name="name">Name of this assigner function</param>
        /// <param name="regularity">Regularity of this assigner function</param>
        /// <param name="regular">Regular of this assigner function</param>
        /// <param name="index">Index of this assigner function</param>
        /// <param name="legends">Legends of this assigner function</param>
        /// <param name="keySequence">The key sequence - an array of the {modifier, keyCode} array to send when the button is pressed</param>
        /// <param name="baseColour">The base colour</param>
        public KeyboardSoftKeyAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, IReadOnlyList<HidKeyCommand> keySequence, LedColourType baseColour = LedColourType.Off)
            : this(name, regularity, regular, index, legends, baseColour)
        {
            this.SetKeySequence(keySequence);
        }

        /// <summary>
        /// New instance of KeyboardSoftKeyAssignerFunction that is a soft key sending multiple keypresses
        /// </summary>
        /// <param name="name">Name of this assigner function</param>
        /// <param name="regularity">Regularity of this assigner function</param>
        /// <param name="regular">Regular of this assigner function</param>
        /// <param name="index">Index of this assigner function</param>
        /// <param name="legends">Legends of this assigner function</param>
        /// <param name="keyCommand">The key command - The {modifier, keyCode} to send when the button is pressed</param>
        /// <param name="baseColour">The base colour</param>
        public KeyboardSoftKeyAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, HidKeyCommand keyCommand, LedColourType baseColour = LedColourType.Off)
            : this(name, regularity, regular, index, legends, baseColour)
        {
            this.SetKeySequence(new HidKeyCommand[] { keyCommand });
        }

        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("KeyboardSoftKeyAssignerFunction", SourceLevels.Warning);

        /// <summary>
        /// Gets or sets TileIdToUse identify the tile that is requesting the key to be sent to the LFA0734
        /// </summary>
        protected int? TileIdToUse
        {
            get
            {
                return this.tileId;
            }

            set
            {
                this.tileId = value;
            }
        }

        /// <summary>
        /// Sets collection of KeyCombos values that will be called when the ViButton becomes active (e.g. pressed).
        /// The validity of this assigner function becomes true if there is at least one key command set
        /// </summary>
        /// <param name="keyCommandValue">the key command value to split into individual key commands and set the KeyComboMap</param>
        public void SetKeySequence(KeyCommandValueEventArgs keyCommandValue)
        {
            this.SetKeySequence(keyCommandValue.HidKeyCommandArrayValue);
        }

        /// <summary>
        /// Sets collection of KeyCombos values that will be called when the ViButton becomes active (e.g. pressed).
        /// The validity of this assigner function becomes true if there is at least one key command set
        /// </summary>
        /// <param name="keySequence">The key sequence - sequence of key commands to send to LFA0734</param>
        public void SetKeySequence(IReadOnlyList<HidKeyCommand> keySequence)
        {
            // Replaces the sequence in place; input arriving later uses the new list. Validity
            // follows: null or empty makes the function invalid.
            this.keySequence = keySequence;
            this.SetValidity();

            // The check avoids building the per-command trace strings when verbose tracing is off.
            if (KeyboardSoftKeyAssignerFunction.TraceSource.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                this.TraceKeySequence(keySequence);
            }
        }

        private void TraceKeySequence(IReadOnlyList<HidKeyCommand> keySequence)
        {
            KeyboardSoftKeyAssignerFunction.TraceSource.TraceEvent(
                TraceEventType.Verbose, 
                0, 
                string.Format("KeyCombo {0} got {1}array length {2}", this.Regular, keySequence == null ? "null " : string.Empty, keySequence?.Count ?? 0));
            if (keySequence != null)
            {
                foreach (var hidKeyCommand in keySequence)
                {
                    KeyboardSoftKeyAssignerFunction.TraceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format(" command: {0}", hidKeyCommand));
                }
            }
        }

        /// <summary>
        /// Only a sequence of exactly one command is held down while the key is pressed; null and
        /// longer sequences take the typed-sequence path.
        /// </summary>
        private bool IsSingleKeypressOnly(IReadOnlyList<HidKeyCommand> keySequence)
        {
            if (keySequence == null)
            {
                return false;
            }

            return keySequence.Count == 1;
        }

        /// <summary>
        /// React to input receiving data 
        /// </summary>
        /// <param name="e">Data for the input event</param>
        protected override void Input(ValueEventArgs e)
        {
            // Only switch edges drive this function; any other input is traced and dropped.
            var switchValue = e as SwitchValueEventArgs;
            if (switchValue == null)
            {
                KeyboardSoftKeyAssignerFunction.TraceSource.TraceEvent(TraceEventType.Warning, 0, string.Format("HidKeyboardSoftKey expected SwitchValueEventArgs, received {0}", e));
                return;
            }

            // An empty but non-null sequence passes this check; it leads to the loop below, which
            // then queues nothing.
            if (this.keySequence == null)
            {
                KeyboardSoftKeyAssignerFunction.TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Nothing to send to the keyboard");
                return;
            }

            // The LED follows the physical key even in multi-command mode, where only the press
            // sends keys.
            this.SendToDisplays(switchValue.SwitchValue == SwitchEventType.Press
                    ? LedValueEventArgs.On
                    : LedValueEventArgs.Off);

            // Single command: press sends the key and release sends the release, so the host sees
            // the key held as long as the button is.
            if (this.IsSingleKeypressOnly(this.keySequence))
            {
                // Single keypress - Always send the asserted or deasserted
                var keyCommandBlahBlah = this.keySequence[0];

                switch (switchValue.SwitchValue)
                {
                    case SwitchEventType.Press:
                        this.QueueKeySendRequest(keyCommandBlahBlah);
                        break;
                    case SwitchEventType.Release:
                        this.QueueKeySendRequest(null);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Multiple keypress pressed - send each keypress, then the deasserted
                if (switchValue.SwitchValue == SwitchEventType.Press)
                {
                    // Each command is followed by a release so the host sees discrete taps.
                    // Example: a sequence of 3 queues 6 sends, each at least 10 ms after the
                    // previous one.
                    foreach (var keyCommand in this.keySequence)
                    {
                        this.QueueKeySendRequest(keyCommand);
                        this.QueueKeySendRequest(null);
                    }
                }
            }
        }

        /// <summary>
        /// Send key {modifier|code}[0..n] to the LFA0734 
        /// </summary>
        /// <param name="keyCommand">key to send to the LFA0734</param>
        private void QueueKeySendRequest(HidKeyCommand keyCommand)
        {
            // The tile id is read when the request is queued, not when it is sent, so a later
            // change does not touch requests already waiting.
            KeyboardEmulationManager.TheKeyboardEmulationManager.QueueKeySendRequest(keyCommand, this.TileIdToUse);
        }

        /// <summary>
        /// set the assignment's validity based upon the keyboard emulation config value and availability and value of the HidKeyboardCommand parameter
        /// </summary>
        private void SetValidity()
        {
            // True only for a non-null list with at least one entry; a null list compares as
            // false.
            this.SetValidity(this.keySequence?.Count > 0);
        }
    }
}
