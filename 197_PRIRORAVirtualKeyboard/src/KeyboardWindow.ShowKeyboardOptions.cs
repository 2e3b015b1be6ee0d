using PRIRORA.WpfCustomControls;

namespace PRIRORA.VirtualKeyboard
{
    public partial class KeyboardWindow
    {
        /// <summary>
        /// Opens the keyboard at <paramref name="textBox"/> with <paramref name="prompt"/> as its title (the setup menu's
        /// offline configuration export, 150). With <paramref name="cancelChanges"/> the entry starts empty, the box's
        /// text left out of the edit; without it the entry starts with the box's text.
        /// </summary>
        public static void ShowKeyboard(PriroraTextBox textBox, bool cancelChanges, string prompt = null)
        {
            ShowKeyboard(textBox, cancelChanges ? string.Empty : null, title: prompt);
        }

        /// <summary>
        /// Opens the keyboard at <paramref name="textBox"/> with <paramref name="title"/> as its title (the setup menu's
        /// access levels, 150). With <paramref name="disableValidation"/> the keyboard's OK takes text that fails the
        /// box's validation rules (fixed by those that can fix it), as for a box marked AllowOkIfInvalid; without it the
        /// box's own setting holds.
        /// </summary>
        public static void ShowKeyboard(PriroraTextBox textBox, string title, bool disableValidation)
        {
            if (disableValidation && textBox != null)
            {
                Behaviours.SetAllowOkIfInvalid(textBox, true);
            }

            ShowKeyboard(textBox, title: title);
        }
    }
}
