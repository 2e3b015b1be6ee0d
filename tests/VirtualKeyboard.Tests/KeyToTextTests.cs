using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;
using PRIRORA.VirtualKeyboard;
using Xunit;

namespace VirtualKeyboard.Tests
{
    /// <summary>
    /// What a key of the on-screen keyboard types: the key's sendkeys expression read into key presses
    /// (SendKeysParser) and the text each press types on the layout the keys are sent through (KeyboardLayout).
    /// WPF does not run under Mono, so the presses are not raised on a text box here.
    /// </summary>
    public class KeyToTextTests
    {
        private static string Typed(string keys)
        {
            return string.Concat(SendKeysParser.Parse(keys).Select(press => KeyboardLayout.Instance.GetInputForGesture(press)));
        }

        private static string PartFolder()
        {
            var folder = new FileInfo(typeof(KeyToTextTests).Assembly.Location).Directory;
            while (!Directory.Exists(Path.Combine(folder.FullName, "197_PRIRORAVirtualKeyboard")))
                folder = folder.Parent;
            return Path.Combine(folder.FullName, "197_PRIRORAVirtualKeyboard");
        }

        // Every key of the keyboard's layouts types what it shows: a key's Key (or a letter key's lowercase and
        // uppercase key) against its Content.
        [Fact]
        public void EveryKeyOfTheLayoutsTypesWhatItShows()
        {
            XNamespace local = "clr-namespace:PRIRORA.VirtualKeyboard";
            var checkedKeys = 0;
            foreach (var file in new[] { "AlphanumericKeyboard", "NumericKeyboard", "SpecialKeyboard", "NumericOnlyKeyboard" })
            {
                var markup = XDocument.Load(Path.Combine(PartFolder(), "src", file + ".xaml"));
                Func<string, string> value = v => v.StartsWith("{}") ? v.Substring(2) : v;

                foreach (var key in markup.Descendants(local + "CommonButton").Where(k => k.Attribute("Key") != null))
                {
                    var shown = value((string)key.Attribute("Content"));
                    var typed = Typed(value((string)key.Attribute("Key")));
                    Assert.Equal(shown.Length == 1 ? shown : "", typed.Trim().Length == 0 ? "" : typed);
                    checkedKeys++;
                }

                foreach (var key in markup.Descendants(local + "AlphanumericButton"))
                {
                    Assert.Equal((string)key.Attribute("LowercaseKey"), Typed((string)key.Attribute("LowercaseKey")));
                    Assert.Equal((string)key.Attribute("UppercaseKey"), Typed((string)key.Attribute("UppercaseKey")));
                    checkedKeys++;
                }
            }

            Assert.True(checkedKeys > 80);
        }

        // SendKeys keeps a key's text uppercase only when the press carries Shift alone and lowers it otherwise:
        // an uppercase letter or a shifted symbol must be read as a Shift press.
        [Fact]
        public void ShiftedCharactersAreShiftPresses()
        {
            var upper = SendKeysParser.Parse("A").Single();
            Assert.Equal(Key.A, upper.Key);
            Assert.Equal(ModifierKeys.Shift, upper.Modifiers);

            var lower = SendKeysParser.Parse("a").Single();
            Assert.Equal(ModifierKeys.None, lower.Modifiers);
            Assert.Equal("a", KeyboardLayout.Instance.GetInputForGesture(lower));

            Assert.Equal(new KeyPressInfo(Key.D3, ModifierKeys.Shift).ToString(), SendKeysParser.Parse("#").Single().ToString());
            Assert.Equal("A", Typed("+a"));
        }

        // Backspace, Enter and modified (Control, Alt) presses reach the text box as key events only: they type no text.
        [Fact]
        public void EditingKeysAndControlPressesTypeNoText()
        {
            var backspace = SendKeysParser.Parse("{BACKSPACE}").Single();
            Assert.Equal(Key.Back, backspace.Key);
            Assert.Equal("", KeyboardLayout.Instance.GetInputForGesture(backspace));

            Assert.Equal(Key.Return, SendKeysParser.Parse("{ENTER}").Single().Key);
            Assert.Equal(Key.Return, SendKeysParser.Parse("~").Single().Key);
            Assert.Equal("", Typed("^c"));
            Assert.Equal("", Typed("%{DEL}"));
        }

        // A one-character name in braces is that character, so the modifier and brace characters can be typed.
        [Fact]
        public void BracedCharactersAreTypedAsThemselves()
        {
            Assert.Equal("+^%~{}", Typed("{+}{^}{%}{~}{{}{}}"));
        }

        [Theory]
        [InlineData("+")]
        [InlineData("{NoSuchKey}")]
        [InlineData("{BACKSPACE")]
        [InlineData("é")]
        public void ExpressionsThatNameNoKeyAreRefused(string keys)
        {
            Assert.Throws<ArgumentException>(() => SendKeysParser.Parse(keys));
        }
    }
}
