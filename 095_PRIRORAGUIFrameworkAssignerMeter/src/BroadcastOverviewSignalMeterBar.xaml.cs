/*
 * Hosts one signal meter bar whose drawing is delegated to an adapter around m_meterVisual, while
 * a brush builder turns three section colours into the bar brush. Dependency property changes are
 * forwarded to the adapter: bar info, lazy-update mode, size taken from m_mainGrid, and
 * visibility. OnLoad subscribes to the builder's brush event and break point updates, marks the
 * adapter loaded and pushes the first brush; OnUnload reverses this. Overload state arrives
 * through IHandlesMeterOverloadUpdates and is marshalled to the UI thread.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "bar",
                      Justification = "No idea, suppression copied from broadcast IO meter.")]
    public partial class BroadcastOverviewSignalMeterBar : IHandlesMeterOverloadUpdates
    {
        public BroadcastOverviewSignalMeterBar()
        {
            InitializeComponent();

            // Both helpers are built once and kept for the control's lifetime. The adapter
            // receives the visual, null and this control, and the builder is fixed to the
            // SignalOverview display type.
            _meterDisplayAdapter = new SignalMeterBarVisualHostInterface(m_meterVisual, null, this);
            _brushBuilder =
                new SignalMeterBarBrushBuilder(GetMeterDisplayType());
        }

        #region Visual Properties

        /// <summary>
        /// Each new bar info is handed to the adapter wrapped in a one-element array.
        /// </summary>
        public static readonly DependencyProperty SingleMeterBarProperty = DependencyProperty.Register("SingleMeterBar",
            typeof(SingleMeterBarInfo), typeof(BroadcastOverviewSignalMeterBar), new PropertyMetadata(
            (dep, e) =>
            {
                var sMeter = (BroadcastOverviewSignalMeterBar) dep;
                sMeter.UpdateMeterBarInfo();
            }));

        public SingleMeterBarInfo SingleMeterBar
        {
            get => (SingleMeterBarInfo) GetValue(SingleMeterBarProperty);
            set => SetValue(SingleMeterBarProperty, value);
        }

        /// <summary>
        /// A LargeScale change re-sends the display type and re-pushes the colours, but
        /// GetMeterDisplayType returns SignalOverview whatever LargeScale is.
        /// </summary>
        public static readonly DependencyProperty LargeScaleProperty = DependencyProperty.Register("LargeScale",
            typeof(bool), typeof(BroadcastOverviewSignalMeterBar), new UIPropertyMetadata(false, OnLargeScaleChanged));

        public bool LargeScale
        {
            get => (bool)GetValue(LargeScaleProperty);
            set => SetValue(LargeScaleProperty, value);
        }

        /// <summary>
        /// Registered as an ordinary settable property but exposed with only a getter;
        /// UpdateOverloadState is its only writer in this class.
        /// </summary>
        public static readonly DependencyProperty OverloadProperty = DependencyProperty.Register("Overload",
            typeof(bool), typeof(BroadcastOverviewSignalMeterBar), new UIPropertyMetadata(false));

        public bool Overload => (bool)GetValue(OverloadProperty);

        /// <summary>
        /// Stored for bindings only; nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty ShowOverloadProperty = DependencyProperty.Register("ShowOverload",
            typeof(bool), typeof(BroadcastOverviewSignalMeterBar), new UIPropertyMetadata(false));

        public bool ShowOverload
        {
            get => (bool)GetValue(ShowOverloadProperty);
            set => SetValue(ShowOverloadProperty, value);
        }

        public static readonly DependencyProperty LazyUpdateProperty = DependencyProperty.Register("LazyUpdate",
            typeof(bool), typeof(BroadcastOverviewSignalMeterBar), new UIPropertyMetadata(false, (d,e) =>
            ((BroadcastOverviewSignalMeterBar)d).UpdateLazyUpdateMode()));

        public bool LazyUpdate
        {
            get => (bool)GetValue(LazyUpdateProperty);
            set => SetValue(LazyUpdateProperty, value);
        }

        /// <summary>
        /// The three section colours have no change callback. They are read only when
        /// UpdateBarBrushColors runs, which happens on size change, load and display type change,
        /// so changing a colour alone does not rebuild the brush.
        /// </summary>
        public static readonly DependencyProperty StableSectionColorProperty = DependencyProperty.Register("StableSectionColor", typeof(Color),
            typeof(BroadcastOverviewSignalMeterBar), new PropertyMetadata(default(Color)));

        public Color StableSectionColor
        {
            get => (Color) GetValue(StableSectionColorProperty);
            set => SetValue(StableSectionColorProperty, value);
        }

        public static readonly DependencyProperty CautionSectionColorProperty = DependencyProperty.Register("CautionSectionColor", typeof(Color),
            typeof(BroadcastOverviewSignalMeterBar), new PropertyMetadata(default(Color)));

        public Color CautionSectionColor
        {
            get => (Color) GetValue(CautionSectionColorProperty);
            set => SetValue(CautionSectionColorProperty, value);
        }

        public static readonly DependencyProperty WarningSectionColorProperty = DependencyProperty.Register("WarningSectionColor", typeof(Color),
            typeof(BroadcastOverviewSignalMeterBar), new PropertyMetadata(default(Color)));

        public Color WarningSectionColor
        {
            get => (Color) GetValue(WarningSectionColorProperty);
            set => SetValue(WarningSectionColorProperty, value);
        }
        #endregion
        #region Meter Visual State

        private readonly SignalMeterBarVisualHostInterface _meterDisplayAdapter;
        private readonly SignalMeterBarBrushBuilder _brushBuilder;

        private MeterDisplayType GetMeterDisplayType()
        {
            return MeterDisplayType.SignalOverview;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Uses m_mainGrid's actual size rather than sizeInfo, then re-pushes the brush colours
            // for the new size.
            _meterDisplayAdapter.SetMeterDimensions(m_mainGrid.ActualWidth, m_mainGrid.ActualHeight);
            UpdateBarBrushColors();
        }

        private void UpdateDisplayType()
        {
            _meterDisplayAdapter.SetMeterDisplayType(GetMeterDisplayType());
            UpdateBarBrushColors();
        }

        private void UpdateLazyUpdateMode()
        {
            _meterDisplayAdapter.SetLazyUpdate(LazyUpdate);
        }

        private void UpdateMeterBarInfo()
        {
            _meterDisplayAdapter.SetMeterBarInfo(new[] {SingleMeterBar});
        }

        private void UpdateBarBrushColors()
        {
            // Off the UI thread, the call is re-posted asynchronously to the dispatcher and
            // returns at once; UpdateMeterBarMaskBrush and UpdateOverloadState use the same
            // pattern.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(UpdateBarBrushColors));
            }
            else
            {
                // Argument order is warning, caution, stable; the resulting bar brush is then sent
                // on to the adapter.
                _brushBuilder.UpdateBrushColors(WarningSectionColor, CautionSectionColor, StableSectionColor);
                UpdateMeterBarMaskBrush();
            }
        }

        private void OnBarBrushChanged(object sender, EventArgs eventArgs)
        {
            // Handles the builder's BarBrushChanged while loaded, re-sending the builder's current
            // brush to the adapter.
            UpdateMeterBarMaskBrush();
        }

        private void UpdateMeterBarMaskBrush()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(UpdateMeterBarMaskBrush));
            }
            else
            {
                _meterDisplayAdapter.SetMeterBarBackgroundBrush(_brushBuilder.GetBarBrush());
            }
        }

        public void UpdateOverloadState(bool overloadState)
        {
            if (!Dispatcher.CheckAccess())
            {
                // The lambda captures overloadState, so the posted call applies the value this
                // call received.
                Dispatcher.BeginInvoke(new Action(() => UpdateOverloadState(overloadState)));
            }
            else
            {
                SetValue(OverloadProperty, overloadState);
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _meterDisplayAdapter.SetIsVisible(IsVisible);
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // These subscriptions are made on each load and removed in OnUnload, so alternating
            // load and unload never leaves duplicate handlers.
            _brushBuilder.BarBrushChanged += OnBarBrushChanged;
            _brushBuilder.SubscribeToBreakPointUpdates();

            _meterDisplayAdapter.SetIsLoaded(IsLoaded);

            UpdateBarBrushColors();

            // GetAsFrozen gives the adapter an unchangeable copy of the grid background that any
            // thread can read; later changes to the grid's Background do not reach it.
            _meterDisplayAdapter.SetMeterBarMaskBrush((Brush)m_mainGrid.Background.GetAsFrozen());
        }

        private void OnUnload(object sender, RoutedEventArgs e)
        {
            // Passes the current IsLoaded value, then unsubscribes in the reverse order of OnLoad.
            _meterDisplayAdapter.SetIsLoaded(IsLoaded);

            _brushBuilder.UnsubscribeToBreakPointUpdates();
            _brushBuilder.BarBrushChanged -= OnBarBrushChanged;
        }

        private static void OnLargeScaleChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            var sMeter = (BroadcastOverviewSignalMeterBar)s;
            sMeter.UpdateDisplayType();
        }

        #endregion
    }
}
