using System.Windows;

namespace PRIRORA.VirtualKeyboard
{
    /// <summary>
    /// Caps lock key whose status starts as Lowercase and is kept in a dependency property so
    /// templates can bind to it.
    /// </summary>
    public class CapsLockButton : CommonButton
    {
        /// <summary>
        /// Gets/Sets the CapsLockStatus dependency property.
        /// </summary>
        public static readonly DependencyProperty CapsLockStatusProperty =
            DependencyProperty.Register("CapsLockStatus", typeof(CapsLockState), typeof(CapsLockButton), new PropertyMetadata(CapsLockState.Lowercase));

        /// <summary>
        /// Initializes the <see cref="CapsLockButton"/> class.
        /// </summary>
        static CapsLockButton()
        {
            // Gives the caps lock key its own default style, separate from CommonButton's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CapsLockButton), new FrameworkPropertyMetadata(typeof(CapsLockButton)));
        }

        /// <summary>
        /// Gets or sets the caps lock status.
        /// </summary>
        /// <value>The caps lock status.</value>
        public CapsLockState CapsLockStatus
        {
            get { return (CapsLockState)GetValue(CapsLockStatusProperty); }
            set { SetValue(CapsLockStatusProperty, value); }
        }
    }

    /// <summary>
    /// Key that sends a fixed Key string; unlike letter keys it never cancels a pending shift.
    /// </summary>
    public class CommonButton : KeyboardButtonBase
    {
        /// <summary>
        /// Gets/Sets the Key dependency property.
        /// </summary>
        public static readonly DependencyProperty KeyProperty =
            DependencyProperty.Register("Key", typeof(string), typeof(CommonButton), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Initializes the <see cref="CommonButton"/> class.
        /// </summary>
        static CommonButton()
        {
            // Without this override the button would fall back to the base class style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CommonButton), new FrameworkPropertyMetadata(typeof(CommonButton)));
        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        public string Key
        {
            get { return (string)GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        /// <summary>
        /// Sends the key to the target.
        /// </summary>
        public override void SendKey()
        {
            var target = KeyboardWindow.Instance.GetInputControl();
            // An empty Key is the default, so unconfigured buttons send nothing; a missing target
            // skips the send as well.
            if (target != null && string.IsNullOrEmpty(Key) == false)
            {
                SendKeys.Send(target, Key);
            }
        }
    }
}
