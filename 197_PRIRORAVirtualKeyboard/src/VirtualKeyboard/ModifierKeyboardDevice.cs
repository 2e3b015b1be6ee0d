namespace VirtualKeyboard
{
    using System.Windows.Input;

    /// <summary>
    /// The keyboard device that the on-screen keyboard's key events carry when a key is sent with modifiers: it
    /// reports the modifier keys set in <see cref="Modifiers"/> as held down and every other key as up, so a handler
    /// reading the event's device sees the sent gesture (Shift+A, Control+C...).
    /// </summary>
    internal sealed class ModifierKeyboardDevice : KeyboardDevice
    {
        private static ModifierKeyboardDevice s_device;

        private ModifierKeyboardDevice(InputManager inputManager)
            : base(inputManager)
        {
        }

        /// <summary>
        /// The device of the input manager of the calling (UI) thread.
        /// </summary>
        public static ModifierKeyboardDevice ResolveTreeNode
        {
            get { return s_device ?? (s_device = new ModifierKeyboardDevice(InputManager.Current)); }
        }

        public new ModifierKeys Modifiers { get; set; }

        protected override KeyStates GetKeyStatesFromSystem(Key key)
        {
            ModifierKeys modifier;
            switch (key)
            {
                case Key.LeftShift:
                case Key.RightShift:
                    modifier = ModifierKeys.Shift;
                    break;
                case Key.LeftCtrl:
                case Key.RightCtrl:
                    modifier = ModifierKeys.Control;
                    break;
                case Key.LeftAlt:
                case Key.RightAlt:
                    modifier = ModifierKeys.Alt;
                    break;
                case Key.LWin:
                case Key.RWin:
                    modifier = ModifierKeys.Windows;
                    break;
                default:
                    return KeyStates.None;
            }

            return (Modifiers & modifier) != 0 ? KeyStates.Down : KeyStates.None;
        }
    }
}
