/*
 * Shows one channel as a strip on the overview screen, laid out entirely in code on a Canvas. When
 * the DataContext becomes an OverviewStripViewModel, the view subscribes to its LED and validity
 * events, hands sub-view-models to the child controls and applies the current state at once.
 * SetControlProperties switches every child between a normal and a zoomed set of sizes and
 * offsets, and it runs again whenever ZoomMode changes. A hatched overlay is created lazily and
 * added to or removed from MainCanvas as the DSP-deallocated LED toggles. Focus, touch-down and
 * mouse left-up all lead to Select, which either sends Selected on in link mode or hands the strip
 * to the selection manager.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PRIRORA.FrontPanel.Shared.Controls;
using PRIRORA.GUIUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.OverviewScreen.Shared.Data;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Channel;

namespace PRIRORA.OverviewScreen.Shared.Controls
{
    public partial class OverviewStripView : Canvas, ISelectionStrip
    {
        /// <summary>
        /// Created on the first DisplayInteropMode call that has a view model, then reused for
        /// every later show and hide.
        /// </summary>
        private InteropHatchingWithIcon m_interopOverlayCtrl;
        /// <summary>
        /// Tracks whether the overlay is currently in MainCanvas.Children, so it is added only on
        /// the deallocated transition and removed only on the reallocated one, never twice.
        /// </summary>
        private bool m_interopOverlayCtrlOnScreen;
        /// <summary>
        /// Icon margins for the overlay; the zoom value (10, 30) is double the normal (5, 15), in
        /// step with the roughly doubled zoom layout.
        /// </summary>
        private Thickness m_interopOverlayCtrlThickness = new Thickness(5, 15, 0, 0);
        private Thickness m_interopOverlayCtrlThicknessZoomMode = new Thickness(10, 30, 0, 0);

        /// <summary>
        /// A trace source that can be used throughout the class for tracing methods.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("OverviewStripView", SourceLevels.Information);

        /// <summary>
        /// The CLR wrapper below has only a getter, so this value can change only through the
        /// dependency property itself, for example via a style, binding or SetValue.
        /// </summary>
        public static readonly DependencyProperty OverloadProperty = DependencyProperty.Register(
            "Overload", typeof (bool), typeof (OverviewStripView), new UIPropertyMetadata(false));

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the OverviewStripView class.
        /// </summary>
        public OverviewStripView()
        {
            // Runs with the default false, so every strip starts in the normal layout;
            // UpdateInteropMode returns early here because StripDataContext is still null.
            InitializeComponent();
            SetControlProperties();
            DataContextChanged += OnDataContextChanged;
        }
        #endregion

        /// <summary>
        /// WPF invokes the change callback only when the value actually changes, so setting the
        /// same ZoomMode twice does not relayout.
        /// </summary>
        public static readonly DependencyProperty ZoomModeProperty = DependencyProperty.Register(
            "ZoomMode", typeof(bool), typeof(OverviewStripView), new PropertyMetadata(false, (o, args) => ((OverviewStripView)o).OnZoomModeChanged()));

        /// <summary>
        /// Select calls PerformManagedSelection through this property whenever link mode is off.
        /// </summary>
        ISelectionManager ISelectionStrip.SelectionManager { get; set; }

        /// <summary>
        /// Forwards to the view model, so it is only usable after a strip view model has arrived as
        /// DataContext.
        /// </summary>
        LedSwitchAssignerControlViewModel ISelectionStrip.SelectSwitch => StripDataContext.SelectSwitch;
        bool ISelectionStrip.HasTouches => AreAnyTouchesOver;

        public bool Overload
        {
            get { return (bool)GetValue(OverloadProperty); }
        }

        public bool ZoomMode
        {
            get { return (bool) GetValue(ZoomModeProperty); }
            set { SetValue(ZoomModeProperty, value); }
        }

        /// <summary>
        /// Applies the new sizes, then invalidates visual, arrange and measure for each child so
        /// they redraw at the new dimensions.
        /// </summary>
        private void OnZoomModeChanged()
        {
            SetControlProperties(ZoomMode);

            AflButton.InvalidateVisual();
            QueryButton.InvalidateVisual();
            SelButton.InvalidateVisual();
            MuteButton.InvalidateVisual();
            PflButton.InvalidateVisual();
            AutomationState.InvalidateVisual();
            InsertState.InvalidateVisual();

            AflButton.InvalidateArrange();
            QueryButton.InvalidateArrange();
            SelButton.InvalidateArrange();
            MuteButton.InvalidateArrange();
            PflButton.InvalidateArrange();
            AutomationState.InvalidateArrange();
            InsertState.InvalidateArrange();

            AflButton.InvalidateMeasure();
            QueryButton.InvalidateMeasure();
            SelButton.InvalidateMeasure();
            MuteButton.InvalidateMeasure();
            PflButton.InvalidateMeasure();
            AutomationState.InvalidateMeasure();
            InsertState.InvalidateMeasure();
        }


        private OverviewStripViewModel StripDataContext { get; set; }

        /// <summary>
        /// Only an OverviewStripViewModel DataContext is handled; any other value leaves
        /// StripDataContext and the existing subscriptions as they were.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (DataContext is OverviewStripViewModel stripDataContext)
            {
                StripDataContext = stripDataContext;
                StripDataContext.DspDeallocated.BoolLedStateChanged += (o, args) => { DisplayInteropMode(); };
                StripDataContext.ChannelName.OutputValidityChanged += (o, args) => { UpdateCanvasVisibilityFromChannelNameOutputValidity(); };
                StripDataContext.SelectSwitch.MainColourChanged += SelectSwitchOnMainColourChanged;
                StripDataContext.SelectSwitch.BoolLedStateChanged += SelectSwitchOnBoolLedStateChanged;
                // The events fire only on later changes, so the current deallocation and validity
                // state is applied immediately here.
                DisplayInteropMode();
                UpdateCanvasVisibilityFromChannelNameOutputValidity();
                // The button sub-view-models are assigned after DisplayInteropMode has already
                // created the overlay if the channel is deallocated.
                AflButton.AcvmDataContext = StripDataContext.Afl;
                QueryButton.AcvmDataContext = StripDataContext.Query;
                MuteButton.AcvmDataContext = StripDataContext.Mute;
                TheAutomixIndicator.AddAutomixViewModel(StripDataContext.AutomixOn);
                TheRemoteIndicator.AddViewModels(StripDataContext.AfvFader, StripDataContext.PaFader);
                PflButton.AcvmDataContext = StripDataContext.Pfl;
                StripDataContext.AutomationStates.AutomationStateChanged += OnAutomationStateChanged;
                StripDataContext.Insert.BoolLedStateChanged += OnInsertStateChanged;
            }
        }

        private void OnInsertStateChanged(object sender, EventArgs eventArgs)
        {
            // Copies the insert LED state straight into the indicator.
            InsertState.State = StripDataContext.Insert.BoolLedState;
        }

        private void OnAutomationStateChanged(object sender, EventArgs eventArgs)
        {
            // Copies the current automation state into the indicator on every change.
            AutomationState.AutoState = StripDataContext.AutomationStates.AutomationState;
        }
       
        /// <summary>
        /// The border colour depends on both LED state and colour, so it is recomputed before the
        /// button's check state is updated.
        /// </summary>
        private void SelectSwitchOnBoolLedStateChanged(object sender, EventArgs eventArgs)
        {
            UpdateBorderBrush();
            SelButton.SetCheckState(StripDataContext.SelectSwitch.BoolLedState);
        }

        private void SelectSwitchOnMainColourChanged(object sender, EventArgs eventArgs)
        {
            UpdateBorderBrush();
        }

        /// <summary>
        /// A selected strip gets a border in the select switch's main colour; an unselected one
        /// gets a transparent border, which keeps the border's space but shows nothing.
        /// </summary>
        private void UpdateBorderBrush()
        {
            if (StripDataContext.SelectSwitch.BoolLedState)
            {
                SelectionBorder.BorderBrush = LedColourToFillBrushConverter.ConvertToSolidBrush(StripDataContext.SelectSwitch.MainColour);
            }
            else
            {
                SelectionBorder.BorderBrush = Brushes.Transparent;
            }
        }
        
        /// <summary>
        /// Shows the strip's canvas only if the channel name's output validity is "Available".  Otherwise it is collapsed.
        /// </summary>
        private void UpdateCanvasVisibilityFromChannelNameOutputValidity()
        {
            MainCanvas.Visibility = (StripDataContext.ChannelName.OutputValid == OutputValidity.Available)
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// Switches on/off the Dsp-deallocation optical blocker if we are in interop mode.
        /// </summary>
        private void DisplayInteropMode()
        {
            // Called from the constructor path and from events; without a view model there is no
            // LED state to read.
            if (StripDataContext == null)
            {
                return;
            }

            if (m_interopOverlayCtrl == null)
            {
                // Sized from MainCanvas, whose dimensions SetControlProperties has already set for
                // the current zoom mode.
                m_interopOverlayCtrl = new InteropHatchingWithIcon {
                    Width = MainCanvas.Width, 
                    Height = MainCanvas.Height,
                    ZoomMode = ZoomMode,
                    IconMargin = ZoomMode ? m_interopOverlayCtrlThicknessZoomMode : m_interopOverlayCtrlThickness};
                // A ZIndex of -100 places the overlay behind the other canvas children, so buttons
                // and indicators stay drawn on top of the hatching.
                m_interopOverlayCtrl.SetValue(Panel.ZIndexProperty, -100);
            }

            // are we deallocated?
            bool channelDeallocated = StripDataContext.DspDeallocated.BoolLedState;
            // Hidden, not Collapsed, so the meter keeps its place in layout while the overlay is
            // shown.
            SignalMeter.Visibility = channelDeallocated ? Visibility.Hidden : Visibility.Visible;
            
            // UpdateInteropMode is skipped while the channel is allocated, so the overlay may hold
            // a stale size after a zoom change; refreshing it here before adding keeps it matching
            // the canvas.
            if (channelDeallocated && !m_interopOverlayCtrlOnScreen)
            {
                UpdateInteropMode();
                MainCanvas.Children.Add(m_interopOverlayCtrl);
                m_interopOverlayCtrlOnScreen = true;
            }
            else if (!channelDeallocated && m_interopOverlayCtrlOnScreen)
            {
                MainCanvas.Children.Remove(m_interopOverlayCtrl);
                m_interopOverlayCtrlOnScreen = false;
            }
        }

        /// <summary>
        /// Updates the size, zoom mode and icon margin of the Dsp-deallocation overlay while it is shown.
        /// </summary>
        private void UpdateInteropMode()
        {
            // Exits when there is no view model, when the channel is allocated, or when the
            // overlay has not been created yet, so only a visible overlay is resized.
            if ((StripDataContext == null) || (StripDataContext.DspDeallocated.BoolLedState == false) || (m_interopOverlayCtrl == null))
            {
                return;
            }

            // Set through dependency properties so the overlay picks up the new canvas size and
            // icon margin without being recreated.
            m_interopOverlayCtrl.SetValue(FrameworkElement.WidthProperty, MainCanvas.Width);
            m_interopOverlayCtrl.SetValue(FrameworkElement.HeightProperty, MainCanvas.Height);
            m_interopOverlayCtrl.SetValue(InteropHatchingWithIcon.ZoomModeProperty, ZoomMode);
            m_interopOverlayCtrl.SetValue(InteropHatchingWithIcon.IconMarginProperty, ZoomMode ? m_interopOverlayCtrlThicknessZoomMode : m_interopOverlayCtrlThickness);
        }

        /// <summary>
        /// Called when this OverviewStripView is selected.
        /// </summary>
        private void Select()
        {
            // Selection needs the view model's Selected switch or the selection manager, both
            // reached through StripDataContext.
            if (StripDataContext != null)
            {
                // We are the one being selected!
                var root = Application.Current.MainWindow.DataContext as Root;
                if (root != null)
                {
                    // In link mode the strip only sends Selected on and bypasses the selection
                    // manager entirely.
                    if (root.LinkMode.Value == PathLinkMode.Link)
                    {
                        // We're link mode. If this channel is in a paired path, make sure we're linked
                        StripDataContext.Selected.SendOn();
                        return;
                    }

                    // Fall-through from link-mode, let it worry about if we're actually link-capable
                    ((ISelectionStrip) this).SelectionManager.PerformManagedSelection(this);
                    return;
                }
            }
            // Reached when there is no strip view model or the main window's DataContext is not a
            // Root.
            s_trace.TraceEvent(TraceEventType.Error, 0, "Select: Data context or root was null.");
        }

        private void OverviewStripView_GotFocus(object sender, RoutedEventArgs e)
        {
            Select();
        }

        /// <summary>
        /// Selects on touch-down rather than touch-up; base handling is not invoked.
        /// </summary>
        protected override void OnTouchDown(TouchEventArgs e)
        {
            Select();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Mouse events promoted from touch or stylus input carry a StylusDevice; ignoring them
            // stops one touch from selecting twice, since OnTouchDown has already selected.
            if (e.StylusDevice != null)
            {
                return;
            }

            Select();
        }

        /// <summary>
        /// Swallows the touch data on this strip so that whatever is underneath can continue unaffected.
        /// </summary>
        private void MainGrid_ConsumeTouches(object sender, InputEventArgs e)
        {
            // Marking the event handled stops it routing any further.
            e.Handled = true;
        }

        /// <summary>
        /// Update control properties based on whether are in zoom mode of not
        /// </summary>
        /// <param name="zoomMode">True if we are in zoom mode, false otherwise</param>
        private void SetControlProperties(bool zoomMode = false)
        {
            // The zoom layout roughly doubles the normal one: AflButton goes from 10x11 at (2,
            // 119) to 20x22 at (4, 243), while the canvas grows from 26x248 to 52x510.
            if (zoomMode)
            {
                // Update sizes and locations
                StripView.Height = 510;
                MainCanvas.Height = 510;
                StripView.Width = 56;
                MainCanvas.Width = 52;
                AflButton.FontSize = 16;
                AflButton.Width = 20;
                AflButton.Height = 22;
                AflButton.XOffset = 4;
                AflButton.YOffset = 243;
                QueryButton.FontSize = 16;
                QueryButton.Width = 20;
                QueryButton.Height = 22;
                QueryButton.XOffset = 28;
                QueryButton.YOffset = 243;
                SelButton.FontSize = 16;
                SelButton.Width = 44;
                SelButton.Height = 22;
                SelButton.XOffset = 4;
                SelButton.YOffset = 277;
                MuteButton.FontSize = 16;
                MuteButton.Width = 44;
                MuteButton.Height = 22;
                MuteButton.XOffset = 4;
                MuteButton.YOffset = 311;
                PflButton.FontSize = 16;
                PflButton.Width = 20;
                PflButton.Height = 22;
                PflButton.XOffset = 30;
                PflButton.YOffset = 447;
                AutomationState.XOffset = 30;
                AutomationState.YOffset = 400;
                AutomationState.Width = 20;
                AutomationState.Height = 22;
                AutomationState.FontSize = 16;
                AutomationState.BorderThickness = 2;
                AutomationState.CornerRadius = 0.5;
                InsertState.Width = 24;
                InsertState.Height = 24;
                InsertState.XOffset = 28;
                InsertState.YOffset = 349;
                SignalMeter.Margin = new Thickness(1, 3, 0, 0);
            }
            else
            { 
                // Update sizes and locations
                StripView.Height = 248;
                MainCanvas.Height = 248;
                StripView.Width = 28;
                MainCanvas.Width = 26;
                AflButton.FontSize = 8;
                AflButton.Width = 10;
                AflButton.Height = 11;
                AflButton.XOffset = 2;
                AflButton.YOffset = 119;
                QueryButton.FontSize = 8;
                QueryButton.Width = 10;
                QueryButton.Height = 11;
                QueryButton.XOffset = 14;
                QueryButton.YOffset = 119;
                SelButton.FontSize = 8;
                SelButton.Width = 22;
                SelButton.Height = 11;
                SelButton.XOffset = 2;
                SelButton.YOffset = 136;
                MuteButton.FontSize = 8;
                MuteButton.Width = 22;
                MuteButton.Height = 11;
                MuteButton.XOffset = 2;
                MuteButton.YOffset = 153;
                PflButton.FontSize = 8;
                PflButton.Width = 10;
                PflButton.Height = 11;
                PflButton.XOffset = 14;
                PflButton.YOffset = 217;
                AutomationState.XOffset = 14;
                AutomationState.YOffset = 195;
                AutomationState.Width = 10;
                AutomationState.Height = 11;
                AutomationState.FontSize = 8;
                AutomationState.BorderThickness = 1;
                AutomationState.CornerRadius = 0.5;
                InsertState.Width = 12;
                InsertState.Height = 12;
                InsertState.XOffset = 13;
                InsertState.YOffset = 172;
                SignalMeter.Margin = new Thickness(0, 2, 0, 0);
            }

            // Re-position the hatch
            UpdateInteropMode();
        }
    }
}
