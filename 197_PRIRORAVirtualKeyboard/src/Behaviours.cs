/*
 * Declares WPF attached properties that any element can carry to tell the virtual keyboard how to
 * treat it, covering character set, display and password flags, an alternate display location,
 * visibility, OK-button validation and real value linking mode. Each property has a static Set/Get
 * pair that writes and reads the value on the given DependencyObject, and each getter casts back
 * to the registered type. Defaults come from the metadata: TouchKeyboard for the character set,
 * Absolute for the linking mode and false for the boolean flags. KeyboardVisible is the one
 * property with a change callback, which raises a bubbling KeyboardVisibleChanged routed event
 * from the element so ancestors can react. Add/Remove handler methods let XAML subscribe to that
 * event.
 */
using System.Windows;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.VirtualKeyboard
{
    /// <summary>
    /// Various attached properties.
    /// </summary>
    public static class Behaviours
    {
        /// <summary>
        /// An element that never sets CharacterSet reads CharacterSet.TouchKeyboard from this
        /// metadata, and WPF rejects a value of any other type at SetValue.
        /// </summary>
        public static readonly DependencyProperty CharacterSetProperty =
            DependencyProperty.RegisterAttached("CharacterSet",
                                                typeof(CharacterSet),
                                                typeof(Behaviours),
                                                new PropertyMetadata(CharacterSet.TouchKeyboard));

        /// <summary>
        /// The static Set/Get pair named after the registered name is the pattern XAML uses to
        /// resolve the attribute Behaviours.CharacterSet on any element.
        /// </summary>
        public static void SetCharacterSet(DependencyObject element, CharacterSet value) {
            element.SetValue(CharacterSetProperty, value);
        }

        public static CharacterSet GetCharacterSet(DependencyObject element) {
            // The cast relies on the registered type CharacterSet, so it cannot meet a value of
            // another type.
            return (CharacterSet)element.GetValue(CharacterSetProperty);
        }

        // ------------------------------------------------------------
        public static readonly DependencyProperty ParagraphDisplayProperty =
            DependencyProperty.RegisterAttached("ParagraphDisplay",
                                                typeof(bool),
                                                typeof(Behaviours),
                                                new UIPropertyMetadata(false));
        /// <summary>
        /// ParagraphDisplay defaults to false through its UIPropertyMetadata.
        /// </summary>
        public static void SetParagraphDisplay(DependencyObject element, bool value) {
            element.SetValue(ParagraphDisplayProperty, value);
        }

        public static bool GetParagraphDisplay(DependencyObject element) {
            return (bool)element.GetValue(ParagraphDisplayProperty);
        }

        // ------------------------------------------------------------
        public static readonly DependencyProperty PasswordModeProperty =
            DependencyProperty.RegisterAttached("PasswordMode",
                                                typeof(bool),
                                                typeof(Behaviours));
        /// <summary>
        /// PasswordMode is registered without metadata, so WPF gives it the default of bool, which
        /// is false, and the cast in the getter never meets null.
        /// </summary>
        public static void SetPasswordMode(DependencyObject element, bool value) {
            element.SetValue(PasswordModeProperty, value);
        }

        public static bool GetPasswordMode(DependencyObject element) {
            return (bool)element.GetValue(PasswordModeProperty);
        }

        // ------------------------------------------------------------
        public static readonly DependencyProperty AlternateDisplayLocationProperty =
            DependencyProperty.RegisterAttached("AlternateDisplayLocation",
                                                typeof(object),
                                                typeof(Behaviours));

        /// <summary>
        /// AlternateDisplayLocation is typed object, so it accepts any value and defaults to null;
        /// the getter returns it uncast, and callers must check what it holds.
        /// </summary>
        public static void SetAlternateDisplayLocation(DependencyObject element, object value) {
            element.SetValue(AlternateDisplayLocationProperty, value);
        }

        public static object GetAlternateDisplayLocation(DependencyObject element) {
            return element.GetValue(AlternateDisplayLocationProperty);
        }

        // ------------------------------------------------------------
        public static readonly DependencyProperty HideKeyboardWhenNotVisibleProperty =
            DependencyProperty.RegisterAttached("HideKeyboardWhenNotVisible",
                                                typeof(bool),
                                                typeof(Behaviours),
                                                new UIPropertyMetadata(false));

        /// <summary>
        /// HideKeyboardWhenNotVisible defaults to false.
        /// </summary>
        public static void SetHideKeyboardWhenNotVisible(DependencyObject element, bool value) {
            element.SetValue(HideKeyboardWhenNotVisibleProperty, value);
        }

        public static bool GetHideKeyboardWhenNotVisible(DependencyObject element) {
            return (bool)element.GetValue(HideKeyboardWhenNotVisibleProperty);
        }

        // ------------------------------------------------------------
        public static readonly DependencyProperty KeyboardVisibleProperty =
            DependencyProperty.RegisterAttached("KeyboardVisible",
                                                typeof(bool),
                                                typeof(Behaviours),
                                                new UIPropertyMetadata(false, OnKeyboardVisibleChanged));

        /// <summary>
        /// The event bubbles, so a handler on an ancestor hears a visibility change set on any
        /// descendant.
        /// </summary>
        public static readonly RoutedEvent KeyboardVisibleChangedEvent =
            EventManager.RegisterRoutedEvent("KeyboardVisibleChanged",
                                             RoutingStrategy.Bubble,
                                             typeof(RoutedEventHandler),
                                             typeof(Behaviours));

        /// <summary>
        /// Setting a value that differs from the current effective value runs
        /// OnKeyboardVisibleChanged, while setting the same value again raises no event.
        /// </summary>
        public static void SetKeyboardVisible(DependencyObject element, bool value) {
            element.SetValue(KeyboardVisibleProperty, value);
        }

        public static bool GetKeyboardVisible(DependencyObject element) {
            return (bool)element.GetValue(KeyboardVisibleProperty);
        }

        /// <summary>
        /// The raised args carry no old or new value, so handlers must call GetKeyboardVisible on
        /// the source to learn the state; a target that is not a UIElement changes the value but
        /// raises nothing.
        /// </summary>
        private static void OnKeyboardVisibleChanged(object d, DependencyPropertyChangedEventArgs e) {
            UIElement element = d as UIElement;
            if (element != null)
                element.RaiseEvent(new RoutedEventArgs(KeyboardVisibleChangedEvent));
        }

        /// <summary>
        /// The Add/Remove pair named after the event lets XAML attach
        /// Behaviours.KeyboardVisibleChanged; on an object that is not a UIElement the handler is
        /// silently not attached.
        /// </summary>
        public static void AddKeyboardVisibleChangedHandler(DependencyObject d, RoutedEventHandler handler) {
            UIElement element = d as UIElement;
            if (element != null)
                element.AddHandler(KeyboardVisibleChangedEvent, handler);
        }

        public static void RemoveKeyboardVisibleChangedHandler(DependencyObject d, RoutedEventHandler handler) {
            UIElement element = d as UIElement;
            if (element != null)
                element.RemoveHandler(KeyboardVisibleChangedEvent, handler);
        }


        // ------------------------------------------------------------
        public static readonly DependencyProperty IsKeyboardWindowTextProperty =
            DependencyProperty.RegisterAttached("IsKeyboardWindowText",
                                                typeof(bool),
                                                typeof(Behaviours),
                                                new UIPropertyMetadata(false));

        /// <summary>
        /// IsKeyboardWindowText defaults to false.
        /// </summary>
        public static void SetIsKeyboardWindowText(DependencyObject element, bool value) {
            element.SetValue(IsKeyboardWindowTextProperty, value);
        }

        public static bool GetIsKeyboardWindowText(DependencyObject element) {
            return (bool)element.GetValue(IsKeyboardWindowTextProperty);
        }

        // ------------------------------------------------------------
        public static readonly DependencyProperty AllowOkIfInvalidProperty =
            DependencyProperty.RegisterAttached("AllowOkIfInvalid",
                                                typeof(bool),
                                                typeof(Behaviours),
                                                new UIPropertyMetadata(false));

        /// <summary>
        /// AllowOkIfInvalid defaults to false.
        /// </summary>
        public static void SetAllowOkIfInvalid(DependencyObject element, bool value) {
            element.SetValue(AllowOkIfInvalidProperty, value);
        }

        public static bool GetAllowOkIfInvalid(DependencyObject element) {
            return (bool)element.GetValue(AllowOkIfInvalidProperty);
        }

        // ------------------------------------------------------------
        public static readonly DependencyProperty RealValueModeProperty =
            DependencyProperty.RegisterAttached("RealValueMode",
                                                typeof(RealValueLinkingMode),
                                                typeof(Behaviours),
                                                new PropertyMetadata(RealValueLinkingMode.Absolute));

        /// <summary>
        /// RealValueMode defaults to RealValueLinkingMode.Absolute.
        /// </summary>
        public static void SetRealValueMode(DependencyObject element, RealValueLinkingMode value) {
            element.SetValue(RealValueModeProperty, value);
        }

        public static RealValueLinkingMode GetRealValueMode(DependencyObject element) {
            return (RealValueLinkingMode)element.GetValue(RealValueModeProperty);
        }
    }
}
