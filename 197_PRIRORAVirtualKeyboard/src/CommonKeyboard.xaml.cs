/*
 * Implements an on-screen text keyboard panel that copies a target TextBox's text into its own box
 * and offers select, copy, paste and selection-movement buttons. It moves to a previous or next
 * field either through the keyboard window or by injecting a switch press into an assigner
 * control. Caps Lock separates single from double actions: a single click starts a shared 200 ms
 * timer whose tick toggles shift, unless a double click or double tap came within the last second.
 * A double action toggles the locked uppercase state instead. Shift state lives on
 * KeyboardWindow.Instance; this control changes it and raises bubbling Shift and CapsLock events.
 * JoinBitmap must run before prev/next navigation, since it creates the executer controls and
 * records which specifiers exist.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.WpfCustomControls;
using ProcessUtil = PRIRORA.UtilsLib.Platform.ProcessUtil;

namespace PRIRORA.VirtualKeyboard
{
  /// <summary>
  /// Interaction logic for CommonKeyboard.xaml
  /// </summary>
  public partial class CommonKeyboard : KeyboardBase
  {
    #region Private Fields

    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("CommonKeyboard");
    /// <summary>
    /// Shared by all instances and created by the static constructor only outside design mode; its
    /// tick acts on whichever keyboard s_instance holds.
    /// </summary>
    private static readonly DispatcherTimer s_clickWaitTimer;
    /// <summary>
    /// Each constructor overwrites this, so the timer tick reaches the most recently created
    /// keyboard.
    /// </summary>
    private static CommonKeyboard? s_instance;
    /// <summary>
    /// Static multicast delegates: each constructed keyboard adds its handlers, and invoking one
    /// calls every keyboard registered so far.
    /// </summary>
    internal static CancelShiftHandler CancelShiftCallback;
    internal static RefreshEnabledHandler RefreshCopyEnabledCallback;
    internal static RefreshEnabledHandler RefreshPasteEnabledCallback;

    /// <summary>
    /// Times the gap between Caps Lock touches for IsDoubleTap; it is restarted on every touch.
    /// </summary>
    private readonly Stopwatch tapStopwatch = new Stopwatch();
    /// <summary>
    /// Set by JoinBitmap when the target carries a function specifier; it chooses which Navigate
    /// overload GoToPrevious and GoToNext use.
    /// </summary>
    private bool hasPrevFunction;
    private bool hasNextFunction;
    /// <summary>
    /// Kept so RefreshCopyEnabled can keep Copy disabled while in password mode.
    /// </summary>
    private bool isPasswordMode;
    /// <summary>
    /// Tick of the last Caps Lock double action; OnClickWaitElapsed compares against it to suppress
    /// the pending single-click toggle.
    /// </summary>
    private int lastCapsLockDoubleClickTick;
    private Point lastTapLocation;  // For deciding which taps to nullified and which to count
    /// <summary>
    /// Makes EnsureExecuterControls create the two assigner controls only once per instance.
    /// </summary>
    private bool executerControlsInitialized;
    /// <summary>
    /// Fallback title used by BatchBuildToolbox when the given title is null or blank.
    /// </summary>
    private const string TitleString = "Please enter a valid value";
    private AutoEventAssignerControl? prevExecuterControl;
    private AutoEventAssignerControl? nextExecuterControl;

    #endregion

    #region Public Fields

    public static readonly RoutedEvent SwitchKeyboardEvent = EventManager.RegisterRoutedEvent(
      "SwitchKeyboard",
      RoutingStrategy.Bubble,
      typeof(RoutedEventHandler),
      typeof(CommonKeyboard));

    public static readonly RoutedEvent CapsLockEvent = EventManager.RegisterRoutedEvent(
      "CapsLock",
      RoutingStrategy.Bubble,
      typeof(RoutedEventHandler),
      typeof(CommonKeyboard));

    public static readonly RoutedEvent ShiftEvent = EventManager.RegisterRoutedEvent(
      "Shift",
      RoutingStrategy.Bubble,
      typeof(RoutedEventHandler),
      typeof(CommonKeyboard));

    public static readonly RoutedEvent CloseRequestedEvent = EventManager.RegisterRoutedEvent(
      "CloseRequested",
      RoutingStrategy.Bubble,
      typeof(RoutedEventHandler),
      typeof(CommonKeyboard));

    #endregion

    #region Constructors

    static CommonKeyboard()
    {
      if (!ProcessUtil.IsInDesignMode)
      {
        // This DispatcherTimer constructor starts the timer at once, which is why the instance
        // constructor stops it again.
        s_clickWaitTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 200), DispatcherPriority.Background, mouseWaitTimer_Tick, Dispatcher.CurrentDispatcher);
      }
    }

    public CommonKeyboard()
    {
      s_instance = this;
      InitializeComponent();

      // Handlers are appended per instance, so every keyboard created so far responds to these
      // callbacks.
      CancelShiftCallback += OnCancelShift;
      RefreshCopyEnabledCallback += RefreshCopyEnabled;
      RefreshPasteEnabledCallback += RefreshPasteEnabled;
      s_clickWaitTimer.Stop();
    }

    #endregion

    #region Delegates

    internal delegate void RefreshEnabledHandler(bool enable);

    internal delegate void CancelShiftHandler();

    #endregion

    #region Properties

    private AutoEventAssignerControl? PrevExecuterControl
    {
      get { return prevExecuterControl; }
      set { prevExecuterControl = value; }
    }

    private AutoEventAssignerControl? NextExecuterControl
    {
      get { return nextExecuterControl; }
      set { nextExecuterControl = value; }
    }

    internal PriroraTextBox KeyboardTextBox
    {
      get { return textDisplay.KeyboardTextBox; }
    }

    internal PasswordBox PasswordBox
    {
      get { return textDisplay.PasswordTextBox; }
    }

    /// <summary>
    /// Backed by a dependency property registered on KeyboardWindow; the handlers below read and
    /// write KeyboardWindow.Instance directly instead.
    /// </summary>
    public CapsLockState CapsLockStatus
    {
      get { return (CapsLockState)GetValue(KeyboardWindow.CapsLockStatusProperty); }
      set { SetValue(KeyboardWindow.CapsLockStatusProperty, value); }
    }

    #endregion

    #region Events

    /// <summary>
    /// Occurs when the user requests the On-Screen Keyboard should be switched
    /// </summary>
    public event RoutedEventHandler SwitchKeyboard
    {
      add { AddHandler(SwitchKeyboardEvent, value); }
      remove { RemoveHandler(SwitchKeyboardEvent, value); }
    }

    /// <summary>
    /// Raises the <see cref="SwitchKeyboard"/> event.
    /// </summary>
    private void RaiseSwitchKeyboardEvent()
    {
      RaiseEvent(new RoutedEventArgs(SwitchKeyboardEvent));
    }

    /// <summary>
    /// Occurs when a user clicks the Caps Lock button
    /// </summary>
    public event RoutedEventHandler CapsLock
    {
      add { AddHandler(CapsLockEvent, value); }
      remove { RemoveHandler(CapsLockEvent, value); }
    }

    /// <summary>
    /// Raises the <see cref="CapsLock"/> event.
    /// </summary>
    private void RaiseCapsLockEvent()
    {
      var e = new RoutedEventArgs(CapsLockEvent) { Source = this };
      RaiseEvent(e);

      s_trace.TraceEvent(TraceEventType.Verbose, 0, "RaiseCapsLockEvent Raising CapsLockEvent with CapsLockStatus = {0}", KeyboardWindow.Instance.CapsLockStatus);
    }

    /// <summary>
    /// Occurs when a user clicks the Shift button
    /// </summary>
    public event RoutedEventHandler Shift
    {
      add { AddHandler(ShiftEvent, value); }
      remove { RemoveHandler(ShiftEvent, value); }
    }

    /// <summary>
    /// Raises the <see cref="Shift"/> event.
    /// </summary>
    private void RaiseShiftEvent()
    {
      RaiseEvent(new RoutedEventArgs(ShiftEvent) { Source = this });
    }

    /// <summary>
    /// Occurs when The Close Button is pressed
    /// </summary>
    public event RoutedEventHandler CloseRequested
    {
      add { AddHandler(CloseRequestedEvent, value); }
      remove { RemoveHandler(CloseRequestedEvent, value); }
    }

    /// <summary>
    /// Removes the title handler from the current target before raising CloseRequested, so the
    /// closed keyboard stops reacting to that target's title changes. A new delegate to the same
    /// instance method compares equal, so RemoveHandler finds the one added in JoinBitmap.
    /// </summary>
    internal void HideMemory()
    {
      var uiTargetControl = KeyboardWindow.Instance.GetTarget();
      if (uiTargetControl != null)
      {
        uiTargetControl.RemoveHandler(Context.KeyboardTitleChangedEvent, new RoutedEventHandler(UpdateKeyboardTitle));
      }

      RaiseEvent(new RoutedEventArgs(CloseRequestedEvent) { Source = this });
    }

    #endregion

    #region Private Event Handlers

    /// <summary>
    /// Stops the timer so each click fires it only once, then lets the current instance decide
    /// whether the click still counts as a single click.
    /// </summary>
    private static void mouseWaitTimer_Tick(object? sender, EventArgs e)
    {
      try
      {
        ThreadManager.AddAndSetDebugName("CommonKeyboard.MouseWaitTimerTick");
        s_clickWaitTimer.Stop();

        var instance = s_instance;
        if (s_instance != null)
        {
          instance.OnClickWaitElapsed();
        }
      }
      finally
      {
        ThreadManager.ClearDebugName();
      }
    }

    /// <summary>
    /// Clears a pending one-shot shift first, then flips between UppercaseLock and Lowercase.
    /// Example: from UppercaseOnce, OnCancelShift sets Lowercase, so the ternary yields
    /// UppercaseLock. The recorded tick makes a timer tick within the next second do nothing.
    /// </summary>
    private void ProcessCapsLockDoubleTouch(object sender, TouchEventArgs e)
    {
      lastCapsLockDoubleClickTick = Environment.TickCount;
      OnCancelShift();

      KeyboardWindow.Instance.CapsLockStatus = (KeyboardWindow.Instance.CapsLockStatus == CapsLockState.UppercaseLock) ? CapsLockState.Lowercase : CapsLockState.UppercaseLock;
      s_trace.TraceEvent(TraceEventType.Verbose, 0, "ProcessCapsLockDoubleTouch set CapsLockStatus = {0} calling RaiseCapsLockEvent", KeyboardWindow.Instance.CapsLockStatus);
      RaiseCapsLockEvent();
    }

    private void CapsLockKeyButton_PreviewTouchDown(object sender, TouchEventArgs e)
    {
      // Only the second of two close, quick touches is handled here; a single touch falls through
      // to the normal button handling.
      if (IsDoubleTap(e))
      {
        ProcessCapsLockDoubleTouch(sender, e);
        e.Handled = true;
      }
    }

    private void NumericKeyButton_Click(object sender, RoutedEventArgs e)
    {
      RaiseSwitchKeyboardEvent();
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
      HideMemory();
    }

    /// <summary>
    /// Does not toggle right away; waiting lets a following mouse double click stop the timer and
    /// take over.
    /// </summary>
    private void CapsLockButton_Click(object sender, RoutedEventArgs e)
    {
      s_clickWaitTimer.Start();

      // click button is for normal touch and mouse clicks
      e.Handled = true;
    }

    private void CapsLockKeyButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // Cancels the single-click wait started by the first click of the pair.
      s_clickWaitTimer.Stop();

      // double click button is for mouse double clicks
      e.Handled = true;

      lastCapsLockDoubleClickTick = Environment.TickCount;
      OnCancelShift();

      KeyboardWindow.Instance.CapsLockStatus = (KeyboardWindow.Instance.CapsLockStatus == CapsLockState.UppercaseLock) ? CapsLockState.Lowercase : CapsLockState.UppercaseLock;
      s_trace.TraceEvent(TraceEventType.Verbose, 0, "CapsLockKeyButton_MouseDoubleClick set CapsLockStatus = {0}", KeyboardWindow.Instance.CapsLockStatus.ToString());
      RaiseCapsLockEvent();
    }

    private void SelectButton_Click(object sender, RoutedEventArgs e)
    {
      ToggleSelect();
    }

    private void CopyButton_Click(object sender, RoutedEventArgs e)
    {
      Copy();
    }

    private void PasteButton_Click(object sender, RoutedEventArgs e)
    {
      Paste();
    }

    private void IncrementButton_Click(object sender, RoutedEventArgs e)
    {
      IncrementSelect();
    }

    private void DecrementButton_Click(object sender, RoutedEventArgs e)
    {
      DecrementSelect();
    }

    private void UpButton_Click(object sender, RoutedEventArgs e)
    {
      SelectUp();
    }

    private void DownButton_Click(object sender, RoutedEventArgs e)
    {
      SelectDown();
    }

    private void PrevButton_Click(object sender, RoutedEventArgs e)
    {
      GoToPrevious();
    }

    private void NextButton_Click(object sender, RoutedEventArgs e)
    {
      GoToNext();
    }

    private void EscapeButton_Click(object sender, RoutedEventArgs e)
    {
      HideMemory();
    }

    /// <summary>
    /// Commits and closes only when the window's active enter button exists and is enabled;
    /// otherwise the press is ignored and the keyboard stays open.
    /// </summary>
    private void ConfirmClose_Click(object sender, RoutedEventArgs e)
    {
      var okCancelButtons = KeyboardWindow.Instance.GetActiveEnterButton();
      if (okCancelButtons == null || !okCancelButtons.IsEnabled)
      {
        return;
      }

      KeyboardWindow.Instance.ApplyTextToTarget();

      HideMemory();
    }
    #endregion

    #region Public Methods

    public void ToggleValuePositive()
    {
      textDisplay.ToggleValuePositive();
    }

    public void ClearInputValue()
    {
      textDisplay.ClearInputValue();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Compares the absolute X and Y differences separately, so the test area is a square, not a
    /// circle. Example with 40: (0,0) and (30,35) pass; (0,0) and (41,0) fail.
    /// </summary>
    private static bool IsWithinDistance(Point first, Point second, int maxDistance)
    {
      Vector change = first - second;

      if (change.X * (change.X < 0 ? -1 : 1) > maxDistance)
      {
        return false;
      }

      if (change.Y * (change.Y < 0 ? -1 : 1) > maxDistance)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// In design mode nothing is created and both controls stay null; the null-forgiving uses in
    /// JoinBitmap and GoToPrevious/GoToNext depend on this having run.
    /// </summary>
    private void EnsureExecuterControls()
    {
      if (!ProcessUtil.IsInDesignMode && !executerControlsInitialized)
      {
        executerControlsInitialized = true;
        PrevExecuterControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.None, 0, 0);
        NextExecuterControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.None, 0, 0);
      }
    }

    /// <summary>
    /// Loads the target's text, or the given override, into the keyboard box with the caret at the
    /// end. It shows prev/next buttons only for PrevNext and binds the executer controls to any
    /// specifiers attached to the target.
    /// </summary>
    internal void JoinBitmap(TextBox target, ContextType contextType, string? text = null)
    {
      EnsureExecuterControls();

      PriroraTextBox textBox = KeyboardTextBox;

      // An empty override string still replaces the target's text; only null falls back to it.
      textBox.Text = text ?? target.Text;
      textBox.CaretIndex = textBox.Text.Length;

      switch (contextType)
      {
        case ContextType.PrevNext:
          var visibleVisibility = Visibility.Visible;
          prevButton.Visibility = visibleVisibility;
          nextButton.Visibility = visibleVisibility;
          break;
        case ContextType.None:
        default:
          var hiddenVisibility = Visibility.Collapsed;
          prevButton.Visibility = hiddenVisibility;
          nextButton.Visibility = hiddenVisibility;
          break;
      }

      AssignerFunctionSpecifier? specifier = Context.GetGoToPreviousFunctionSpecifier(target);
      if (specifier != null)
      {
        hasPrevFunction = true;
        // Once bound, GoToPrevious injects a press into this control instead of asking the window
        // to move.
        AssignerHelpers.AssignControlToFunction(PrevExecuterControl!, specifier);
      }
      else
      {
        hasPrevFunction = false;
      }

      AssignerFunctionSpecifier? specifier2 = Context.GetGoToNextFunctionSpecifier(target);
      if (specifier2 != null)
      {
        hasNextFunction = true;
        AssignerHelpers.AssignControlToFunction(NextExecuterControl!, specifier2);
      }
      else
      {
        hasNextFunction = false;
      }

      // The title handler is added on each PrevNext call; HideMemory removes it again when the
      // keyboard closes.
      if (contextType == ContextType.PrevNext)
      {
        // Added this because there's a scenario where the next button should be disabled, but we don't know about until the #hybrid prompt happens (BU-78922)
        target.AddHandler(Context.KeyboardTitleChangedEvent, new RoutedEventHandler(UpdateKeyboardTitle));
      }
    }

    /// <summary>
    /// Loads and selects the password, sets the text box's password behaviour, and disables Select,
    /// Copy and Paste while in password mode. An active selection is cleared and the Select toggle
    /// turned off.
    /// </summary>
    internal void SearchFile(bool passwordMode, string password)
    {
      isPasswordMode = passwordMode;
      PasswordBox.Password = password;
      PasswordBox.SelectAll();
      Behaviours.SetPasswordMode(KeyboardTextBox, passwordMode);

      selectButton.IsEnabled = !passwordMode;
      copyButton.IsEnabled = !passwordMode;
      pasteButton.IsEnabled = !passwordMode;
      if (selectButton.Checked && passwordMode)
      {
        textDisplay.Deselect();
        ToggleSelect();
      }
    }

    /// <summary>
    /// A double tap is a touch within 40 units on each axis of the previous one and under 0.3 s
    /// after it. Both are updated on every call, so a third quick tap is judged against the second.
    /// On the first touch the stopwatch has never run, Elapsed is zero, and the time test fails.
    /// </summary>
    private bool IsDoubleTap(TouchEventArgs touchArgs)
    {
      Point currentLocation = touchArgs.GetTouchPoint(this).Position;

      // check if the user tapped within a certain radius of the previous
      bool tapsAreCloseInDistance = IsWithinDistance(currentLocation, lastTapLocation, 40);
      // save the location for next time
      lastTapLocation = currentLocation;

      s_trace.TraceEvent(TraceEventType.Verbose, 0, "IsDoubleTap tapsAreCloseInDistance = {0}", tapsAreCloseInDistance);

      TimeSpan delta = tapStopwatch.Elapsed;
      tapStopwatch.Restart();
      bool tapsAreCloseInTime = delta != TimeSpan.Zero && delta < TimeSpan.FromSeconds(0.3);
      s_trace.TraceEvent(TraceEventType.Verbose, 0, "IsDoubleTap tapsAreCloseInTime = {0}", tapsAreCloseInTime);

      return tapsAreCloseInDistance && tapsAreCloseInTime;
    }

    /// <summary>
    /// Turning select on records the start index in the display; turning it off drops the
    /// selection.
    /// </summary>
    private void ToggleSelect()
    {
      if (selectButton.Checked)
      {
        textDisplay.Deselect();
      }
      else
      {
        textDisplay.SetSelectStartIndex();
      }

      selectButton.Checked = !selectButton.Checked;
    }

    /// <summary>
    /// This and the three movement methods below act only while Select is checked.
    /// </summary>
    private void IncrementSelect()
    {
      if (selectButton.Checked)
      {
        textDisplay.IncrementSelectIndex();
      }
    }

    private void DecrementSelect()
    {
      if (selectButton.Checked)
      {
        textDisplay.DecrementSelectIndex();
      }
    }

    private void SelectUp()
    {
      if (selectButton.Checked)
      {
        textDisplay.UpSelect();
      }
    }

    private void SelectDown()
    {
      if (selectButton.Checked)
      {
        textDisplay.DownSelect();
      }
    }

    /// <summary>
    /// Enables Paste because the clipboard now holds copied text.
    /// </summary>
    private void Copy()
    {
      textDisplay.CopyToClipboard();
      RefreshPasteEnabled(true);
    }

    /// <summary>
    /// Pasting ends select mode if it was on.
    /// </summary>
    private void Paste()
    {
      textDisplay.PasteFromClipboard();
      if (selectButton.Checked)
      {
        ToggleSelect();
      }
    }

    private void GoToPrevious()
    {
      if (hasPrevFunction)
      {
        Navigate(PrevExecuterControl!);
      }
      else
      {
        Navigate(true);
      }
    }

    private void GoToNext()
    {
      if (hasNextFunction)
      {
        Navigate(NextExecuterControl!);
      }
      else
      {
        Navigate(false);
      }
    }

    /// <summary>
    /// Requires an enabled enter button and a valid prev/next control in the window. The text is
    /// applied to the current target before moving so edits are kept, then selected so new typing
    /// replaces it.
    /// </summary>
    private void Navigate(bool previous)
    {
      var okButton = KeyboardWindow.Instance.GetActiveEnterButton();
      if (okButton == null || !okButton.IsEnabled)
      {
        return;
      }

      bool doIt = KeyboardWindow.Instance.HasValidPrevNextControl();
      if (doIt)
      {
        KeyboardWindow.Instance.ApplyTextToTarget();

        if (previous)
        {
          KeyboardWindow.Instance.GoToPrevious();
        }
        else
        {
          KeyboardWindow.Instance.GoToNext();
        }

        textDisplay.KeyboardTextBox.SelectAll();
      }
    }

    /// <summary>
    /// Skips the window's prev/next check; it commits the text and lets the assigner control handle
    /// the move.
    /// </summary>
    private void Navigate(AssignerControl executerControl)
    {
      var okButton = KeyboardWindow.Instance.GetActiveEnterButton();
      if (okButton == null || !okButton.IsEnabled)
      {
        return;
      }

      KeyboardWindow.Instance.ApplyTextToTarget();
      AssignerHelpers.InjectSwitchPressInputToAssignerControl(executerControl);
      textDisplay.KeyboardTextBox.SelectAll();
    }

    /// <summary>
    /// Applies the culture to both boxes, so typing uses the same input language in normal and
    /// password mode.
    /// </summary>
    internal void ReduceSymbol(CultureInfo culture)
    {
      InputLanguageManager.SetInputLanguage(KeyboardTextBox, culture);
      InputLanguageManager.SetInputLanguage(PasswordBox, culture);
    }

    /// <summary>
    /// Focus gives the box logical focus; Keyboard.Focus also gives it keyboard focus so typed keys
    /// reach it.
    /// </summary>
    internal void FormatPartition()
    {
      KeyboardTextBox.Focus();
      KeyboardTextBox.SelectAll();
      Keyboard.Focus(KeyboardTextBox);
    }

    /// <summary>
    /// Refreshes from the source only when the whole text is selected. An empty box has length 0
    /// and selection length 0, so it is refreshed as well.
    /// </summary>
    internal void HidePackage(TextBox source)
    {
      // We only want to do this special thing if Select All has been done.
      if (KeyboardTextBox.SelectionLength == KeyboardTextBox.Text.Length)
      {
        KeyboardTextBox.Text = source.Text;
        KeyboardTextBox.SelectAll();
      }
    }

    /// <summary>
    /// Lowercase becomes UppercaseOnce with a Shift event; UppercaseOnce or UppercaseLock become
    /// Lowercase with Shift then CapsLock. Any other state is left as it is.
    /// </summary>
    private void ToggleCapsLockState()
    {
      switch (KeyboardWindow.Instance.CapsLockStatus)
      {
        case CapsLockState.Lowercase:
          KeyboardWindow.Instance.CapsLockStatus = CapsLockState.UppercaseOnce;
          s_trace.TraceEvent(TraceEventType.Verbose, 0, "ToggleCapsLockState CapsLockStatus set to UppercaseOnce; calling RaiseShiftEvent");
          RaiseShiftEvent();
          break;
        case CapsLockState.UppercaseOnce:
        case CapsLockState.UppercaseLock:
          KeyboardWindow.Instance.CapsLockStatus = CapsLockState.Lowercase;
          s_trace.TraceEvent(TraceEventType.Verbose, 0, "ToggleCapsLockState CapsLockStatus set to Lowercase; Calling RaiseShiftEvent THEN RaiseCapsLockEvent");
          RaiseShiftEvent();
          RaiseCapsLockEvent();
          break;
      }
    }

    private void OnClickWaitElapsed()
    {
      // Subtracting tickcounts is OK; it's an overflow thing.
      int timeDelta = Environment.TickCount - lastCapsLockDoubleClickTick;
      // Example: double click at tick 5000, timer tick at 5200 gives 200, so the single-click
      // toggle is skipped.
      if (timeDelta > 1000)
      {
        ToggleCapsLockState();
      }
    }

    /// <summary>
    /// Clears only the one-shot uppercase; locked uppercase is left alone. It is also reachable
    /// through CancelShiftCallback.
    /// </summary>
    private void OnCancelShift()
    {
      // If it is currently selected, unselect it.
      if (KeyboardWindow.Instance.CapsLockStatus == CapsLockState.UppercaseOnce)
      {
        KeyboardWindow.Instance.CapsLockStatus = CapsLockState.Lowercase;
        s_trace.TraceEvent(TraceEventType.Verbose, 0, "OnCancelShift set CapsLockStatus = {0}", KeyboardWindow.Instance.CapsLockStatus);
        RaiseShiftEvent();
      }
    }

    private void RefreshCopyEnabled(bool enable)
    {
      // Don't allow copy in password mode.
      copyButton.IsEnabled = enable && !isPasswordMode;
    }

    /// <summary>
    /// Called after Copy and through RefreshPasteEnabledCallback.
    /// </summary>
    private void RefreshPasteEnabled(bool enable)
    {
      pasteButton.IsEnabled = enable;
    }

    internal void BatchBuildToolbox(string title)
    {
      titleTextBlock.Text = TitleString;
      if (!string.IsNullOrWhiteSpace(title))
      {
        titleTextBlock.Text = title;
      }
    }

    /// <summary>
    /// The target's title may be null or blank, in which case BatchBuildToolbox shows the fallback
    /// text.
    /// </summary>
    private void UpdateKeyboardTitle(object sender, RoutedEventArgs e)
    {
      string title = Context.GetKeyboardTitle(KeyboardWindow.Instance.GetTarget()!);
      BatchBuildToolbox(title);
    }
    #endregion
  }
}
