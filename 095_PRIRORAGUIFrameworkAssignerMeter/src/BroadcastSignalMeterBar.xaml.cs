/*
 * Drives one meter bar by forwarding property changes and lifecycle events to a
 * SignalMeterBarVisualHostInterface built over the bar's fill and mask rectangles. A
 * SignalMeterBarBrushBuilder supplies the background brush. Property callbacks push display
 * settings to the host, and size changes pass the root grid's actual size and re-apply the brush.
 * The brush builder's events are connected on Loaded and disconnected on Unloaded. Brush refreshes
 * and overload updates that arrive off the UI thread are queued onto the dispatcher before they
 * touch the host or the Overload property. The display type is fixed to BroadcastSignal.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class BroadcastSignalMeterBar : IHandlesMeterOverloadUpdates
    {
        /// <summary>
        /// Receives every setting, size and lifecycle change from this control.
        /// </summary>
        private readonly SignalMeterBarVisualHostInterface signalMeterBarVisualHostInterface;
        /// <summary>
        /// Source of the background brush; while the control is loaded, its BarBrushChanged event
        /// triggers a brush refresh.
        /// </summary>
        private readonly SignalMeterBarBrushBuilder signalMeterBarBrushBuilder;

        public BroadcastSignalMeterBar()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because fillRectangle and maskRectangle come from
            // the markup.
            signalMeterBarVisualHostInterface = new SignalMeterBarVisualHostInterface(fillRectangle, maskRectangle, this);
            signalMeterBarBrushBuilder = new SignalMeterBarBrushBuilder(GetOldMeterDisplayType());
        }

        /// <summary>
        /// Each change hands the new bar info to the host, wrapped in a one-element array by
        /// UpdateBrushes.
        /// </summary>
        public static readonly DependencyProperty SingleMeterBarProperty =
            DependencyProperty.Register(nameof(SingleMeterBar),
                                        typeof(MeterFormatConverter.SingleMeterBarInfo),
                                        typeof(BroadcastSignalMeterBar),
                                        new PropertyMetadata(default(MeterFormatConverter.SingleMeterBarInfo),
                                                             (d, e) => ((BroadcastSignalMeterBar)d).UpdateBrushes()));
        public MeterFormatConverter.SingleMeterBarInfo SingleMeterBar
        {
            get => (MeterFormatConverter.SingleMeterBarInfo)GetValue(SingleMeterBarProperty);
            set => SetValue(SingleMeterBarProperty, value);
        }

        /// <summary>
        /// This class does not read the value. A change only re-sends the fixed BroadcastSignal
        /// display type and re-applies the background brush.
        /// </summary>
        public static readonly DependencyProperty LargeScaleProperty =
            DependencyProperty.Register(nameof(LargeScale),
                                        typeof(bool),
                                        typeof(BroadcastSignalMeterBar),
                                        new UIPropertyMetadata(default(bool), (d, e) => ((BroadcastSignalMeterBar)d).UpdateSize()));
        public bool LargeScale
        {
            get => (bool)GetValue(LargeScaleProperty);
            set => SetValue(LargeScaleProperty, value);
        }

        /// <summary>
        /// A DependencyProperty that can be bound to, but doesn't have a setter.
        /// </summary>
        public static readonly DependencyProperty OverloadProperty =
            DependencyProperty.Register(nameof(Overload),
                                        typeof(bool),
                                        typeof(BroadcastSignalMeterBar),
                                        new UIPropertyMetadata(default(bool)));
        /// <summary>
        /// Read-only to callers through this property; within this class it is written only by
        /// UpdateOverloadState.
        /// </summary>
        public bool Overload => (bool)GetValue(OverloadProperty);

        /// <summary>
        /// This property and ShowOfflineIoIndication register no change callback, so setting them
        /// runs no code in this class.
        /// </summary>
        public static readonly DependencyProperty OfflineIoIndicationProperty =
            DependencyProperty.Register(nameof(OfflineIoIndication),
                                        typeof(bool),
                                        typeof(BroadcastSignalMeterBar),
                                        new UIPropertyMetadata(default(bool)));
        public bool OfflineIoIndication
        {
            get => (bool)GetValue(OfflineIoIndicationProperty);
            set => SetValue(OfflineIoIndicationProperty, value);
        }
        public static readonly DependencyProperty ShowOfflineIoIndicationProperty =
            DependencyProperty.Register(nameof(ShowOfflineIoIndication),
                                        typeof(bool),
                                        typeof(BroadcastSignalMeterBar),
                                        new UIPropertyMetadata(default(bool)));
        public bool ShowOfflineIoIndication
        {
            get => (bool)GetValue(ShowOfflineIoIndicationProperty);
            set => SetValue(ShowOfflineIoIndicationProperty, value);
        }

        /// <summary>
        /// A change maps Visible to true, and both Hidden and Collapsed to false, before telling
        /// the host whether to draw the peak hold.
        /// </summary>
        public static readonly DependencyProperty PeakHoldVisibilityProperty =
            DependencyProperty.Register(nameof(PeakHoldVisibility),
                                        typeof(Visibility),
                                        typeof(BroadcastSignalMeterBar),
                                        new UIPropertyMetadata(Visibility.Visible,
                                                              (d, e) => ((BroadcastSignalMeterBar)d).UpdateDisplayPeakHold()));
        public Visibility PeakHoldVisibility
        {
            get => (Visibility)GetValue(PeakHoldVisibilityProperty);
            set => SetValue(PeakHoldVisibilityProperty, value);
        }

        /// <summary>
        /// Forwarded unchanged to the host on each change. It controls whether overload is
        /// displayed, which is separate from the Overload state itself.
        /// </summary>
        public static readonly DependencyProperty ShowOverloadProperty =
            DependencyProperty.Register(nameof(ShowOverload),
                                        typeof(bool),
                                        typeof(BroadcastSignalMeterBar),
                                        new UIPropertyMetadata(default(bool),
                                                              (d, e) => ((BroadcastSignalMeterBar)d).UpdateDisplayOverload()));
        public bool ShowOverload
        {
            get => (bool)GetValue(ShowOverloadProperty);
            set => SetValue(ShowOverloadProperty, value);
        }

        /// <summary>
        /// Defaults to true and registers no change callback, so this class only stores the value.
        /// </summary>
        public static readonly DependencyProperty ShowLabelTextProperty =
            DependencyProperty.Register(nameof(ShowLabelText),
                                        typeof(bool),
                                        typeof(BroadcastSignalMeterBar),
                                        new UIPropertyMetadata(true));
        public bool ShowLabelText
        {
            get => (bool)GetValue(ShowLabelTextProperty);
            set => SetValue(ShowLabelTextProperty, value);
        }

        /// <summary>
        /// Forwarded unchanged to the host on each change through UpdateLazyUpdate.
        /// </summary>
        public static readonly DependencyProperty LazyUpdateProperty =
            DependencyProperty.Register(nameof(LazyUpdate),
                                        typeof(bool),
                                        typeof(BroadcastSignalMeterBar),
                                        new UIPropertyMetadata(default(bool), 
                                                              (d, e) => ((BroadcastSignalMeterBar)d).UpdateLazyUpdate()));
        public bool LazyUpdate
        {
            get => (bool)GetValue(LazyUpdateProperty);
            set => SetValue(LazyUpdateProperty, value);
        }

        /// <summary>
        /// The three section colors register no callbacks, and within this class they are read only
        /// in OnLoad. A color changed while the control is loaded reaches the brush builder at the
        /// next Loaded event.
        /// </summary>
        public static readonly DependencyProperty StableSectionColorProperty =
            DependencyProperty.Register(nameof(StableSectionColor),
                                        typeof(Color),
                                        typeof(BroadcastSignalMeterBar),
                                        new PropertyMetadata(default(Color)));
        public Color StableSectionColor
        {
            get => (Color)GetValue(StableSectionColorProperty);
            set => SetValue(StableSectionColorProperty, value);
        }

        public static readonly DependencyProperty CautionSectionColorProperty =
            DependencyProperty.Register(nameof(CautionSectionColor),
                                        typeof(Color),
                                        typeof(BroadcastSignalMeterBar),
                                        new PropertyMetadata(default(Color)));
        public Color CautionSectionColor
        {
            get => (Color)GetValue(CautionSectionColorProperty);
            set => SetValue(CautionSectionColorProperty, value);
        }

        public static readonly DependencyProperty WarningSectionColorProperty =
            DependencyProperty.Register(nameof(WarningSectionColor),
                                        typeof(Color),
                                        typeof(BroadcastSignalMeterBar),
                                        new PropertyMetadata(default(Color)));
        public Color WarningSectionColor
        {
            get => (Color)GetValue(WarningSectionColorProperty);
            set => SetValue(WarningSectionColorProperty, value);
        }

        /// <summary>
        /// Gets the display type used for the meter bar.
        /// </summary>
        private static MeterDisplayType GetOldMeterDisplayType()
        {
            // Returns a constant, so the brush builder and UpdateSize always use the broadcast
            // signal type regardless of LargeScale.
            return MeterDisplayType.BroadcastSignal;
        }

        /// <summary>
        /// Passes rootGrid's actual size, not the size in sizeInfo, to the host, then re-applies
        /// the background brush.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            signalMeterBarVisualHostInterface.SetMeterDimensions(rootGrid.ActualWidth, rootGrid.ActualHeight);

            UpdateBackgroundBrush();
        }
        private void UpdateDisplayPeakHold()
        {
            bool show = PeakHoldVisibility == Visibility.Visible;
            signalMeterBarVisualHostInterface.SetDisplayPeak(show);
        }

        /// <remarks>This method is here for compatibility purposes.</remarks>
        private void UpdateSize()
        {
            // The display type does not depend on LargeScale, so this re-applies the same value
            // and then the background brush.
            signalMeterBarVisualHostInterface.SetMeterDisplayType(GetOldMeterDisplayType());
            UpdateBackgroundBrush();
        }

        private void UpdateDisplayOverload()
        {
            signalMeterBarVisualHostInterface.SetDisplayOverload(ShowOverload);
        }

        /// <remarks>This method is here for compatibility purposes.</remarks>
        private void UpdateLazyUpdate()
        {
            signalMeterBarVisualHostInterface.SetLazyUpdate(LazyUpdate);
        }

        private void UpdateBrushes()
        {
            signalMeterBarVisualHostInterface.SetMeterBarInfo(new[]{SingleMeterBar});
        }

        private void UpdateBackgroundBrush()
        {
            // Called from the size, load and BarBrushChanged handlers. Off the UI thread, the
            // method queues itself on the dispatcher and returns, so the brush is read and applied
            // only on the UI thread, asynchronously.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(UpdateBackgroundBrush));
            }
            else
            {
                signalMeterBarVisualHostInterface.SetMeterBarBackgroundBrush(signalMeterBarBrushBuilder.GetBarBrush());
            }
        }

        /// <summary>
        /// Runs on every Loaded event. It marks the host loaded, gives the builder the current
        /// section colors before subscribing, applies the initial brush, and hands the host a
        /// frozen copy of the grid background as the mask.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            signalMeterBarVisualHostInterface.SetIsLoaded(IsLoaded);

            signalMeterBarBrushBuilder.UpdateBrushColors(WarningSectionColor, CautionSectionColor, StableSectionColor);
            // The handler is attached before SubscribeToBreakPointUpdates, so any BarBrushChanged
            // raised from then on refreshes the brush.
            signalMeterBarBrushBuilder.BarBrushChanged += OnBarBrushChanged;
            signalMeterBarBrushBuilder.SubscribeToBreakPointUpdates();

            UpdateBackgroundBrush();


            // GetAsFrozen returns an unmodifiable copy. rootGrid.Background must be non-null at
            // this point, or the call throws.
            signalMeterBarVisualHostInterface.SetMeterBarMaskBrush((Brush)rootGrid.Background.GetAsFrozen());
        }
        private void OnBarBrushChanged(object sender, EventArgs eventArgs)
        {
            UpdateBackgroundBrush();
        }
        /// <summary>
        /// Undoes OnLoad's subscriptions in reverse order, so each Loaded/Unloaded pair leaves the
        /// handler attached only while the control is loaded. It then passes the current IsLoaded
        /// value to the host.
        /// </summary>
        private void OnUnload(object sender, RoutedEventArgs e)
        {
            signalMeterBarBrushBuilder.UnsubscribeToBreakPointUpdates();
            signalMeterBarBrushBuilder.BarBrushChanged -= OnBarBrushChanged;

            signalMeterBarVisualHostInterface.SetIsLoaded(IsLoaded);
        }
        /// <summary>
        /// Forwards the current IsVisible value to the host on every visibility change.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            signalMeterBarVisualHostInterface.SetIsVisible(IsVisible);
        }

        /// <summary>
        /// Sets the current overload state.
        /// </summary>
        /// <param name="overloadState">Quantified current overload state.</param>
        public void UpdateOverloadState(bool overloadState)
        {
            // Can be called from any thread. Off the UI thread, it queues a call carrying the
            // captured overloadState and returns before Overload changes.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => UpdateOverloadState(overloadState)));
            }
            else
            {
                // SetValue is needed because Overload exposes no setter; this is the only place
                // the bound value changes.
                SetValue(OverloadProperty, overloadState);
            }
        }
    }
}
