/*
 * Drives one vertical signal meter bar from a shared timer. On every tick, each loaded and visible
 * instance refreshes its MeteredSignalLevel and redraws through SignalChanged: first the fill
 * height, then the peak-hold marker, then the overload indicators. BarNo picks the meter shown, as
 * an index into a private copy of SingleMeterBars; an index with no entry collapses the control.
 * Heights are fractions of the cached container height, which stays zero until the first
 * render-size change. With LazyUpdate set, small height changes are held back and written only
 * after enough skipped changes, a large jump, or a 0.2 second gap.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Threading;

using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class SignalMeterBar : MeterBarControl
    {
        /// <summary>
        /// Starting level handed to _signalLevel when the control is built.
        /// </summary>
        public const double InitDisplayDbVal = -43.0;
        /// <summary>
        /// A fill-proportion jump above this is written at once under lazy update, so 0.50 to 0.56
        /// qualifies and 0.50 to 0.54 does not.
        /// </summary>
        private const double LazyUpdateProportionChangeThreshold = 0.05;
        /// <summary>
        /// As an index this never selects a list entry, so UpdateMeterInfo yields null for it.
        /// </summary>
        private const int DefaultBarNo = -1;
        private readonly MeteredSignalLevel _signalLevel = new MeteredSignalLevel(InitDisplayDbVal);
        private readonly List<SingleMeterBarInfo> _meterBars = new List<SingleMeterBarInfo>();
        /// <summary>
        /// One timer serves every instance in the process and is created enabled; each control
        /// joins and leaves it through Tick in its Loaded and Unloaded handlers.
        /// </summary>
        private static readonly DispatcherTimer s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
        {
            Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs),
            IsEnabled = true
        };
        /// <summary>
        /// Mirrors PeakHoldVisibility; while it is false the peak-hold margin is left untouched.
        /// </summary>
        private bool _haveMeters = true;
        /// <summary>
        /// Fill proportion from the previous updateDisplay, used both for the new height and to
        /// measure how far the level moved.
        /// </summary>
        private double _lastProportion = 0.0;
        private bool _managerActive = false;
        /// <summary>
        /// Latest computed fill height in pixels; under lazy update it can run ahead of
        /// Meter.Height until a write is flagged.
        /// </summary>
        private double _actualMeterHeight = 0.0;
        /// <summary>
        /// Peak-hold margin kept between calls; only Bottom changes, and because Thickness is a
        /// struct it has to be reassigned to PeakHold.Margin after each change.
        /// </summary>
        private Thickness _marginThickness = new Thickness(2, 0, 2, 0);
        private double _actualContainerHeight = 0.0;
        /// <summary>
        /// Set when a computed height must be written on this pass; cleared after the write.
        /// </summary>
        private bool _signalUpdate = false;
        /// <summary>
        /// Stopwatch timestamp of the last write to Meter.Height; zero makes the next lazy check
        /// see a very long gap.
        /// </summary>
        private long _lastSignalUpdateTimestamp = 0;
        /// <summary>
        /// Count of height changes held back under lazy update since the last write.
        /// </summary>
        private int _skipCount = 0;
        /// <summary>
        /// Number of Stopwatch ticks in 0.2 seconds, compared against
        /// TimeSinceLastSignalDisplayUpdateTicks.
        /// </summary>
        private static double LazyUpdateTimeoutMilliseconds
        {
            get
            {
                return Stopwatch.Frequency * 0.2; // 200 ms
            }
        }
        /// <summary>
        /// Stopwatch ticks elapsed since the last height write.
        /// </summary>
        public double TimeSinceLastSignalDisplayUpdateTicks
        {
            get
            {
                return Stopwatch.GetTimestamp() - _lastSignalUpdateTimestamp;
            }
        }
        /// <summary>
        /// A held-back change therefore reaches the screen on the first updateDisplay after the 0.2
        /// second gap, even if the level has stopped moving.
        /// </summary>
        public bool FlaggedForSignalDisplayUpdate
        {
            // Flag the display for updating if we've been told to (_signalUpdate)
            // or if we're using lazy update and it's been long enough since the last lazyUpdate.
            get { return _signalUpdate || (_skipCount > 0 && TimeSinceLastSignalDisplayUpdateTicks > LazyUpdateTimeoutMilliseconds); }
        }


        #region Properties, Dependancy Properties

        public static readonly DependencyProperty BarNoProperty =
            DependencyProperty.Register("BarNo",
            typeof(int),
            typeof(SignalMeterBar),
            new UIPropertyMetadata(DefaultBarNo, (o, v) => ((SignalMeterBar)o).BarNoPropertyChanged()));
        /// <summary>
        /// Index into SingleMeterBars selecting the meter this bar shows; a change reloads the
        /// label and the level.
        /// </summary>
        public int BarNo
        {
            get { return (int)GetValue(BarNoProperty); }
            set { SetValue(BarNoProperty, value); }
        }

        public static readonly DependencyProperty SingleMeterBarsProperty =
            DependencyProperty.Register("SingleMeterBars",
            typeof(List<SingleMeterBarInfo>),
            typeof(SignalMeterBar),
            new PropertyMetadata((o, v) => ((SignalMeterBar)o).SingleMeterBarsPropertyChanged()));
        /// <summary>
        /// Setting this copies the entries, so later edits to the same List instance are not seen
        /// until the property is set again.
        /// </summary>
        public List<SingleMeterBarInfo> SingleMeterBars
        {
            get { return (List<SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty); }
            set { SetValue(SingleMeterBarsProperty, value); }
        }

        public static readonly DependencyProperty LargeScaleProperty =
            DependencyProperty.Register("LargeScale",
            typeof(bool),
            typeof(SignalMeterBar),
            new UIPropertyMetadata(false, (o, v) => ((SignalMeterBar)o).LargeScalePropertyChanged()));
        public bool LargeScale
        {
            get { return (bool)GetValue(LargeScaleProperty); }
            set { SetValue(LargeScaleProperty, value); }
        }

        public static readonly DependencyProperty OverloadProperty =
            DependencyProperty.Register("Overload",
            typeof(bool),
            typeof(SignalMeterBar),
            new UIPropertyMetadata(false));
        /// <summary>
        /// There is no public setter; updateOverloadDisplay writes the value through SetValue when
        /// the shown overload state flips.
        /// </summary>
        public bool Overload
        {
            get { return (bool)GetValue(OverloadProperty); }
        }

        public static readonly DependencyProperty PeakHoldVisibilityProperty =
            DependencyProperty.Register("PeakHoldVisibility",
            typeof(Visibility),
            typeof(SignalMeterBar),
            new UIPropertyMetadata(Visibility.Visible, (o, v) => ((SignalMeterBar)o).PeakHoldVisibilityPropertyChanged()));
        public Visibility PeakHoldVisibility
        {
            get { return (Visibility)GetValue(PeakHoldVisibilityProperty); }
            set { SetValue(PeakHoldVisibilityProperty, value); }
        }

        public static readonly DependencyProperty ShowOverloadProperty =
            DependencyProperty.Register("ShowOverload",
            typeof(bool),
            typeof(SignalMeterBar),
            new UIPropertyMetadata(false));
        /// <summary>
        /// Overload is shown only when this is true and the level also reports IsOverloaded.
        /// </summary>
        public bool ShowOverload
        {
            get { return (bool)GetValue(ShowOverloadProperty); }
            set { SetValue(ShowOverloadProperty, value); }
        }

        public static readonly DependencyProperty LazyUpdateProperty =
            DependencyProperty.Register("LazyUpdate",
            typeof(bool),
            typeof(SignalMeterBar),
            new UIPropertyMetadata(false, (o, v) => ((SignalMeterBar)o).LazyUpdatePropertyChanged()));
        /// <summary>
        /// Enables the held-back height writes in updateDisplay, which reads the value through
        /// _managerActive.
        /// </summary>
        public bool LazyUpdate
        {
            get { return (bool)GetValue(LazyUpdateProperty); }
            set { SetValue(LazyUpdateProperty, value); }
        }
        #endregion Properties, Dependancy Properties


        public SignalMeterBar()
        {
            // Matches the default LargeScale of false, because the LargeScale callback does not
            // run for the default value.
            _signalLevel.SetMeterDisplayType(MeterDisplayType.SignalSmall);
            InitializeComponent();
        }


        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Caches the height that every fill and peak-hold pixel value is scaled by, then
            // redraws at the new size.
            _actualContainerHeight = Container.ActualHeight;
            SignalChanged();
        }


        #region DP Property Changed Events
        private void PeakHoldVisibilityPropertyChanged()
        {
            _haveMeters = PeakHoldVisibility == Visibility.Visible;
        }

        private void BarNoPropertyChanged()
        {
            // Resolves the meter first so the null check below sees the entry for the new BarNo.
            UpdateMeterInfo();
            SingleMeterBarInfo meterInfo = _signalLevel.MeterInfo;

            // Show or hide the bar for the newly selected meter.
            if (meterInfo == null)
            {
                Visibility = Visibility.Collapsed;
                return;
            }

            // Makes the next lazy check treat the display as stale, so the new meter's height is
            // written without waiting.
            _lastSignalUpdateTimestamp = 0;

            Label.Text = meterInfo.Label;
            // Clears the previous meter's readings so they do not carry over into the new one.
            _signalLevel.Reset();
            SignalChanged();

            Visibility = Visibility.Visible;
        }

        private void LargeScalePropertyChanged()
        {
            _signalLevel.SetMeterDisplayType(LargeScale ? MeterDisplayType.SignalLarge : MeterDisplayType.SignalSmall);
            SignalChanged();
        }

        private void LazyUpdatePropertyChanged()
        {
            _managerActive = LazyUpdate;
        }
        #endregion DP Property Changed Events

        private void SingleMeterBarsPropertyChanged()
        {
            // A null list leaves _meterBars empty, so every BarNo then resolves to no meter.
            _meterBars.Clear();
            if (SingleMeterBars != null)
            {
                _meterBars.AddRange(SingleMeterBars);
            }
            // The bar is then shown or hidden for the selected meter of the new list.
            BarNoPropertyChanged();
        }

        private void UpdateMeterInfo()
        {
            int barNo = BarNo;
            // Out-of-range indexes, including the default -1, give null instead of throwing; with
            // 3 entries, BarNo 3 selects nothing.
            _signalLevel.MeterInfo = (barNo >= 0 && barNo < _meterBars.Count) ? _meterBars[barNo] : null;
        }

        #region Timer 
        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            // No need to do a refresh while the window is not being displayed.
            if (!IsVisible)
            {
                return;
            }

            // The level is refreshed before SignalChanged so all three displays read the same new
            // values.
            _signalLevel.Refresh();
            SignalChanged();
        }
        #endregion Timer


        /// <summary>
        /// Turns the last fill proportion into a whole-pixel height from 0 to container height
        /// minus 1. For example, with a container of 100, proportion 0.333 gives 33.3, which rounds
        /// up to 34, and proportion 1.2 gives 120, which is cut to 99.
        /// </summary>
        private double propHeight()
        {
            double propHeight = _actualContainerHeight * _lastProportion;

            // Critical to note that this is _actualContainerHeight - 1 otherwise the available division
            // of the bar will overflow causing the Canvas command to barf on the marginless text of
            // the Overload highlighter.
            if (propHeight > _actualContainerHeight - 1)
            {
                propHeight = _actualContainerHeight - 1;
            }
            // While the container height is still zero the upper bound is -1, so this lower clamp
            // is what brings the result back to 0.
            if (propHeight < 0.0)
            {
                propHeight = 0.0;
            }
            return Math.Ceiling(propHeight);
        }


        private void updateDisplay()
        {
            // The previous proportion is kept to measure the size of this change against the lazy
            // threshold.
            double old = _lastProportion;

            _lastProportion = _signalLevel.SignalMeterFillProportion;

            double height = propHeight();
            // Only a change in the whole-pixel height counts; moves inside one pixel set no flag.
            if (Math.Abs(height - _actualMeterHeight) > Double.Epsilon)
            {
                _actualMeterHeight = height;

                // If lazy flag the update for later.
                if (_managerActive)
                {
                    // With small steps, five held changes push _skipCount from 1 to 5; the sixth
                    // change sees a count above 4, so it resets the count and flags the write even
                    // inside 0.2 seconds.
                    if (_skipCount > 4 || Math.Abs(old - _lastProportion) > LazyUpdateProportionChangeThreshold)
                    {
                        _skipCount = 0;
                        _signalUpdate = true;
                    }
                    // This also runs after a flag and leaves the count at 1, but the write below
                    // resets it to 0.
                    _skipCount += 1;
                }
                else
                {
                    _signalUpdate = true;
                }
            }

            // Checked on every pass, even when the height did not change, so a held-back height is
            // written once the 0.2 second gap has passed.
            if (FlaggedForSignalDisplayUpdate)
            {
                // Set the value manually to override the binding so that it can be forcibly updated
                Meter.Height = _actualMeterHeight;

                _lastSignalUpdateTimestamp = Stopwatch.GetTimestamp();
                _skipCount = 0;
                _signalUpdate = false;
            }
        }

        private void updatePeakHoldDisplay()
        {
            if (_haveMeters)
            {
                // The bottom margin places the peak marker: peak 0.5 in a 100 pixel container
                // gives 49. Unlike the fill height, this value is not rounded.
                double val = _signalLevel.PeakMeterFillProportion * _actualContainerHeight - 1;
                if (val < 0)
                {
                    val = 0;
                }
                if (Math.Abs(_marginThickness.Bottom - val) > Double.Epsilon)
                {
                    _marginThickness.Bottom = val;
                    PeakHold.Margin = _marginThickness;
                }
            }
        }

        private void updateOverloadDisplay()
        {
            bool overload = _signalLevel.IsOverloaded && ShowOverload;

            if (overload)
            {
                OverloadHoldMarker.Visibility = Visibility.Visible;
                OverloadMeter.Visibility = Visibility.Visible;

                if (Label.Foreground != Brushes.Maroon)
                {
                    // Toggle colors to off
                    Label.Foreground = Brushes.Maroon;
                }
            }
            else
            {
                // Both elements are always set together in this method, so checking the marker
                // alone tells the state of both.
                if (OverloadHoldMarker.Visibility != Visibility.Hidden)
                {
                    OverloadHoldMarker.Visibility = Visibility.Hidden;
                    OverloadMeter.Visibility = Visibility.Hidden;
                }

                if (Label.Foreground != Brushes.White)
                {
                    // Toggle colors back to normal
                    Label.Foreground = Brushes.White;
                }
            }

            // Written only when the shown state flips.
            if (Overload != overload)
            {
                SetValue(OverloadProperty, overload);
            }
        }

        /// <summary>
        /// Runs after any input that can change the drawing: a timer tick, a size change, a new
        /// meter or a scale change.
        /// </summary>
        private void SignalChanged()
        {
            updateDisplay();
            updatePeakHoldDisplay();
            updateOverloadDisplay();
        }

        private void SignalMeterBarUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                // Unsubscribing in Unloaded stops the static timer's Tick event from calling, and
                // holding a reference to, a control that has left the tree.
                s_refreshTimer.Tick += s_refreshTimer_Tick;
            }

            // Starts from cleared readings so a reloaded control does not show stale values.
            _signalLevel.Reset();
            SignalChanged();
            
        }

        private void SignalMeterBarUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }
    }
}
