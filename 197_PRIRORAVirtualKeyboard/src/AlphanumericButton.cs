using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.VirtualKeyboard
{
    /// <summary>
    /// Letter key that sends its Content to the active input without taking focus, then cancels a
    /// pending shift.
    /// </summary>
    public class AlphanumericButton : KeyboardButtonBase
    {
        /// <summary>
        /// Gets/Sets the LowercaseKey dependency property.
        /// </summary>
        public static readonly DependencyProperty LowercaseKeyProperty =
            DependencyProperty.Register("LowercaseKey", typeof(string), typeof(AlphanumericButton), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Gets/Sets the UppercaseKey dependency property.
        /// </summary>
        public static readonly DependencyProperty UppercaseKeyProperty =
            DependencyProperty.Register("UppercaseKey", typeof(string), typeof(AlphanumericButton), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Initializes the <see cref="AlphanumericButton"/> class.
        /// </summary>
        static AlphanumericButton()
        {
            // Points the default style lookup at this type so it gets its own template instead of
            // the base button's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AlphanumericButton), new FrameworkPropertyMetadata(typeof(AlphanumericButton)));
        }

        /// <summary>
        /// Gets or sets the lowercase key.
        /// </summary>
        /// <value>The lowercase key.</value>
        public string LowercaseKey
        {
            get { return (string)GetValue(LowercaseKeyProperty); }
            set { SetValue(LowercaseKeyProperty, value); }
        }

        /// <summary>
        /// Gets or sets the uppercase key.
        /// </summary>
        /// <value>The uppercase key.</value>
        public string UppercaseKey
        {
            get { return (string)GetValue(UppercaseKeyProperty); }
            set { SetValue(UppercaseKeyProperty, value); }
        }

        /// <summary>
        /// Sends the key to the target.
        /// </summary>
        public override void SendKey()
        {
            // GetInputControl returns the control that receives keys, or null when there is none;
            // with no target nothing is sent and shift stays pending.
            Control target = KeyboardWindow.Instance.GetInputControl();
            if (target != null)
            {
                // Sends the displayed Content rather than LowercaseKey or UppercaseKey, so the
                // case sent follows whatever the button is currently showing.
                SendKeys.Send(target, Content.ToString());

                // Some characters apply toggle states - now that we've done that,
                // cancel it if we weren't a toggle key.
                CommonKeyboard.CancelShiftCallback();
            }
        }
    }
}
