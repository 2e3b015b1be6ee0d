/*
 * Holds one WPF Key together with the modifier keys to press with it, set once through a
 * constructor and read-only afterwards.
 */
using System.Windows.Input;

namespace PRIRORA.VirtualKeyboard
{
    /// <summary>
    /// Key and modifiers parsed from the sendkeys expression
    /// </summary>
    public class KeyPressInfo
    {
        public KeyPressInfo(Key key) {
            Key = key;
            Modifiers = ModifierKeys.None;
        }

        public KeyPressInfo(Key key, ModifierKeys modifierKeys) {
            Key = key;
            Modifiers = modifierKeys;
        }

        public Key Key { get; private set; }
        public ModifierKeys Modifiers { get; private set; }

        /// <summary>
        /// ModifierKeys is a flags enum, so Key.A with Control and Shift prints as "Control, Shift
        /// + A", while a key without modifiers prints only its name.
        /// </summary>
        public override string ToString() {
            string parsed = Key.ToString();

            if (Modifiers != ModifierKeys.None)
                parsed = Modifiers.ToString() + " + " + parsed;

            return parsed;
        }
    }
}
