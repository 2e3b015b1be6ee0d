using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace PRIRORA.VirtualKeyboard
{
    /// <summary>
    /// Reads a sendkeys expression into the key presses that type it. A character stands for the key that types it
    /// on the <see cref="KeyboardLayout"/> (with Shift where the layout needs it, so "A" is Shift+A); "+", "^" and
    /// "%" hold Shift, Control and Alt for the next key; "~" is Enter; a name in braces is a key without text
    /// ("{BACKSPACE}", "{ENTER}", "{DEL}"..., or any <see cref="Key"/> name) or, when it is one character, that
    /// character itself ("{+}").
    /// </summary>
    public static class SendKeysParser
    {
        private static readonly Dictionary<string, Key> s_keyNames = new Dictionary<string, Key>(StringComparer.OrdinalIgnoreCase)
        {
            { "BACKSPACE", Key.Back },
            { "BS", Key.Back },
            { "BKSP", Key.Back },
            { "ENTER", Key.Return },
            { "TAB", Key.Tab },
            { "ESC", Key.Escape },
            { "DELETE", Key.Delete },
            { "DEL", Key.Delete },
            { "INSERT", Key.Insert },
            { "INS", Key.Insert },
            { "HOME", Key.Home },
            { "END", Key.End },
            { "LEFT", Key.Left },
            { "RIGHT", Key.Right },
            { "UP", Key.Up },
            { "DOWN", Key.Down },
            { "PGUP", Key.Prior },
            { "PGDN", Key.Next },
            { "SPACE", Key.Space },
        };

        public static IEnumerable<KeyPressInfo> Parse(string text)
        {
            var presses = new List<KeyPressInfo>();
            var modifiers = ModifierKeys.None;

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                switch (c)
                {
                    case '+':
                        modifiers |= ModifierKeys.Shift;
                        continue;
                    case '^':
                        modifiers |= ModifierKeys.Control;
                        continue;
                    case '%':
                        modifiers |= ModifierKeys.Alt;
                        continue;
                    case '~':
                        presses.Add(new KeyPressInfo(Key.Return, modifiers));
                        break;
                    case '{':
                        // The name has one character at least, so "{}}" is the brace itself.
                        int end = i + 2 <= text.Length ? text.IndexOf('}', i + 2) : -1;
                        if (end < 0)
                            throw new ArgumentException("Missing '}' in sendkeys expression: " + text, nameof(text));
                        presses.Add(ParseName(text.Substring(i + 1, end - i - 1), modifiers));
                        i = end;
                        break;
                    default:
                        presses.Add(ParseCharacter(c, modifiers));
                        break;
                }

                modifiers = ModifierKeys.None;
            }

            if (modifiers != ModifierKeys.None)
                throw new ArgumentException("A modifier has no key after it in sendkeys expression: " + text, nameof(text));

            return presses;
        }

        private static KeyPressInfo ParseName(string name, ModifierKeys modifiers)
        {
            if (name.Length == 1)
                return ParseCharacter(name[0], modifiers);

            Key key;
            if (s_keyNames.TryGetValue(name, out key) || Enum.TryParse(name, true, out key))
                return new KeyPressInfo(key, modifiers);

            throw new ArgumentException("Unknown key name in sendkeys expression: {" + name + "}", nameof(name));
        }

        private static KeyPressInfo ParseCharacter(char c, ModifierKeys modifiers)
        {
            var gesture = KeyboardLayout.Instance.GetGestureForInput(c);
            if (gesture == null)
                throw new ArgumentException("No key types '" + c + "'", nameof(c));

            return new KeyPressInfo(gesture.Key, gesture.Modifiers | modifiers);
        }
    }
}
