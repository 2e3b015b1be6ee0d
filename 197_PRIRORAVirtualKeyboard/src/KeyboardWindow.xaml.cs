namespace PRIRORA.VirtualKeyboard
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Markup;
    using System.Windows.Media;
    using DisplayUtils;
    using GUIUtils.HelperClasses;
    using GUIUtils.Validation;
    using NetworkTypes;
    using PRIRORA.AssignerLib;
    using PRIRORA.WpfCustomControls;
    using PRIRORA.WpfCustomControls.Modification;
    using Utils.NativeInterop.Win32;
    using TempestUtils;

    /// <summary>
    /// Interaction logic for KeyboardWindow.xaml
    /// </summary>
    public partial class KeyboardWindow : AppMenuWindow
    {
        #region Fields

        private static readonly GuiSeverityTraceSource s_trace = new GuiSeverityTraceSource("KeyboardWindow");

        /// <summary>
        /// Holds the last PriroraTextBox that received a touch or mouse up. Together with
        /// s_lastMouseUp, two ups on the same box within the double-click time open the keyboard.
        /// </summary>
        private static object s_lastClickedObject;

        /// <summary>
        /// A Stopwatch timestamp in ticks, not milliseconds, set on every touch or mouse up on a
        /// text box.
        /// </summary>
        private static long s_lastMouseUp;

        /// <summary>
        /// Set once the window has been given an owner and shown for the first time. After that,
        /// showing and hiding only toggles Visibility.
        /// </summary>
        private bool isParentWindowIntialized;

        /// <summary>
        /// Decides whether a rectangle adorner marks the edited text box. HideKeyboard resets it to
        /// true after each session, and OpenKeyboard overwrites it from its argument.
        /// </summary>
        private bool useAdorner = true;

        private readonly TouchDragWindowPositioner touchDragPositioner;

        public static readonly NetworkFunctionId StandardKeyboardInputLanguageId =
            new NetworkFunctionId("KeyboardInputLanguage", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.Global);

        public static readonly NetworkFunctionId NoKeyboardLanguageFunctionId =
            new NetworkFunctionId(CommonFunctionIds.NoFunctionId, AssignerFunctionLocation.Local);

        #endregion

        #region Public Methods
        /// <summary>
        /// Initialize the keyboard.  Creates the keyboard window and registers the text box handlers
        /// that open it.
        /// </summary>
        public static void Init(NetworkFunctionId keyboardInputLanguageId = null)
        {
            // The instance must exist before the class handlers are registered, because the
            // handlers and the language-change callback all go through Instance.
            Instance = new KeyboardWindow();

            // Class handlers fire for every PriroraTextBox in the process, so a double tap or
            // double click on any editable one can open the keyboard.
            EventManager.RegisterClassHandler(typeof(PriroraTextBox), UIElement.TouchUpEvent, new RoutedEventHandler(TextBox_TouchUp));
            EventManager.RegisterClassHandler(typeof(PriroraTextBox), UIElement.MouseUpEvent, new RoutedEventHandler(TextBox_MouseUp));

            var keyboardInputLanguageIdToUse = keyboardInputLanguageId ?? StandardKeyboardInputLanguageId;
            Instance.KeyboardWindowViewModel = new Data.KeyboardWindowViewModel(keyboardInputLanguageIdToUse);
            // The handler is static and reads Instance, so it stays subscribed for the process
            // lifetime. Calling Init again would add a second subscription to the new view model
            // only.
            Instance.KeyboardWindowViewModel.KeyboardInputLanguageCulture.StringDisplayChanged += KeyboardWindowViewModel_InputLanguageChanged;

            // stylus ink (ie press and hold) interferes with delete-preview on the backspace key.
            Stylus.SetIsPressAndHoldEnabled(Instance, false);
        }

        /// <summary>
        /// Can be called when some other keyboard is showing. Opens the keyboard at the specified textbox.
        /// </summary>
        /// <param name="textBox">Textbox control that determines the position of the keyboard on the screen</param>
        /// <param name="defaultText">Default text to be shown when the keyboard opens</param>
        /// <param name="positionMode">Controls positioning of the keyboard on the screen; default is 
        /// <see cref="VirtualKeyboardPositioningMode.AttachToControl"/> to the passed textbox. With
        /// <see cref="VirtualKeyboardPositioningMode.Center"/> the keyboard is centered on the textbox's window</param>
        /// <param name="title">Overrides the title of the keyboard</param>
        /// <param name="useAdorner">show an adorner around the edited textbox</param>
        public static void ShowKeyboard(PriroraTextBox textBox, string defaultText = null, VirtualKeyboardPositioningMode positionMode = VirtualKeyboardPositioningMode.AttachToControl, string title = null, bool useAdorner = false)
        {
            Instance.OpenKeyboard(textBox, defaultText, positionMode, title, useAdorner);
        }

        /// <summary> Hide the keyboard, if it's visible. </summary>
        public static void CancelAnyOpenKeyboard()
        {
            // Does nothing when the keyboard is hidden. The visible case is handed to the common
            // keyboard rather than calling HideKeyboard here.
            if (Instance.IsVisible)
            {
                Instance.commonKeyboard.HideMemory();
            }
        }

        /// <summary>
        /// Lists the shared part first, followed by the four layouts in the same order as the XAML.
        /// </summary>
        private IEnumerable<KeyboardBase> Keyboards
        {
            get
            {
                yield return commonKeyboard;
                yield return alphanumericKeyboard;
                yield return numericKeyboard;
                yield return specialKeyboard;
                yield return numericOnlyKeyboard;
            }
        }

        #endregion

        #region Public Properties

        public static KeyboardWindow Instance { get; private set; }

        private PriroraTextBox Target { get; set; }

        private Adorner RectangleAdorner { get; set; }

        private AdornerLayer MyAdornerLayer { get; set; }

        /// <summary>
        /// Converts the system double-click interval from milliseconds into Stopwatch ticks, so it
        /// can be compared directly with Stopwatch timestamps. For example, a 500 ms interval with
        /// a 10,000,000 Hz Stopwatch gives 5,000,000 ticks.
        /// </summary>
        private static long DoubleClickTime => Stopwatch.Frequency * User32.GetDoubleClickTime() / 1000;

        /// <summary>
        /// This is true when the last recorded touch or mouse up happened within one double-click
        /// interval of now. It does not check which object was clicked; the caller checks that
        /// against s_lastClickedObject.
        /// </summary>
        private static bool WasDoubleClicked => Stopwatch.GetTimestamp() - s_lastMouseUp < DoubleClickTime;

        /// <summary>
        /// Clipboard access can throw COMException, for example when another process holds the
        /// clipboard open. In that case the error is traced and null is returned, so callers must
        /// handle null.
        /// </summary>
        public static IDataObject ClipboardData
        {
            get
            {
                try
                {
                    return Clipboard.GetDataObject();
                }
                catch (COMException ex)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Exception getting data from clipboard: " + ex);
                    return null;
                }
            }
        }

        private static bool ClipboardContainsText
        {
            get
            {
                var clipboardData = ClipboardData;
                // The paste button is enabled only when the clipboard could be read and holds
                // text.
                return clipboardData != null && clipboardData.GetDataPresent(DataFormats.Text);
            }
        }

        #endregion

        #region DependencyProperties

        public static readonly DependencyProperty CurrentLanguageProperty = DependencyProperty.Register(
            "CurrentLanguage", typeof(CultureInfo), typeof(KeyboardWindow),
            new PropertyMetadata(InputLanguageManager.Current.CurrentInputLanguage, CurrentLanguageChanged));

        public static readonly DependencyProperty CapsLockStatusProperty = DependencyProperty.Register(
            "CapsLockStatus", typeof(CapsLockState), typeof(KeyboardWindow),
            new UIPropertyMetadata(CapsLockState.Lowercase));

        public static readonly DependencyProperty ParagraphModeProperty = DependencyProperty.Register(
            "ParagraphMode", typeof(bool), typeof(KeyboardWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty KeysPositionOffsetProperty = DependencyProperty.Register(
            "KeysPositionOffset", typeof(TranslateTransform), typeof(KeyboardWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty IsKeyboardNumericOnlyProperty = DependencyProperty.Register(
            "IsKeyboardNumericOnly", typeof(bool), typeof(KeyboardWindow), new PropertyMetadata(false));

        private static void CurrentLanguageChanged(object source, DependencyPropertyChangedEventArgs e)
        {

            var keyboardWindow = source as KeyboardWindow;
            // Relies on the property only ever being registered on KeyboardWindow; any other
            // source would give null here.
            keyboardWindow.commonKeyboard.ReduceSymbol(keyboardWindow.CurrentLanguage);

        }

        public CultureInfo CurrentLanguage
        {
            get => (CultureInfo)GetValue(CurrentLanguageProperty);
            set => SetValue(CurrentLanguageProperty, value);
        }

        public Data.KeyboardWindowViewModel KeyboardWindowViewModel { get; set; }
        public CapsLockState CapsLockStatus
        {
            get => (CapsLockState)GetValue(CapsLockStatusProperty);
            set => SetValue(CapsLockStatusProperty, value);
        }

        public bool ParagraphMode
        {
            get => (bool)GetValue(ParagraphModeProperty);
            set => SetValue(ParagraphModeProperty, value);
        }

        public TranslateTransform KeysPositionOffset
        {
            get => (TranslateTransform)GetValue(KeysPositionOffsetProperty);
            set => SetValue(KeysPositionOffsetProperty, value);
        }

        public bool IsKeyboardNumericOnly
        {
            get => (bool)GetValue(IsKeyboardNumericOnlyProperty);
            set => SetValue(IsKeyboardNumericOnlyProperty, value);
        }

        #endregion

        #region Private Methods

        private void RefreshCopyEnabled()
        {
            // The callback receives whether copying is allowed. This is the inverse of password
            // mode, so copying is turned off while a password is being edited.
            var passwordModeStatus = CommonKeyboard.RefreshCopyEnabledCallback;
            if (passwordModeStatus != null)
            {
                var target = Target;
                if (target != null)
                {
                    // The variable name says the opposite of its value: true here means the target
                    // is not in password mode.
                    var inPasswordMode = !Behaviours.GetPasswordMode(target);
                    passwordModeStatus.Invoke(inPasswordMode);
                }
            }
        }

        private void RefreshPasteEnabled()
        {
            var clipboardContainsText = CommonKeyboard.RefreshPasteEnabledCallback;
            if (clipboardContainsText != null)
            {
                clipboardContainsText.Invoke(ClipboardContainsText);
            }
        }

        internal Control GetInputControl()
        {
            var keyboardSessionNumber = Target;
            // In password mode the input goes to the password box instead of the plain keyboard
            // text box.
            if (keyboardSessionNumber != null && Behaviours.GetPasswordMode(keyboardSessionNumber))
            {
                return commonKeyboard.PasswordBox;
            }

            return commonKeyboard.KeyboardTextBox;
        }

        internal PriroraTextBox GetTarget() => Target;

        /// <summary>
        /// Determines if the requested textbox was the last textbox used to call the KeyboardWindow.
        /// </summary>
        /// <param name="textBox"></param>
        /// <returns></returns>
        public bool IsActiveTarget(PriroraTextBox textBox)
        {
            return textBox == Target;
        }

        /// <summary>
        /// Returns the Enter button of whichever layout is visible. The checks are done in order,
        /// and it returns null only if no layout is visible.
        /// </summary>
        internal KeyboardButtonBase GetActiveEnterButton()
        {
            if (alphanumericKeyboard.IsVisible)
                return alphanumericKeyboard.childId;
            if (numericKeyboard.IsVisible)
                return numericKeyboard.childId;
            if (specialKeyboard.IsVisible)
                return specialKeyboard.childId;
            if (numericOnlyKeyboard.IsVisible)
                return numericOnlyKeyboard.childId;
            return null;
        }

        private void AcceptInput()
        {
            // The text must be applied before hiding, because HideKeyboard detaches and clears the
            // target's editing state.
            ApplyTextToTarget();
            HideKeyboard(true);
        }

        private void HideKeyboard(bool changesApplied = false)
        {
            // Other windows are made hit-test visible again before anything else, so an exception
            // later in the hide cannot leave them blocked.
            SetOtherWindowsHitTestVisible(true);
            Visibility = Visibility.Hidden;
            DetachFromTarget();
            if (useAdorner)
            {
                MyAdornerLayer?.Remove(RectangleAdorner);
            }

            // Must run after the adorner is removed above, because that removal depends on this
            // session's value.
            useAdorner = true;  // reset to default state;

            // Raised last, so listeners see the keyboard already hidden and detached.
            OnKeyboardClosed(changesApplied);
        }

        private void SetOtherWindowsHitTestVisible(bool isHitTestVisible)
        {
            foreach (var appMenuWindow in AllOtherVisibleWindows())
            {
                appMenuWindow.IsHitTestVisible = isHitTestVisible;
            }
        }

        internal void ApplyTextToTarget()
        {
            var tb = commonKeyboard.KeyboardTextBox;
            var text = tb.Text;

            // Check for fixable validation rules to allow us to apply fixes.
            if (Behaviours.GetAllowOkIfInvalid(Target))
            {
                var textbinding = tb.GetBindingExpression(TextBox.TextProperty);
                if (textbinding != null)
                {
                    var validationRules = textbinding.ParentBinding.ValidationRules;

                    foreach (var rule in validationRules.OfType<IFixableValidationRule>())
                        text = rule.FixText(text);
                }
            }

            // Assigns the possibly fixed text. The PreviewTextInput raised below carries the
            // keyboard's unfixed text, not this value.
            Target.Text = text;

            // Raises a synthetic PreviewTextInput on the target, so handlers that react to typed
            // text also see the keyboard entry.
            var args = new TextCompositionEventArgs(
                InputManager.Current.PrimaryKeyboardDevice,
                new TextComposition(InputManager.Current, Target, tb.Text))
            {
                RoutedEvent = TextCompositionManager.PreviewTextInputEvent
            };

            Target.RaiseEvent(args);
        }

        private void UpdateParagraphMode()
        {
            ParagraphMode = Target != null && Behaviours.GetParagraphDisplay(Target);
        }

        private void InitializeParentWindow()
        {
            if (!isParentWindowIntialized)
            {
                // The main window becomes the owner the first time the keyboard is shown. Show
                // runs only once; later calls only change Visibility.
                Owner = System.Windows.Application.Current.MainWindow;
                Show();
                isParentWindowIntialized = true;
            }
        }

        /// <summary>
        /// Opens the virtual keyboard dialog
        /// </summary>
        /// <param name="textBox">textbox to set the value in</param>
        /// <param name="defaultText">text to display when the keyboard opens</param>
        /// <param name="positionMode">Indicates where to place the keyboard; 
        /// defaults to attached to the textbox but could be down the middle of the screen</param>
        /// <param name="title"></param>
        /// <param name="useAdorner">Use the adorner</param>
        private void OpenKeyboard(PriroraTextBox textBox,
            string defaultText = null, VirtualKeyboardPositioningMode positionMode = VirtualKeyboardPositioningMode.AttachToControl,
            string title = null, bool useAdorner = false)
        {
            // Hidden, non-hit-testable or detached text boxes never open the keyboard.
            if (textBox == null || !textBox.IsHitTestVisible)
                return;

            var presentationSource = PresentationSource.FromVisual(textBox);

            if (presentationSource == null)
                return;

            // optimization -- nothing to do if keyboard is already open
            if (IsVisible)
                return;

            this.useAdorner = useAdorner;
            // Attaches to the target and builds the binding before positioning, because the layout
            // affects the window's size.
            PositionKeyboard(textBox, defaultText);

            commonKeyboard.BatchBuildToolbox(title);

            var windowPos = new Point();
            switch (positionMode)
            {
                case VirtualKeyboardPositioningMode.AttachToControl:
                    // When no position can be found beside the control, the keyboard is centred
                    // instead. This uses keyboardGrid's explicit Width and Height, which are NaN
                    // if they are not set.
                    windowPos = GetDisplayPosition(textBox, presentationSource, keyboardGrid.Width, keyboardGrid.Height)
                       ?? CalculateCenterPosition();
                    break;
                case VirtualKeyboardPositioningMode.Center:
                    // Centring uses ActualWidth and ActualHeight, which are zero until the window
                    // has been shown once.
                    windowPos = CalculateCenterPosition(textBox);
                    break;
                case VirtualKeyboardPositioningMode.AnchoredMiddleRight:
                    windowPos = CalculateMiddleRightPosition(textBox);
                    break;
            }

            Left = windowPos.X;
            Top = windowPos.Y;

            // Other windows are blocked while the keyboard is up; HideKeyboard is the only place
            // that re-enables them.
            SetOtherWindowsHitTestVisible(false);

            ShowMe();
        }

        /// <summary>
        /// shows the keyboard
        /// </summary>
        private void ShowMe()
        {
            InitializeParentWindow();

            if (Visibility != Visibility.Visible)
            {
                Visibility = Visibility.Visible;
            }
        }

        private void DetachFromTarget()
        {
            if (Target != null)
            {
                // Unhooks the previous target before a new one is attached, so events from an old
                // text box cannot hide or refresh the keyboard.
                Target.IsVisibleChanged -= this.Target_IsVisibleChanged;
                Target.TextChanged -= this.Target_TextChanged;

                if (useAdorner)
                {
                    MyAdornerLayer?.Remove(RectangleAdorner);
                }
                Target.EditInProgress = false;
            }
        }

        private void PositionKeyboard(PriroraTextBox textBox, string defaultText = null)
        {
            // Detaching first allows switching between fields while the keyboard is open without
            // leaving EditInProgress set on the previous field.
            DetachFromTarget();
            Target = textBox;
            Target.EditInProgress = true;
            var myAdornerLayer = AdornerLayer.GetAdornerLayer(Target);
            // The adorner is added only when requested and the target has an adorner layer. If
            // there is no layer, MyAdornerLayer keeps the previous value.
            if (useAdorner && myAdornerLayer != null)
            {
                MyAdornerLayer = myAdornerLayer;
                RectangleAdorner = new global::VirtualKeyboard.AnimAdorner(Target);
                MyAdornerLayer.Add(RectangleAdorner);
            }

            SetKeyboardCharacterSets(Behaviours.GetCharacterSet(textBox));
            // The same character set decides the visible layout and the numeric-only flag, so they
            // are kept in step.
            IsKeyboardNumericOnly = Behaviours.GetCharacterSet(textBox) == CharacterSet.NumericOnly;

            Target.IsVisibleChanged += Target_IsVisibleChanged;
            Target.TextChanged += Target_TextChanged;

            // The keyboard box's binding is rebuilt for each target, so it gains the target's
            // converter and validation rules. If the keyboard box has no binding to copy, nothing
            // after this point runs.
            var bindingBase = SetTextBoxBinding();
            if (bindingBase == null)
            {
                return;
            }

            // Bind the virtual keyboard text to the newly targeted textbox.
            var bindingStatus = commonKeyboard.KeyboardTextBox.SetBinding(TextBox.TextProperty, bindingBase).Status;
            // When the binding is not active, the text, paragraph mode and numeric-only setup
            // below are skipped and a warning is traced.
            if (bindingStatus != BindingStatus.Active)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "SetBinding Failed for keyboard textbox. Error = {0}", bindingStatus);
                return;
            }

            commonKeyboard.SearchFile(Behaviours.GetPasswordMode(textBox), textBox.Text);

            UpdateParagraphMode();

            commonKeyboard.JoinBitmap(textBox, Context.GetBehaviour(textBox), defaultText);

            numericOnlyKeyboard.SetRealValueMode(Behaviours.GetRealValueMode(textBox));
        }

        private BindingBase SetTextBoxBinding()
        {
            // The relative source and path of the existing binding on the keyboard box are reused;
            // only the validation and conversion come from the target.
            var bindingExpression = commonKeyboard.KeyboardTextBox.GetBindingExpression(TextBox.TextProperty);
            if (bindingExpression == null)
            {
                return null;
            }

            var newBinding = new Binding
            {
                RelativeSource = bindingExpression.ParentBinding.RelativeSource,
                Path = bindingExpression.ParentBinding.Path,
                ValidatesOnDataErrors = true,
                ValidatesOnExceptions = true,
                NotifyOnValidationError = true
            };
            var srcBindingExpression = Target.GetBindingExpression(TextBox.TextProperty);
            if (srcBindingExpression != null)
            {
                newBinding.Converter = srcBindingExpression.ParentBinding.Converter;
                newBinding.ConverterParameter = srcBindingExpression.ParentBinding.ConverterParameter;
                // The target's own rules are added first, then the additional rules from the
                // target.
                foreach (var rule in srcBindingExpression.ParentBinding.ValidationRules)
                {
                    newBinding.ValidationRules.Add(rule);
                }
            }
            foreach (var rule in Target.GetAllAdditionalValidationRules())
            {
                newBinding.ValidationRules.Add(rule);
            }
            return newBinding;
        }

    /// <summary>
    /// Sets which view is visible based on the supplied CharacterSet
    /// </summary>
    /// <param name="characterSet"></param>
    private void SetKeyboardCharacterSets(CharacterSet characterSet)
        {
            // Any set other than Numeric or NumericOnly falls back to the alphanumeric layout.
            switch (characterSet)
            {
                case CharacterSet.Numeric:
                    alphanumericKeyboard.Visibility = Visibility.Hidden;
                    numericKeyboard.Visibility = Visibility.Visible;
                    specialKeyboard.Visibility = Visibility.Hidden;
                    numericOnlyKeyboard.Visibility = Visibility.Hidden;
                    break;
                case CharacterSet.NumericOnly:
                    alphanumericKeyboard.Visibility = Visibility.Hidden;
                    numericKeyboard.Visibility = Visibility.Hidden;
                    specialKeyboard.Visibility = Visibility.Hidden;
                    numericOnlyKeyboard.Visibility = Visibility.Visible;
                    break;
                default:
                    alphanumericKeyboard.Visibility = Visibility.Visible;
                    numericKeyboard.Visibility = Visibility.Hidden;
                    specialKeyboard.Visibility = Visibility.Hidden;
                    numericOnlyKeyboard.Visibility = Visibility.Hidden;
                    break;
            }
        }

        private Point CalculateCenterPosition(PriroraTextBox textBox = null)
        {
            Window parentWindow;

            // The option overrides the target's own window. A missing textbox, or a textbox with
            // no window, also falls back to the main window.
            if (Options.Options.AlwaysShowKeyboardOnMainScreen)
                parentWindow = System.Windows.Application.Current.MainWindow;
            else
                // Find parent window of keyboard's textbox.
                parentWindow = (textBox == null) ? System.Windows.Application.Current.MainWindow : Window.GetWindow(textBox) ?? System.Windows.Application.Current.MainWindow;

            var parentWidth = parentWindow.ActualWidth;
            var parentHeight = parentWindow.ActualHeight;

            // Centres the keyboard in the parent window in screen coordinates. For example, a
            // 1920×1080 parent at (0,0) with an 800×300 keyboard gives (560, 390).
            return new Point(parentWidth / 2.0 - ActualWidth / 2.0 + parentWindow.Left, parentHeight / 2.0 - ActualHeight / 2.0 + parentWindow.Top);

        }
        /// <summary>
        /// The keyboard's place against the right edge of the text box's window (of the main window under the same
        /// conditions as <see cref="CalculateCenterPosition"/>), centred vertically on it.
        /// </summary>
        private Point CalculateMiddleRightPosition(PriroraTextBox textBox)
        {
            var parentWindow = Options.Options.AlwaysShowKeyboardOnMainScreen
                ? System.Windows.Application.Current.MainWindow
                : Window.GetWindow(textBox) ?? System.Windows.Application.Current.MainWindow;

            return new Point(parentWindow.Left + parentWindow.ActualWidth - ActualWidth,
                parentWindow.Top + parentWindow.ActualHeight / 2.0 - ActualHeight / 2.0);
        }

        private Point? GetDisplayPosition(Visual target, PresentationSource ps, double keyboardWidth, double keyboardHeight)
        {
            //-----------------------------------------------------------------------------------------
            // Calculate keyboard position - (x,y) coordinate is equal to bottom,left of the textbox to be editted.
            // If there is no enough place for the keyboard, it is moved above the textbox.
            // If the keyboard would start left of or above the owner window, it is moved to the owner's position.

            // (TREQ 12010-013: for case inside menu use parent container of menu, not the menu itself)
            var targetVisual = target; // target or any of its parents
            var parentVisual = target; // any of target parents

            if (ps == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, "GetDisplayPos: null PresentationSource. Target was disposed?");
                return null;
            }
            if (ps.CompositionTarget == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, "GetDisplayPos: invalid target PresentationSource.CompositionTarget.");
                return null;
            }

            // walk up the visual tree and remember all parents

            Stack<DependencyObject> stack = new Stack<DependencyObject>(20);
            DependencyObject d;

            d = parentVisual;
            do
            {
                // Collects the ancestors from the nearest to the root. Popping then gives them
                // outermost first.
                d = VisualTreeHelper.GetParent(d);
                if (d != null)
                {
                    stack.Push(d);
                }
            } while (d != null);

            // pop out the previously pushed objects until we have the
            // outermost parent that is a Visual with finite bounds

            do
            {
                // Takes the outermost visual that has finite bounds as the reference for clamping.
                // The loop ends only when one is found, so a tree with no finite visual empties
                // the stack and Pop throws.
                d = stack.Pop();

                var visual = d as Visual;

                if (visual != null)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "GetDisplayPos() - Parent " + visual.DependencyObjectType.Name);

                    var bounds = VisualTreeHelper.GetDescendantBounds(visual);

                    if (!double.IsInfinity(bounds.Width)
                        && !double.IsInfinity(bounds.Height))
                    {
                        // go to that visual
                        targetVisual = visual;

                        // empty the stack (we ignore the rest of them)
                        d = null;
                    }
                }

            } while (d != null);

            // get screen resolution and modify
            // the position if it is outside of the screen size

            var m = ps.CompositionTarget.TransformToDevice; // scale factors to device pixels
            // Scale factors from device-independent units to device pixels. For example, at 150%
            // scaling M11 and M22 are 1.5.
            var devunitH = m.M11;
            var devunitV = m.M22;

            // Get the bounds of the edited control
            var hostBounds = VisualTreeHelper.GetDescendantBounds(target);
            // An empty bound means the control has no rendered size. The alternate display
            // location is used instead, and null is returned if neither has bounds, which leads to
            // centring.
            if (hostBounds.IsEmpty)
            {
                var altLocation = Behaviours.GetAlternateDisplayLocation(target);

                if (altLocation is Visual altLocationVisual)
                {
                    hostBounds = VisualTreeHelper.GetDescendantBounds(altLocationVisual);
                    if (hostBounds.IsEmpty)
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }

            var hostingParent = VisualTreeHelper.GetDescendantBounds(targetVisual);
            // Fall back to the main window size if the parent has no bounds, e.g. shift+F7
            if (hostingParent.IsEmpty)
            {
                var windowLocation = new Rect(0, 0, System.Windows.Application.Current.MainWindow.ActualWidth, System.Windows.Application.Current.MainWindow.ActualHeight);
                hostingParent = windowLocation;
            }

            // Converts the parent's size into device units as the rest of the calculation expects.
            // For example, a width of 1500 at 1.5 becomes 1000.
            hostingParent.Width = hostingParent.Width / devunitH;
            hostingParent.Height = hostingParent.Height / devunitV;


            // Get the bounds of the original control in pixel coordinates.
            var targetPt = target.PointToScreen(hostBounds.BottomLeft);

            s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("GetDisplayPos() target text box pixel pos={0}", targetPt));

            Point targetTopLeftPt = target.PointToScreen(hostBounds.TopLeft);

            // Get the bounds of the host window in pixel coordinates.
            var hostingParentDispBotRightPt = targetVisual.PointToScreen(hostingParent.BottomRight);

            // convert pixel coordinates into device-independent units
            targetPt.X = targetPt.X / devunitH;
            targetPt.Y = targetPt.Y / devunitV;
            targetTopLeftPt.Y = targetTopLeftPt.Y / devunitV;
            targetTopLeftPt.X = targetTopLeftPt.X / devunitH;

            // check if the keyboard will be outside the virtual keyboard parent window
            if (targetPt.X + keyboardWidth > hostingParentDispBotRightPt.X)
                targetPt.X = hostingParentDispBotRightPt.X - keyboardWidth;

            if (targetPt.Y + keyboardHeight > hostingParentDispBotRightPt.Y)
            {
                // If there is no room below, the keyboard is placed above the text box with a 4
                // unit gap. Otherwise it is placed 2 units below.
                targetPt.Y = targetTopLeftPt.Y - keyboardHeight - 4 /*pixels*/;
            }
            else
                targetPt.Y += 2 /*pixels*/;

            var deviceDependentPlacementTop = ps.CompositionTarget.TransformFromDevice.Transform(targetPt);

            // Here we compare position of top left corner of host window and top left corner of the virtual keyboard window.
            var ownerWindowPos = GetOwnerWindowPosition();

            s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("GetDisplayPos() target pos={0} owner pos={1}", deviceDependentPlacementTop, ownerWindowPos));

            // The keyboard is kept from starting left of or above the owner window by snapping to
            // the owner's corner.
            if (deviceDependentPlacementTop.X < ownerWindowPos.X)
                targetPt.X = ownerWindowPos.X;

            if (deviceDependentPlacementTop.Y < ownerWindowPos.Y)
                targetPt.Y = ownerWindowPos.Y;

            return targetPt;
        }

        /// <summary>
        /// Gets the top left position of the owner window, or (0,0) when there is no owner
        /// </summary>
        /// <returns></returns>
        private Point GetOwnerWindowPosition()
        {
            if (Owner == null)
            {
                return new Point(0, 0);
            }

            return new Point(Owner.Left, Owner.Top);
        }

        #endregion

        /// <summary>
        /// function to recieve direct input from the hardware
        /// </summary>
        /// <param name="text">Text we recieved from the hardware handler</param>
        public void ProcessDirectTextInput(string text)
        {
            // if the ascii is null do not pass it to the keyboard
            if (text == null)
                return;

            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(
                    new Action<object>(ProcessTextInput),
                    System.Windows.Threading.DispatcherPriority.Send,
                    text);
            }
        }

        private void ProcessTextInput(object input)
        {
            var str = input as string;

            // perform the action based on the received text
            switch (str)
            {
                // The digits and "#" press the matching key objects in the numeric and special
                // layouts, whichever layout is visible. Any other string is ignored.
                case "1":
                    numericKeyboard.addressHeader.SendKey();
                    break;
                case "2":
                    numericKeyboard.idLength.SendKey();
                    break;
                case "3":
                    numericKeyboard.dataSet.SendKey();
                    break;
                case "4":
                    numericKeyboard.captionToken.SendKey();
                    break;
                case "5":
                    numericKeyboard.activeNames.SendKey();
                    break;
                case "6":
                    numericKeyboard.currentName.SendKey();
                    break;
                case "7":
                    numericKeyboard.currentCaption.SendKey();
                    break;
                case "8":
                    numericKeyboard.pathHeader.SendKey();
                    break;
                case "9":
                    numericKeyboard.firstCategory.SendKey();
                    break;
                case "0":
                    numericKeyboard.messageAvailable.SendKey();
                    break;
                case "#":
                    specialKeyboard.parentQuery.SendKey();
                    break;
                case "Enter":
                    var activeButton = GetActiveEnterButton();

                    // Hardware Enter only accepts when the visible Enter button is enabled, so
                    // text that fails validation is not applied.
                    if (activeButton != null && activeButton.IsEnabled)
                    {
                        activeButton.SendKey();
                        AcceptInput();
                    }
                    break;
            }
        }

        public bool HasValidPrevNextControl()
        {
            return Context.GetControlThatHasPrevNext(Target) != null;
        }

        public void GoToPrevious()
        {
            // grab the control that has the PrevNext populated (may not be the same textbox).
            var currentControl = Context.GetControlThatHasPrevNext(Target);
            if (currentControl == null)
            {
                return;
            }

            // Get the previous control.
            var newControl = currentControl.GoToPrevious();

            // If there is a control, hook the keyboard up to it.
            if (newControl == null)
            {
                return;
            }

            if (newControl.EditableTextBox is { } target)
            {
                // Only retargets: the keyboard stays where it is, and no adorner or title refresh
                // happens as in OpenKeyboard.
                PositionKeyboard(target);
            }
        }

        public void GoToNext()
        {
            // grab the control that has the PrevNext populated (may not be the same textbox).
            var currentControl = Context.GetControlThatHasPrevNext(Target);
            if (currentControl == null)
            {
                return;
            }

            // Get the next control.
            var newControl = currentControl.GoToNext();

            // If there is a control, hook the keyboard up to it.
            if (newControl == null)
            {
                return;
            }

            if (newControl.EditableTextBox is { } target)
            {
                PositionKeyboard(target);
            }
        }

        #region Event Handlers
        internal void SetRealValueMode(RealValueLinkingMode realValueMode)
        {
            Behaviours.SetRealValueMode(Target, realValueMode);
        }

        /// <summary>
        /// Event fired when the keyboard closes.
        /// </summary>
        public event EventHandler KeyboardClosed;

        /// <summary>
        /// Constructs a new instance'
        /// </summary>
        private KeyboardWindow()
        {
            InitializeComponent();
            // Showing without activation keeps focus in the main window when the keyboard appears.
            ShowActivated = false; // so that grabbing focus for kb input doesn't take focus from the main window
            touchDragPositioner = new TouchDragWindowPositioner(this);

            IsVisibleChanged += KeyboardWindow_IsVisibleChanged;
            PreviewTouchDown += OnPreviewTouchDown;
        }

        /// <summary>
        /// Updates the current language when the keyboard input language changes.
        /// </summary>
        /// <param name="eventArgs"></param>
        private static void KeyboardWindowViewModel_InputLanguageChanged(object sender, TextValueEventArgs eventArgs)
        {
            // Assumes the event carries a valid culture name; an unknown name makes the
            // CultureInfo constructor throw.
            Instance.CurrentLanguage = new CultureInfo(eventArgs.TxtValue);
        }

        private static void TextBox_TouchUp(object sender, RoutedEventArgs e)
        {
            if (!ProcessUtil.ShouldHandleTouchEvents)
                return;

            TextBox_OnTouchOrMouseUp(sender, e);
        }

        private static void TextBox_MouseUp(object sender, RoutedEventArgs e)
        {
            TextBox_OnTouchOrMouseUp(sender, e);
        }

        private static void TextBox_OnTouchOrMouseUp(object sender, RoutedEventArgs e)
        {
            var textBox = sender as PriroraTextBox;

            if (textBox == null)
                return;

            // The keyboard's own text box and read-only boxes never open the keyboard.
            if (Behaviours.GetIsKeyboardWindowText(textBox) || !textBox.Editable)
                return;

            // A double click only counts on the same box as the previous up; a first click on
            // another box just records it.
            if (sender == KeyboardWindow.s_lastClickedObject)
            {
                if (WasDoubleClicked)
                {
                    var title = Context.GetKeyboardTitle(textBox);
                    // allow the adornment to be turned on so that you are aware that the keyboard is editing
                    // this textbox -- also a helpful indicator when the keyboard is visible and the select function
                    // hasn't caused it to disappear.
                    ShowKeyboard(textBox, title: title, useAdorner: true);
                }
            }
            else
                KeyboardWindow.s_lastClickedObject = sender;

            // Clears the selection on every up, so a double click does not leave a word selected
            // behind the keyboard.
            textBox.Select(0, 0);

            KeyboardWindow.s_lastMouseUp = Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// Event fired when the visibility of the keyboard changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KeyboardWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                // The keyboard is activated when shown, even though ShowActivated is false, so it
                // can receive key input.
                this.Activate();
                commonKeyboard.FormatPartition();
                RefreshCopyEnabled();
                RefreshPasteEnabled();
            }
            else if (this.AreAnyTouchesCaptured)
            {
                this.ReleaseAllTouchCaptures();
            }

            if (Target != null)
            {
                Behaviours.SetKeyboardVisible(Target, IsVisible);
            }
        }

        private void Touch_FrameReported(object sender, TouchFrameEventArgs e)
        {
            var touchPointCollection = e.GetTouchPoints(this);
            if (this.IsVisible)
            {
                foreach (var eachTouchPoint in touchPointCollection)
                {
                    if (eachTouchPoint.Action == TouchAction.Down)
                    {
                        if (this.TouchesOver != null)
                        {
                            var bTouchDeviceExists = false;
                            // check to see which of the touch point are within the windows.
                            foreach (var touchDevice in this.TouchesOver)
                            {
                                if (touchDevice.Id == eachTouchPoint.TouchDevice.Id)
                                {
                                    bTouchDeviceExists = true;
                                    break;
                                }
                            }

                            if (!bTouchDeviceExists && eachTouchPoint.TouchDevice.Target is PriroraButton)
                            {
                                this.CaptureTouch(eachTouchPoint.TouchDevice);
                            }
                        }
                        else
                        {
                            if (eachTouchPoint.TouchDevice.Target is PriroraButton)
                            {
                                this.CaptureTouch(eachTouchPoint.TouchDevice);
                            }
                        }
                    }
                    else
                        this.ReleaseTouchCapture(eachTouchPoint.TouchDevice);
                }
            }
            else if (this.AreAnyTouchesCaptured)
            {
                this.ReleaseAllTouchCaptures();
            }
        }

        private void NumericOnlyKeyboard_TogglePlusMinus(object sender, RoutedEventArgs e)
        {
            commonKeyboard.ToggleValuePositive();
        }

        private void NumericOnlyKeyboard_ClearInput(object sender, RoutedEventArgs e)
        {
            commonKeyboard.ClearInputValue();
        }

        private void CommonKeyboard_SwitchKeyboard(object sender, RoutedEventArgs e)
        {
            // Cycles alphanumeric to numeric to special and back. The numeric-only layout is never
            // part of the cycle.
            if (alphanumericKeyboard.IsVisible)
            {
                alphanumericKeyboard.Visibility = Visibility.Hidden;
                numericKeyboard.Visibility = Visibility.Visible;
                specialKeyboard.Visibility = Visibility.Hidden;
            }
            else if (numericKeyboard.IsVisible)
            {
                alphanumericKeyboard.Visibility = Visibility.Hidden;
                numericKeyboard.Visibility = Visibility.Hidden;
                specialKeyboard.Visibility = Visibility.Visible;
            }
            else if (specialKeyboard.IsVisible)
            {
                alphanumericKeyboard.Visibility = Visibility.Visible;
                numericKeyboard.Visibility = Visibility.Hidden;
                specialKeyboard.Visibility = Visibility.Hidden;
            }
        }

        private void CommonKeyboard_CloseRequested(object sender, RoutedEventArgs e)
        {
            HideKeyboard();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // just hide the window if user closes it from windows screen.
            if (PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode)
            {
                return;
            }

            HideKeyboard();
            // Closing from the system is turned into a hide, so the single instance remains
            // usable.
            e.Cancel = true;
        }

        private void Target_TextChanged(object sender, TextChangedEventArgs e)
        {
            commonKeyboard.HidePackage(Target);
        }

        private void Target_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var tb = sender as TextBox;

            if (tb == null)
                return;

            if (!tb.IsVisible && Behaviours.GetHideKeyboardWhenNotVisible(tb))
            {
                HideKeyboard();
            }
        }


        void Keyboard_OnInputAccepted(object sender, RoutedEventArgs e)
        {
            AcceptInput();
        }

        private void Grid_Error(object sender, ValidationErrorEventArgs e)
        {
            // The Enter buttons are disabled while the keyboard text has a validation error,
            // unless invalid input is allowed.
            var validation = !Validation.GetHasError(commonKeyboard.KeyboardTextBox) || Behaviours.GetAllowOkIfInvalid(commonKeyboard.KeyboardTextBox);

            specialKeyboard.childId.IsEnabled = validation;
            numericKeyboard.childId.IsEnabled = validation;
            alphanumericKeyboard.childId.IsEnabled = validation;
            numericOnlyKeyboard.childId.IsEnabled = validation;
        }

        private void DragHandle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void DragHandle_TouchDown(object sender, TouchEventArgs e)
        {
            if (!ProcessUtil.ShouldHandleTouchEvents)
                return;

            touchDragPositioner.BeginDrag(e, sender as IInputElement);
        }

        private void DragHandle_TouchMove(object sender, TouchEventArgs e)
        {
            if (!ProcessUtil.ShouldHandleTouchEvents)
                return;

            touchDragPositioner.UpdateDrag(e, sender as IInputElement);
        }

        private void DragHandle_TouchUp(object sender, TouchEventArgs e)
        {
            if (!ProcessUtil.ShouldHandleTouchEvents)
                return;

            touchDragPositioner.EndDrag(e);
        }

        private void OnPreviewTouchDown(object sender, TouchEventArgs touchEventArgs)
        {
            this.Activate();
        }
        #endregion

        #region Raise Events

        /// <summary>
        /// Event raised to indicate that the keyboard has closed.
        /// </summary>
        /// <param name="changesAppliedtoTarget"></param>
        protected virtual void OnKeyboardClosed(bool changesAppliedtoTarget)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("OnKeyboardClosed called [changes applied={0}]", changesAppliedtoTarget));
            KeyboardClosed?.Invoke(this, new BoolValueEventArgs(changesAppliedtoTarget));
        }

        #endregion

        protected override void OnParentAppSelectedForView(bool selectionState)
        {
            if (!selectionState)
            {
                // Switching away from the app hides the keyboard only on a console.
                if (ProcessUtil.IsOnAConsole && IsVisible)
                    HideKeyboard();
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var source = (HwndSource) PresentationSource.FromVisual(this);
            source.AddHook(WndProc);
        }

        private const int WM_MOUSEACTIVATE = 0x0021;
        private const int MA_NOACTIVATE = 3;

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // Answering MA_NOACTIVATE stops mouse clicks from activating the window, so focus
                // stays with the main window while keys are clicked.
                case WM_MOUSEACTIVATE:
                    handled = true;
                    return new IntPtr(MA_NOACTIVATE);
                default:
                    handled = false;
                    return IntPtr.Zero;
            }
        }

        public enum VirtualKeyboardPositioningMode
        {
            AttachToControl = 0,
            Center = 1,
            // Against the right edge of the text box's window, halfway down it (031's dynamic automation panel).
            AnchoredMiddleRight = 2,
        }
    }
}
