using System.Collections.Generic;
using System.Windows.Input;

namespace PRIRORA.VirtualKeyboard
{
    /// <summary>
    /// The keyboard layout the on-screen keys are sent through (US English): the text each key gesture types, and
    /// the gesture that types a character. Only plain and Shift gestures type text; keys without text (Back, Return,
    /// the arrows...) and gestures with other modifiers give the empty string.
    /// </summary>
    public class KeyboardLayout
    {
        // The punctuation keys of the main block: key, its text, its text with Shift.
        private static readonly (Key Key, string Plain, string Shifted)[] s_punctuationKeys =
        {
            (Key.OemTilde, "`", "~"),
            (Key.OemMinus, "-", "_"),
            (Key.OemPlus, "=", "+"),
            (Key.OemOpenBrackets, "[", "{"),
            (Key.OemCloseBrackets, "]", "}"),
            (Key.OemPipe, "\\", "|"),
            (Key.OemSemicolon, ";", ":"),
            (Key.OemQuotes, "'", "\""),
            (Key.OemComma, ",", "<"),
            (Key.OemPeriod, ".", ">"),
            (Key.OemQuestion, "/", "?"),
        };

        private const string ShiftedDigits = ")!@#$%^&*(";

        // After the tables above, which static initialization fills first.
        private static readonly KeyboardLayout s_instance = new KeyboardLayout();

        private readonly Dictionary<KeyValuePair<Key, bool>, string> m_gestureTexts = new Dictionary<KeyValuePair<Key, bool>, string>();
        private readonly Dictionary<char, KeyPressInfo> m_characterGestures = new Dictionary<char, KeyPressInfo>();

        private KeyboardLayout()
        {
            for (int letter = 0; letter < 26; letter++)
            {
                Add(Key.A + letter, false, ((char)('a' + letter)).ToString());
                Add(Key.A + letter, true, ((char)('A' + letter)).ToString());
            }

            for (int digit = 0; digit < 10; digit++)
            {
                Add(Key.D0 + digit, false, digit.ToString());
                Add(Key.D0 + digit, true, ShiftedDigits[digit].ToString());
            }

            foreach (var punctuationKey in s_punctuationKeys)
            {
                Add(punctuationKey.Key, false, punctuationKey.Plain);
                Add(punctuationKey.Key, true, punctuationKey.Shifted);
            }

            Add(Key.Space, false, " ");
            Add(Key.Space, true, " ");

            // The numeric pad types the same characters as the main block, which stays the gesture for them.
            for (int digit = 0; digit < 10; digit++)
                Add(Key.NumPad0 + digit, false, digit.ToString());
            Add(Key.Decimal, false, ".");
            Add(Key.Add, false, "+");
            Add(Key.Subtract, false, "-");
            Add(Key.Multiply, false, "*");
            Add(Key.Divide, false, "/");
        }

        public static KeyboardLayout Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// The text the gesture types, or the empty string when it types none.
        /// </summary>
        public string GetInputForGesture(KeyPressInfo gesture)
        {
            if (gesture.Modifiers != ModifierKeys.None && gesture.Modifiers != ModifierKeys.Shift)
                return string.Empty;

            string text;
            return m_gestureTexts.TryGetValue(new KeyValuePair<Key, bool>(gesture.Key, gesture.Modifiers == ModifierKeys.Shift), out text)
                ? text
                : string.Empty;
        }

        /// <summary>
        /// The gesture that types the character, or null when no key of the layout types it.
        /// </summary>
        public KeyPressInfo GetGestureForInput(char character)
        {
            KeyPressInfo gesture;
            return m_characterGestures.TryGetValue(character, out gesture) ? gesture : null;
        }

        private void Add(Key key, bool shift, string text)
        {
            m_gestureTexts[new KeyValuePair<Key, bool>(key, shift)] = text;

            // The first key added for a character is the one that types it.
            if (!m_characterGestures.ContainsKey(text[0]))
                m_characterGestures[text[0]] = new KeyPressInfo(key, shift ? ModifierKeys.Shift : ModifierKeys.None);
        }
    }
}
