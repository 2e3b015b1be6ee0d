/*
 * Code-behind for a text display that keeps keyboard focus on its text box or password box,
 * mirrors password input into the text box and pushes each text change to the binding source. It
 * also drives a selection from on-screen keys: SetSelectStartIndex anchors it at the caret, the
 * Increment, Decrement, UpSelect and DownSelect methods move a separate moving end and reselect
 * the span between anchor and moving end, and Deselect collapses it. These methods share the
 * anchor, moving end, lock flag and remembered X coordinate, so SetSelectStartIndex should run
 * before the move methods. Further helpers negate numeric input, clear, copy, paste and color the
 * text on validation errors.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.VirtualKeyboard
{
    public partial class KeyboardTextDisplay
    {
        /// <summary>
        /// Anchor of the key-driven selection; set from the caret by SetSelectStartIndex and, while
        /// the lock is on, by each text change.
        /// </summary>
        private int selectStartIndex;
        /// <summary>
        /// Moving end of the selection; Deselect puts the caret back here.
        /// </summary>
        private int selectCaretIndex;
        /// <summary>
        /// True from SetSelectStartIndex until Deselect; while set, every text change resets both
        /// selection ends to the caret.
        /// </summary>
        private bool openToFrontExpansionLock;
        /// <summary>
        /// Holds the caret's X coordinate so UpSelect and DownSelect keep the same column across
        /// lines; -1 means none recorded yet.
        /// </summary>
        private double lastVerticalPosition = -1;

        public KeyboardTextDisplay()
        {
            InitializeComponent();
            // Any touch on the display focuses KeyboardTextBox, even while the password box is the
            // one shown.
            PreviewTouchDown += OnPreviewTouchDown;
        }

        void OnPreviewTouchDown(object sender, TouchEventArgs touchEventArgs)
        {
            DeployFunction(KeyboardTextBox);
        }

        /// <summary>
        /// Sets both logical focus and keyboard focus, since either alone may leave the box without
        /// typed input.
        /// </summary>
        void DeployFunction(IInputElement inputObject)
        {
            inputObject.Focus();
            Keyboard.Focus(inputObject);
        }

        void KeyboardTextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Skipped in the designer so focus is not moved there.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            if (KeyboardTextBox.IsVisible)
            {
                DeployFunction(KeyboardTextBox);
            }
        }

        void PasswordTextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            if (PasswordTextBox.IsVisible)
            {
                DeployFunction(PasswordTextBox);
            }
        }

        void KeyboardTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            //bring focus back if user inadvertently tab moves or clicks outside of text box
            if (KeyboardTextBox.IsVisible)
            {
                DeployFunction(KeyboardTextBox);
            }
        }

        void PasswordTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            //bring focus back if user inadvertently tab moves or clicks outside of text box
            if (PasswordTextBox.IsVisible)
            {
                PasswordTextBox.Focus();
                Keyboard.Focus(PasswordTextBox);
            }
        }

        void KeyboardTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            DeployFunction(KeyboardTextBox);
            // While a selection is active, the anchor follows typing so the next move starts from
            // the newly typed position.
            if (openToFrontExpansionLock)
            {
                selectStartIndex = KeyboardTextBox.CaretIndex;
                selectCaretIndex = KeyboardTextBox.CaretIndex;
            }

            // Pushes the text to the bound source on each change; the result is null when Text has
            // no binding, hence the null check.
            var be = KeyboardTextBox.GetBindingExpression(TextBox.TextProperty);
            be?.UpdateSource();
        }

        void PasswordTextBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            DeployFunction(PasswordTextBox);
            // Mirrors the password into KeyboardTextBox so the methods below, which read
            // KeyboardTextBox.Text, see the same value.
            KeyboardTextBox.Text = PasswordTextBox.Password;
        }

        void KeyboardTextBox_SelectChanged(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            // Reports whether any text is selected; nothing happens when no callback is set.
            CommonKeyboard.RefreshCopyEnabledCallback?.Invoke((KeyboardTextBox.SelectedText.Length) > 0);
        }

        /// <summary>
        /// Tell the underlying textbox to start it's text selection based on the current cursor position.
        /// </summary>
        public void SetSelectStartIndex()
        {
            // Both ends start at the caret, so the selection is empty until a move method runs.
            selectStartIndex = KeyboardTextBox.CaretIndex;
            selectCaretIndex = KeyboardTextBox.CaretIndex;
            openToFrontExpansionLock = true;
        }


        /// <summary>
        /// Tell the underlying textbox to stop it's text selection based on the current cursor position.
        /// </summary>
        public void Deselect()
        {
            // Collapses the selection first, then places the caret at the moving end, where the
            // last move left it.
            KeyboardTextBox.Select(KeyboardTextBox.CaretIndex, 0);
            KeyboardTextBox.CaretIndex = selectCaretIndex;
            openToFrontExpansionLock = false;
            // Clearing the remembered column lets the next vertical move take it afresh from the
            // caret.
            lastVerticalPosition = -1;
            // Scrolls the line holding the caret into view.
            KeyboardTextBox.ScrollToLine(KeyboardTextBox.GetLineIndexFromCharacterIndex(selectCaretIndex));
        }

        /// <summary>
        /// Telll the underlying textbox to expand it's text selection to the right one character
        /// </summary>
        public void IncrementSelectIndex()
        {
            // Stops at Text.Length; with text "abc" and moving end 3 the index stays 3.
            if (selectCaretIndex < KeyboardTextBox.Text.Length) selectCaretIndex++;
            // Select needs a non-negative length, so the smaller end is the start: anchor 5 and
            // moving end 2 select (2, 3).
            if (selectStartIndex <= selectCaretIndex)
            {
                KeyboardTextBox.Select(selectStartIndex, selectCaretIndex - selectStartIndex);
            }
            else
            {
                KeyboardTextBox.Select(selectCaretIndex, selectStartIndex - selectCaretIndex);
            }

            Point caretPoint = KeyboardTextBox.GetRectFromCharacterIndex(selectCaretIndex).Location;

            // Horizontal moves replace the remembered column with the caret's new X.
            lastVerticalPosition = caretPoint.X;
        }

        /// <summary>
        /// Tell the underlying textbox to expand it's text selection to the left one character
        /// </summary>
        public void DecrementSelectIndex()
        {
            // Stops at 0 so the moving end never goes negative.
            if (selectCaretIndex != 0) selectCaretIndex--;
            if (selectStartIndex <= selectCaretIndex)
            {
                KeyboardTextBox.Select(selectStartIndex, selectCaretIndex - selectStartIndex);
            }
            else
            {
                KeyboardTextBox.Select(selectCaretIndex, selectStartIndex - selectCaretIndex);
            }
            Point caretPoint = KeyboardTextBox.GetRectFromCharacterIndex(selectCaretIndex).Location;

            lastVerticalPosition = caretPoint.X;
        }

        /// <summary>
        /// Tell the underlying textbox to expand it's text selection to include the previous line of text if there is one
        /// </summary>
        public void UpSelect()
        {
            // Moves only when the moving end is below the first line; otherwise the current
            // selection is just reapplied.
            if (KeyboardTextBox.GetLineIndexFromCharacterIndex(selectCaretIndex) > 0)
            {
                Point caretPoint = KeyboardTextBox.GetRectFromCharacterIndex(selectCaretIndex).Location;
                if (lastVerticalPosition == -1)
                {
                    lastVerticalPosition = caretPoint.X;
                }

                // Probes a point half a font size above the top of the caret's rectangle, at the
                // remembered X.
                caretPoint = new Point(lastVerticalPosition, caretPoint.Y - KeyboardTextBox.FontSize / 2);
                // Snap true returns the nearest character instead of -1 when the point is outside
                // any character.
                selectCaretIndex = KeyboardTextBox.GetCharacterIndexFromPoint(caretPoint, true);
                if (selectStartIndex <= selectCaretIndex)
                {
                    KeyboardTextBox.Select(selectStartIndex, selectCaretIndex - selectStartIndex);
                }
                else
                {
                    KeyboardTextBox.Select(selectCaretIndex, selectStartIndex - selectCaretIndex);
                }
            }
            else
            {
                if (selectStartIndex <= selectCaretIndex)
                {
                    KeyboardTextBox.Select(selectStartIndex, selectCaretIndex - selectStartIndex);
                }
                else
                {
                    KeyboardTextBox.Select(selectCaretIndex, selectStartIndex - selectCaretIndex);
                }
            }
        }

        /// <summary>
        /// Tell the underlying textbox to expand it's text selection to include the next line of text if there is one
        /// </summary>
        public void DownSelect()
        {
            if (KeyboardTextBox.GetLineIndexFromCharacterIndex(selectCaretIndex) < KeyboardTextBox.LineCount)
            {
                Point caretPoint = KeyboardTextBox.GetRectFromCharacterIndex(selectCaretIndex).Location;

                if (lastVerticalPosition == -1)
                {
                    lastVerticalPosition = caretPoint.X;
                }

                // Probes 1.5 font sizes below the caret's top at the remembered X; font size 20
                // and caret top 40 give Y 70.
                caretPoint = new Point(lastVerticalPosition, caretPoint.Y + KeyboardTextBox.FontSize * 1.5);
                selectCaretIndex = KeyboardTextBox.GetCharacterIndexFromPoint(caretPoint, true);
                if (selectStartIndex <= selectCaretIndex)
                {
                    KeyboardTextBox.Select(selectStartIndex, selectCaretIndex - selectStartIndex);
                }
                else
                {
                    KeyboardTextBox.Select(selectCaretIndex, selectStartIndex - selectCaretIndex);
                }
            }
            else
            {
                if (selectStartIndex <= selectCaretIndex)
                {
                    KeyboardTextBox.Select(selectStartIndex, selectCaretIndex - selectStartIndex);
                }
                else
                {
                    KeyboardTextBox.Select(selectCaretIndex, selectStartIndex - selectCaretIndex);
                }
            }
        }


        public void ToggleValuePositive()
        {
            string tempValue = KeyboardTextBox.Text;
            // If the text contains "db" in any case, it is removed and the rest lower-cased; the
            // unit is not written back.
            string lowerValue = tempValue.ToLower();
            if (lowerValue.Contains("db"))
            {
                tempValue = lowerValue.Replace("db", string.Empty);
            }

            bool valueUpdated = true;
            // Empty input toggles between "" and "-", so a sign can be entered before any digits.
            if (tempValue.Equals("-"))
            {
                KeyboardTextBox.Text = "";
            }
            else if (string.IsNullOrWhiteSpace(tempValue))
            {
                KeyboardTextBox.Text = "-";
            }
            else if (double.TryParse(tempValue, NumberStyles.Float | NumberStyles.AllowThousands, InputLanguageManager.GetInputLanguage(KeyboardTextBox), out double intValue))
            {
                // Parsed with the text box's input language, allowing thousands separators; values
                // within 0.0001 of zero become a lone "-".
                if (System.Math.Abs(intValue) < 0.0001)
                {
                    KeyboardTextBox.Text = "-";
                }
                else
                {
                    intValue *= -1;
                    // Formats with the same culture used to parse; under en-US "1,500" becomes
                    // "-1500" and "-2.5" becomes "2.5".
                    KeyboardTextBox.Text = intValue.ToString(InputLanguageManager.GetInputLanguage(KeyboardTextBox));
                }
            }
            else
            {
                //We couldn't parse double 
                valueUpdated = false;
            }

            // Unparseable text such as letters is left as is, and so is the caret.
            if (valueUpdated)
            {
                //Position the caret at the end of the string
                KeyboardTextBox.CaretIndex = KeyboardTextBox.Text.Length;
            }
        }

        public void ClearInputValue()
        {
            KeyboardTextBox.Text = string.Empty;
        }

        public void CopyToClipboard()
        {
            KeyboardTextBox.Copy();
        }

        public void PasteFromClipboard()
        {
            KeyboardTextBox.Paste();
            // The text box always receives the paste; the password box also does when it is shown.
            if (PasswordTextBox.IsVisible) PasswordTextBox.Paste();
        }

        /// <summary>
        /// Read-only access to the inner text box for other code.
        /// </summary>
        public PriroraTextBox GetKeyboardTextBox { get { return KeyboardTextBox; } }

        void KeyboardTextBox_Error(object sender, System.Windows.Controls.ValidationErrorEventArgs e)
        {
            // Red while the text box has a validation error, otherwise white; this sets Foreground
            // locally, overriding any styled color.
            KeyboardTextBox.Foreground = Validation.GetHasError(GetKeyboardTextBox) ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.White;
        }
    }
}
