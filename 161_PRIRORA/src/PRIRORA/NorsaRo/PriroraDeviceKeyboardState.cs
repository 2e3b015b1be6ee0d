namespace PRIRORA.NorsaRo
{
    using NetworkTypes;

    /// <summary>
    /// Holds the state of the keyboard that is used to set the state of the LFA0734 
    /// It is based upon the generic HidKeyboardState, but allows for multiple modifier keys to be set
    /// </summary>
    public class PriroraDeviceKeyboardState
    {
        /// <summary>
        /// Modifiers are held as one value, so several modifier keys can be pressed together in a
        /// single state.
        /// </summary>
        private readonly HidKeyboardModifierKeys modifierKeys;
        private readonly HidKeyboardKeyCode keyCode;

        /// <summary>
        /// Initializes a new instance of the <see cref="PriroraDeviceKeyboardState"/> class
        /// </summary>
        /// <param name="modifier">The HID keyboard modifiers i.e. shift etc.</param>
        /// <param name="pressedKey">The pressed key</param>
        public PriroraDeviceKeyboardState(HidKeyboardModifierKeys modifier = 0, HidKeyboardKeyCode pressedKey = 0)
        {
            this.modifierKeys = modifier;
            this.keyCode = pressedKey;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PriroraDeviceKeyboardState"/> class from a hidKeyCommand which contains a single modifier and keycode
        /// </summary>
        /// <param name="hidKeyCommand">HID key command</param>
        public PriroraDeviceKeyboardState(HidKeyCommand hidKeyCommand)
        {
            // Requires a non-null command; KeyboardEmulationManager handles null by sending
            // ReleaseCombo instead of calling this.
            this.modifierKeys = hidKeyCommand.Modifiers;
            this.keyCode = hidKeyCommand.HidKeyCode;
        }

        /// <summary>
        /// a static KeyboardState that releases all modifiers and keys i.e.zero
        /// </summary>
        public static readonly PriroraDeviceKeyboardState ReleaseCombo = new PriroraDeviceKeyboardState(0, 0);

        /// <summary>
        /// Gets HidKeyboardModifierKeys
        /// </summary>
        public HidKeyboardModifierKeys HidKeyboardModifierKeys => this.modifierKeys;

        /// <summary>
        /// Gets HidKeyboardKeyCode
        /// </summary>
        public HidKeyboardKeyCode HidKeyboardKeyCode => this.keyCode;

        /// <summary>
        /// Formatting
        /// </summary>
        /// <returns>String format for the KeyboardState</returns>
        public override string ToString()
        {
            return string.Format("{0} | {1}", this.HidKeyboardModifierKeys, this.HidKeyboardKeyCode);
        }
    }
}
