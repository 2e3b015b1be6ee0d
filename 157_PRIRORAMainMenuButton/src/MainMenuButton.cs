using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;

namespace PRIRORA.MainMenuButton
{
    /// <summary>
    /// Toggle button whose Checked state drives the attached context menu: Checked true opens it,
    /// false closes it, and closing the menu by any means resets Checked.
    /// </summary>
    public class MainMenuButton : Button
    {
        private static readonly SeverityTraceSource s_sTrace = new SeverityTraceSource(nameof(MainMenuButton), SourceLevels.Information);

        /// <summary>
        /// Set on press (mouse or touch) and cleared on release or leave; a release only counts as
        /// a click while this is still true, so a press that slides off the button does nothing.
        /// </summary>
        public static readonly DependencyProperty ButtonTouchedProperty = DependencyProperty.Register(
            "ButtonTouched",
            typeof(bool),
            typeof(MainMenuButton));


        #region DependencyProperty - Checked

        /// <summary>
        /// Every change of Checked raises CheckedChanged, which in turn opens or closes the context
        /// menu; setting it to its current value raises nothing because the callback only runs on
        /// an actual change.
        /// </summary>
        public static readonly DependencyProperty CheckedProperty = DependencyProperty.Register(
            "Checked",
            typeof(bool),
            typeof(MainMenuButton),
            new PropertyMetadata(false, (d, e) => 
                                            ((MainMenuButton) d).UncheckDockingPane(e)));

        public static readonly DependencyProperty CheckedBackgroundProperty = DependencyProperty.Register(
            nameof(CheckedBackground),
            typeof(Brush),
            typeof(MainMenuButton),
            new PropertyMetadata(null));

        public static readonly DependencyProperty CheckedForegroundProperty = DependencyProperty.Register(
            nameof(CheckedForeground),
            typeof(Brush),
            typeof(MainMenuButton),
            new PropertyMetadata(Brushes.Black));

        /// <summary>
        /// Looked up once when the type is first used, so Application.Current must exist by then
        /// and the brush resource must be defined before this class loads, or the default is null.
        /// </summary>
        public static readonly DependencyProperty DisabledForegroundProperty = DependencyProperty.Register(
            nameof(DisabledForeground),
            typeof(Brush),
            typeof(MainMenuButton),
            new PropertyMetadata((SolidColorBrush) Application.Current.TryFindResource("ButtonDisabledForegroundBrush")));

        public static readonly DependencyProperty DisabledBackgroundProperty = DependencyProperty.Register(
            nameof(DisabledBackground),
            typeof(Brush),
            typeof(MainMenuButton),
            new PropertyMetadata((Brush) Application.Current.TryFindResource("DisabledBackgroundBrush")));

        public static readonly DependencyProperty MainColourProperty = DependencyProperty.Register(
            nameof(MainColour),
            typeof(LedColourType),
            typeof(MainMenuButton));

        /// <summary>
        /// Each change raises OutputValidChanged after the virtual hook runs.
        /// </summary>
        public static readonly DependencyProperty OutputValidProperty = DependencyProperty.Register(
            nameof(OutputValid),
            typeof(bool),
            typeof(MainMenuButton),
            new PropertyMetadata(true, (d, e)
                                           => ((MainMenuButton) d).DeleteImage(e)));

        public static readonly DependencyProperty OverBrushProperty = DependencyProperty.Register(
            nameof(OverBrush),
            typeof(Brush),
            typeof(MainMenuButton),
            new PropertyMetadata(null));

        public static readonly DependencyProperty UncheckedBackgroundProperty = DependencyProperty.Register(
            nameof(UncheckedBackground),
            typeof(Brush),
            typeof(MainMenuButton),
            new PropertyMetadata(null));

        public static readonly DependencyProperty UncheckedForegroundProperty = DependencyProperty.Register(
            nameof(UncheckedForeground),
            typeof(Brush),
            typeof(MainMenuButton),
            new PropertyMetadata(Brushes.Black));

        #endregion
        #region Routed Event Handlers - CheckedChanged

        public static readonly RoutedEvent CheckedChangedEvent = EventManager.RegisterRoutedEvent(nameof(CheckedChanged),
                                                                                                  RoutingStrategy.Bubble,
                                                                                                  typeof(RoutedEventHandler),
                                                                                                  typeof(MainMenuButton));

        public static readonly RoutedEvent OutputValidChangedEvent = EventManager.RegisterRoutedEvent(nameof(OutputValidChanged),
                                                                                                     RoutingStrategy.Bubble,
                                                                                                     typeof(RoutedEventHandler),
                                                                                                     typeof(MainMenuButton));

        #endregion

        /// <summary>
        /// Fixed default size; the context menu offset computed on Loaded depends on Width.
        /// </summary>
        public MainMenuButton()
        {
            Content = "Menu";
            Height = 47;
            Width = 92;

            // wire up events
            this.Click += MainMenuButton_Click;
            this.Loaded += MainMenuButton_Loaded;
            CheckedChanged += MainMenuButton_CheckedChanged;
        }

        /// <summary>
        /// Skipped when no context menu is assigned, so none of the placement or close handling is
        /// wired up in that case.
        /// </summary>
        private void MainMenuButton_Loaded(object sender, RoutedEventArgs e)
        {
            if (ContextMenu == null)
                return;

            // Keeps Checked in step when the menu closes on its own, for example by a click
            // outside it.
            ContextMenu.Closed += ContextMenu_Closed;

            // correct the horizontal offset of the context menu
            var horizontalOffset = (ContextMenu.Width - Width) / 2;
            horizontalOffset *= -1;

            ContextMenu.PlacementTarget = this;
            ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            ContextMenu.HorizontalOffset = horizontalOffset;
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            s_sTrace.TraceEvent(TraceEventType.Information, 0, $"Main menu context menu closed - Sender - {sender.GetType().Name}, Source - {e.OriginalSource.GetType().Name}");
            Checked = false;
        }

        /// <summary>
        /// Flips Checked; the opening and closing of the menu happens in the CheckedChanged
        /// handler, not here.
        /// </summary>
        private void MainMenuButton_Click(object sender, RoutedEventArgs e)
        {
            s_sTrace.TraceEvent(TraceEventType.Information, 0, $"Main menu button clicked - Sender - {sender.GetType().Name}, Source - {e.OriginalSource.GetType().Name}");
            if (Checked)
                Checked = false;
            else
                Checked = true;
        }

        private void MainMenuButton_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (ContextMenu == null)
                return;

            var opening = Checked ? "Opening" : "Closing";
            s_sTrace.TraceEvent(TraceEventType.Information, 0, $"Main menu check changed context menu is {opening} - Sender - {sender.GetType().Name}, Source - {e.OriginalSource.GetType().Name}");
            if (Checked)
                ContextMenu.IsOpen = true;
            else
                ContextMenu.IsOpen = false;
        }

        #region Properties

        public bool ButtonTouched
        {
            get { return (bool) GetValue(ButtonTouchedProperty); }
            set { SetValue(ButtonTouchedProperty, value); }
        }

        /// <summary>
        /// Runs the overridable hook first, then raises the routed event, so subclasses see the
        /// change before bubbling listeners.
        /// </summary>
        private void UncheckDockingPane(DependencyPropertyChangedEventArgs e)
        {
            OnCheckedChanged(e);
            PublishQueue();
        }

        /// <summary>
        /// Override point for subclasses; does nothing here.
        /// </summary>
        protected virtual void OnCheckedChanged(DependencyPropertyChangedEventArgs args)
        {
            return;
        }

        public bool Checked
        {
            get { return (bool) GetValue(CheckedProperty); }
            set { SetValue(CheckedProperty, value); }
        }


        public Brush CheckedBackground
        {
            get { return (Brush) GetValue(CheckedBackgroundProperty); }
            set { SetValue(CheckedBackgroundProperty, value); }
        }


        public Brush CheckedForeground
        {
            get { return (Brush) GetValue(CheckedForegroundProperty); }
            set { SetValue(CheckedForegroundProperty, value); }
        }


        public Brush DisabledForeground
        {
            get { return (Brush) GetValue(DisabledForegroundProperty); }
            set { SetValue(DisabledForegroundProperty, value); }
        }

        public Brush DisabledBackground
        {
            get { return (Brush) GetValue(DisabledBackgroundProperty); }
            set { SetValue(DisabledBackgroundProperty, value); }
        }

        public LedColourType MainColour
        {
            get { return (LedColourType) GetValue(MainColourProperty); }
            set { SetValue(MainColourProperty, value); }
        }

        private void DeleteImage(DependencyPropertyChangedEventArgs e)
        {
            OnOutputValidChanged(e);
            FormatPciture();
        }

        protected virtual void OnOutputValidChanged(DependencyPropertyChangedEventArgs args)
        {
            return;
        }

        public bool OutputValid
        {
            get { return (bool) GetValue(OutputValidProperty); }
            set { SetValue(OutputValidProperty, value); }
        }


        public Brush OverBrush
        {
            get { return (Brush) GetValue(OverBrushProperty); }
            set { SetValue(OverBrushProperty, value); }
        }


        public Brush UncheckedBackground
        {
            get { return (Brush) GetValue(UncheckedBackgroundProperty); }
            set { SetValue(UncheckedBackgroundProperty, value); }
        }


        public Brush UncheckedForeground
        {
            get { return (Brush) GetValue(UncheckedForegroundProperty); }
            set { SetValue(UncheckedForegroundProperty, value); }
        }

        #endregion

        #region Overriden Input Functions and Events

        /// <summary>
        /// Calls OnMouseDown instead of the base handler, so the base Button press handling for the
        /// left button is bypassed; the press is only recorded through ButtonTouched when enabled.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            s_sTrace.TraceEvent(TraceEventType.Information, 0, $"Main menu left mouse down enabled -  {IsEnabled}, Source - {e.OriginalSource.GetType().Name}");
            this.OnMouseDown(e);
            if (!IsEnabled)
            {
                return;
            }
            ResolveTreeNode();
        }

        /// <summary>
        /// Touch handling is gated on ProcessUtil.ShouldHandleTouchEvents as well as IsEnabled, so
        /// when that flag is off touch presses are left to the promoted mouse events.
        /// </summary>
        protected override void OnTouchDown(TouchEventArgs e)
        {
            s_sTrace.TraceEvent(TraceEventType.Information, 0, $"Main menu touch down enabled -  {IsEnabled}, Source - {e.OriginalSource.GetType().Name}");
            base.OnTouchDown(e);
            if (!IsEnabled || !ProcessUtil.ShouldHandleTouchEvents)
            {
                return;
            }
            ResolveTreeNode();
        }

        #endregion
        #region New code

        private void ResolveTreeNode()
        {
            ButtonTouched = true;
        }

        /// <summary>
        /// Raises Click during the preview phase while the press is still marked, before
        /// OnMouseLeftButtonUp clears ButtonTouched; reversing the order would drop the click.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            if (ButtonTouched)
            {
                OnClick();
            }
        }

        /// <summary>
        /// Releases capture taken by the press, then clears the press marker so the next release
        /// without a fresh press does not click.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (e.MouseDevice.Captured == this)
            {
                ReleaseMouseCapture();
            }
            s_sTrace.TraceEvent(TraceEventType.Information, 0, $"Main menu left mouse up - Enabled - {IsEnabled}, Source - {e.OriginalSource.GetType().Name}");
            if (!IsEnabled)
            {
                return;
            }
            ButtonTouched = false;
        }

        /// <summary>
        /// Same click rule as the mouse path: only a touch that went down on this button and did
        /// not leave it raises Click.
        /// </summary>
        protected override void OnTouchUp(TouchEventArgs e)
        {
            if (!IsEnabled || !ProcessUtil.ShouldHandleTouchEvents)
                return;

            s_sTrace.TraceEvent(TraceEventType.Information, 0, $"Main menu touch up - Button touched - {ButtonTouched}, Source - {e.OriginalSource.GetType().Name}");
            if (ButtonTouched)
                OnClick();
            ButtonTouched = false;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (!IsEnabled)
            {
                return;
            }
            ButtonTouched = false;
        }

        protected override void OnTouchLeave(TouchEventArgs e)
        {
            base.OnTouchLeave(e);
            if (!IsEnabled || !ProcessUtil.ShouldHandleTouchEvents)
                return;

            ButtonTouched = false;
        }

        #endregion

        #region Event Publishing
        public event RoutedEventHandler CheckedChanged
        {
            add { AddHandler(CheckedChangedEvent, value); }
            remove { RemoveHandler(CheckedChangedEvent, value); }
        }

        /// <summary>
        /// Source is set to this button so bubbling handlers can tell which button changed.
        /// </summary>
        private void PublishQueue()
        {
            s_sTrace.TraceEvent(TraceEventType.Information, 0, "Main menu button raising check changed event");
            RaiseEvent(new RoutedEventArgs(CheckedChangedEvent)
            {
                Source = this
            });
        }


        public event RoutedEventHandler OutputValidChanged
        {
            add { AddHandler(OutputValidChangedEvent, value); }
            remove { RemoveHandler(OutputValidChangedEvent, value); }
        }

        private void FormatPciture()
        {
            RaiseEvent(new RoutedEventArgs(OutputValidChangedEvent)
            {
                Source = this
            });

        }

        #endregion
    }
}
