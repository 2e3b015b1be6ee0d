/*
 * Simulates typing into a WPF element by raising routed key and text events on it directly.
 * Send(text) parses the string through SendKeysParser into KeyPressInfo items and sends them one
 * by one. For a single key, Send picks the keyboard device, the primary one or a modifier device
 * when modifiers are given, and RaiseKeyEvents raises PreviewKeyDown, KeyDown, the text input,
 * PreviewKeyUp and KeyUp in that order. The text comes from the KeyboardLayout lookup, with the
 * key's converter name as fallback, and none is sent for Control or Alt combinations or for
 * navigation and editing keys. SendInput raises PreviewTextInput and then TextInput with the same
 * arguments.
 */
using System.Windows.Input;
using System.Windows;

namespace PRIRORA.VirtualKeyboard
{
    public static class SendKeys
    {
        public static void Send(this UIElement element, string text) {
            // parse the text into individual key requests and send each one
            foreach (KeyPressInfo pars in SendKeysParser.Parse(text))
                Send(element, pars.Key, pars.Modifiers);
        }

        public static void Send(this UIElement element, Key key, ModifierKeys modifiers = ModifierKeys.None) {
            KeyboardDevice keyboardDevice = InputManager.Current.PrimaryKeyboardDevice;

            if (modifiers != ModifierKeys.None) {
                // With modifiers present, the device from ModifierKeyboardDevice.ResolveTreeNode
                // is given the modifiers and used for the key events in place of the primary
                // device.
                var modifierDevice = global::VirtualKeyboard.ModifierKeyboardDevice.ResolveTreeNode;
                modifierDevice.Modifiers = modifiers;
                keyboardDevice = modifierDevice;
            }
            RaiseKeyEvents(element, key, modifiers, keyboardDevice);
        }

        public static void SendInput(this UIElement element, string text) {
            var inputManager = InputManager.Current;
            var inputDevice = inputManager.PrimaryKeyboardDevice;

            var composition = new TextComposition(inputManager, element, text);
            var args = new TextCompositionEventArgs(inputDevice, composition);

            // One args object serves both events, so a PreviewTextInput handler that marks it
            // handled also stops TextInput from reaching handlers that do not listen for handled
            // events.
            args.RoutedEvent = UIElement.PreviewTextInputEvent;
            element.RaiseEvent(args);

            args.RoutedEvent = UIElement.TextInputEvent;
            element.RaiseEvent(args);
        }

        private static void RaiseKeyEvents(UIElement element, Key key, ModifierKeys modifiers, KeyboardDevice keyboardDevice) {
            PresentationSource source = PresentationSource.FromVisual(element);
            int timestamp = System.Environment.TickCount;

            // One KeyEventArgs is reused for all four key events, so Handled set during the down
            // events is still set when the up events are raised.
            KeyEventArgs ke = new KeyEventArgs(keyboardDevice, source, timestamp, key);

            ke.RoutedEvent = Keyboard.PreviewKeyDownEvent;
            element.RaiseEvent(ke);

            ke.RoutedEvent = Keyboard.KeyDownEvent;
            element.RaiseEvent(ke);

            // The text is sent between KeyDown and KeyUp, the same order in which real typing
            // produces it.
            SendTextForKey(element, key, modifiers, keyboardDevice);

            ke.RoutedEvent = Keyboard.PreviewKeyUpEvent;
            element.RaiseEvent(ke);

            ke.RoutedEvent = Keyboard.KeyUpEvent;
            element.RaiseEvent(ke);
        }

        private static void SendTextForKey(UIElement element, Key key, ModifierKeys modifiers, KeyboardDevice keyboardDevice) {
            // control and alt combinations produce no text input
            if (modifiers.HasFlag(ModifierKeys.Control) || modifiers.HasFlag(ModifierKeys.Alt))
                return;

            // get the string representation of the given key
            string text = KeyboardLayout.Instance.GetInputForGesture(new KeyPressInfo(key, modifiers));

            // An empty result from the layout falls back to GetKeyText, which returns "" for
            // navigation and editing keys, so those keys send only key events.
            if (text == "")
                text = GetKeyText(key);

            // if we havent got anything to send, we're done
            if (string.IsNullOrEmpty(text.Trim()))
                return;

            // Exactly Shift gives upper case and any other set gives lower case: if the layout
            // returns "" for Key.A, KeyConverter yields "A", which becomes "a" with no modifiers
            // and "A" with Shift.
            text = modifiers == ModifierKeys.Shift ? text.ToUpperInvariant() : text.ToLowerInvariant();

            SendInput(element, text);
        }

        /// <summary>
        /// Space, Tab, Return, Back, Escape, Delete, Insert and the paging and arrow keys map to
        /// ""; every other key uses its invariant KeyConverter name.
        /// </summary>
        private static string GetKeyText(Key key) {
            switch (key) {
                case Key.Back:
                case Key.Tab:
                case Key.Return:
                case Key.Escape:
                case Key.Space:
                case Key.Prior:
                case Key.Next:
                case Key.End:
                case Key.Home:
                case Key.Left:
                case Key.Up:
                case Key.Right:
                case Key.Down:
                case Key.Insert:
                case Key.Delete:
                    return "";
                default:
                    return new KeyConverter().ConvertToInvariantString(key);
            }
        }
    }
}
