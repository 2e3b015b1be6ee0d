/*
 * Shows, as the LevelText string, the highest current level in dB across the meter entries of one
 * SingleMeterBarInfo. Whenever the DataContext changes, it binds SingleMeterBars and
 * MaxDisplayBars to properties of the same names on the new context, and it pushes MaxDisplayBars
 * changes back into a MeterViewModel context. A static DispatcherTimer with a fixed 100 ms
 * interval is shared by all instances and drives the refreshes. Each control attaches its tick
 * handler when loaded or made visible, and detaches it when unloaded or hidden.
 * SetMeterTextDisplay formats the level: values above 140 are capped, exactly 0 shows as blank,
 * and anything else has one decimal.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using PRIRORA.DisplayUtils;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using System.Windows.Threading;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Logic for SplMeterTextDisplay.xaml
    /// </summary>
    public partial class SplMeterTextDisplay : MeterTextDisplayControl
    {
        /// <summary>
        /// Copy of SingleMeterBars, taken on each assignment; MeterInfo indexes it.
        /// </summary>
        private List<SingleMeterBarInfo>                    _singleMeterBars = new List<SingleMeterBarInfo>();
        /// <summary>
        /// 0 dB floor for missing or non-positive readings; a level of exactly 0 shows as empty
        /// text.
        /// </summary>
        private const  double                               INIT_DISPLAY_DB_VAL = 0.0;
        /// <summary>
        /// Levels above this show as "&gt;140".
        /// </summary>
        private const  double                               MAX_DISPLAY_DB_VAL = 140.0;
        private const  double                               UPDATE_MS = 100;

        private        double                               _currentLevel;
        private        string                               _levelText;
        private        string                               _splText;
        private        string                               _frWeightText;
        /// <summary>
        /// Index into _singleMeterBars; a value out of range hides the control and makes MeterInfo
        /// null.
        /// </summary>
        private        int                                  _meterNum;
        /// <summary>
        /// MeterNum of each entry of the selected bar, refilled on each SingleMeterBars assignment.
        /// </summary>
        private        List<int>                            _allDesiredMeters;
        /// <summary>
        /// Static, so this one timer serves every SplMeterTextDisplay; it is a separate field from
        /// SplMeterBar's timer.
        /// </summary>
        private static DispatcherTimer                      _refreshTimer = null;

        #region DependencyProperties
        public static readonly DependencyProperty MaxDisplayBarsProperty = DependencyProperty.Register(
                "MaxDisplayBars",
                typeof(int),
                typeof(SplMeterTextDisplay),
                new PropertyMetadata(OnMaxDisplayBarsPropertyChanged));

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Both bindings resolve by name against the new DataContext, so any object that
            // exposes these properties can feed the control.
            SetBinding(SingleMeterBarsProperty, new Binding("SingleMeterBars"));
            SetBinding(MaxDisplayBarsProperty, new Binding("MaxDisplayBars"));
        }

        private static void OnMaxDisplayBarsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplMeterTextDisplay sender = (SplMeterTextDisplay)source;
            // Only a MeterViewModel context receives the value; any other context is left
            // untouched.
            MeterViewModel viewModel = sender.DataContext as MeterViewModel;
            if (viewModel != null)
            {
                viewModel.MaxDisplayBars = sender.MaxDisplayBars;
            }
        }

        public int MaxDisplayBars
        {
            get { return (int)GetValue(MaxDisplayBarsProperty); }
            set { SetValue(MaxDisplayBarsProperty, value); }
        }
        
        public static readonly DependencyProperty SingleMeterBarsProperty = DependencyProperty.Register(
                "SingleMeterBars",
                typeof(List<SingleMeterBarInfo>),
                typeof(SplMeterTextDisplay),
                new PropertyMetadata(OnSingleMeterBarsPropertyChanged));

        private static void OnSingleMeterBarsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplMeterTextDisplay sender = (SplMeterTextDisplay)source;
            sender._singleMeterBars.Clear();

            if (sender.SingleMeterBars == null)
            {
                sender.Visibility = Visibility.Hidden;
                return;
            }

            // Items are copied, so later edits to the bound list are not seen until a different
            // list is assigned.
            sender._singleMeterBars.AddRange(sender.SingleMeterBars.ToArray());

            // For example, _meterNum 2 with a two-item list hides the control.
            if (sender._meterNum < 0 || sender._meterNum >= sender._singleMeterBars.Count)
            {
                sender.Visibility = Visibility.Hidden;
                return;
            }

            if (sender.MeterInfo != null)
            {
                // Cleared first, so entries from a previously assigned list do not linger.
                sender._allDesiredMeters.Clear();
                foreach (MeterEntry entry in sender.MeterInfo.MeterEntries)
                {
                    sender._allDesiredMeters.Add(entry.MeterNum);
                }
            }

            // Level 0 makes SetMeterTextDisplay write an empty string, so the readout starts
            // blank.
            sender._currentLevel = INIT_DISPLAY_DB_VAL;
            sender.SetMeterTextDisplay();
            sender.Visibility = Visibility.Visible;
        }

        public List<SingleMeterBarInfo> SingleMeterBars
        {
            get { return (List<SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty); }
            set
            {
                SetValue(SingleMeterBarsProperty, value);
            }
        }

        /// <summary>
        /// LevelText holds the displayed reading; SetMeterTextDisplay and ResetMeterTextDisplay
        /// write it here, and its callback mirrors it into _levelText.
        /// </summary>
        public static readonly DependencyProperty LevelTextProperty = DependencyProperty.Register(
                "LevelText",
                typeof(string),
                typeof(SplMeterTextDisplay),
                new UIPropertyMetadata("", OnLevelTextPropertyChanged ));

        private static void OnLevelTextPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplMeterTextDisplay sender = (SplMeterTextDisplay)source;
            sender._levelText = sender.LevelText;
        }

        public string LevelText
        {
            get { return (string)GetValue(LevelTextProperty); }
            set { SetValue(LevelTextProperty, value); }
        }

        /// <summary>
        /// A default value does not raise the callback, so _splText stays null until SplText is
        /// set.
        /// </summary>
        public static readonly DependencyProperty SplTextProperty = DependencyProperty.Register(
                "SplText",
                typeof(string),
                typeof(SplMeterTextDisplay),
                new UIPropertyMetadata("", OnSplTextPropertyChanged ));

        private static void OnSplTextPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplMeterTextDisplay sender = (SplMeterTextDisplay)source;
            sender._splText = sender.SplText;
        }

        public string SplText
        {
            get { return (string)GetValue(SplTextProperty); }
            set { SetValue(SplTextProperty, value); }
        }

        /// <summary>
        /// FrWeightText defaults to "Flat", but _frWeightText is filled only when the property
        /// changes, so until then it stays null.
        /// </summary>
        public static readonly DependencyProperty FrWeightTextProperty = DependencyProperty.Register(
                "FrWeightText",
                typeof(string),
                typeof(SplMeterTextDisplay),
                new UIPropertyMetadata("Flat", OnFrWeightTextPropertyChanged ));

        private static void OnFrWeightTextPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplMeterTextDisplay sender = (SplMeterTextDisplay)source;
            sender._frWeightText = sender.FrWeightText;
        }

        public string FrWeightText
        {
            get { return (string)GetValue(FrWeightTextProperty); }
            set { SetValue(FrWeightTextProperty, value); }
        }

        #endregion                
        #region Event Handling
        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            if (IsVisible)
            {
                // Starting at 0 dB means readings below linear 1.0 (negative dB) display as 0, and
                // so as blank text.
                double localMax = INIT_DISPLAY_DB_VAL;

                if (MeterInfo != null)
                {
                    double industryRaw;
                    double gridLevel;
                    foreach (MeterEntry meters in MeterInfo.MeterEntries)
                    {
                        // Only the raw value is read here, not the peak.
                        industryRaw = MeterSlotsLib.MeterSlots.GetRawMeterValue(meters);
                        if (double.IsNaN(industryRaw) || industryRaw <= 0)
                        {
                            gridLevel = INIT_DISPLAY_DB_VAL;
                        }
                        else
                        {
                            // For example, raw 10 gives 20 dB and shows "20.0"; raw 2e7 gives
                            // about 146 dB and shows ">140".
                            gridLevel = 20.0 * Math.Log10(industryRaw);
                        }
                        localMax = Math.Max(localMax, gridLevel);
                    }
                }
                _currentLevel = localMax;
                SetMeterTextDisplay();
            }
            else
            {
                // Clears a stale reading when a tick arrives while the control is hidden;
                // comparing first avoids setting the property on every tick.
                if (!LevelText.Equals(""))
                {
                    ResetMeterTextDisplay();
                }
            }
        }
        #endregion
        public SplMeterTextDisplay()
        {
            // Created before InitializeComponent, because properties set from XAML there can raise
            // OnSingleMeterBarsPropertyChanged, which fills this list.
            _allDesiredMeters = new List<int>();
            InitializeComponent();
            // Only the first instance creates the timer, and every later instance reuses it.
            if (_refreshTimer == null)
            {
                _refreshTimer = new DispatcherTimer(DispatcherPriority.Send);
                _refreshTimer.Interval = TimeSpan.FromMilliseconds(UPDATE_MS);
                _refreshTimer.IsEnabled = true;
            }

            DataContextChanged += OnDataContextChanged;
        }
        #region Helper Logic
        private SingleMeterBarInfo MeterInfo
        {
            get
            {
                if (_meterNum >= 0 && _meterNum < _singleMeterBars.Count)
                {
                    return _singleMeterBars[_meterNum];
                }
                else
                {
                    return null;
                }
            }
        }
        private void SetMeterTextDisplay()
        {
            // The order matters: above 140 comes first, then exactly 0 blanks the text, and
            // otherwise one decimal is shown, so 93.46 becomes "93.5".
            if (_currentLevel > MAX_DISPLAY_DB_VAL)
            {
                LevelText = ">" + MAX_DISPLAY_DB_VAL.ToString("0");
            }
            else if (_currentLevel == 0)
            {
                LevelText = "";
            }
            else
            {
                LevelText = _currentLevel.ToString("0.0");
            }
        }
        private void ResetMeterTextDisplay()
        {
            LevelText       = "";
        }
        #endregion Helper Logic
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            if (IsVisible)
            {
                // The text starts blank on load, and the first tick fills in the level.
                _currentLevel = INIT_DISPLAY_DB_VAL;
                SetMeterTextDisplay();
                if (_refreshTimer != null)
                {
                    // Removing before adding keeps one subscription per control even when both
                    // Load and a visibility change fire.
                    _refreshTimer.Tick -= new EventHandler(s_refreshTimer_Tick);
                    _refreshTimer.Tick += new EventHandler(s_refreshTimer_Tick);
                }
            }
        }

        private void OnUnload(object sender, RoutedEventArgs e)
        {
            // Detaching drops the shared timer's reference to this control, so it stops updating
            // after unload.
            if (_refreshTimer != null)
            {
                _refreshTimer.Tick -= new EventHandler(s_refreshTimer_Tick);
            }
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                // Unlike SplMeterBar, no tick runs at once here, so the text stays blank for up to
                // one 100 ms interval.
                _currentLevel = INIT_DISPLAY_DB_VAL;
                SetMeterTextDisplay();
                if (_refreshTimer != null)
                {
                    _refreshTimer.Tick -= new EventHandler(s_refreshTimer_Tick);
                    _refreshTimer.Tick += new EventHandler(s_refreshTimer_Tick);
                }
            }
            else
            {
                if (_refreshTimer != null)
                {
                    // LevelText keeps its last value after hiding; only a tick that runs while
                    // hidden clears it.
                    _refreshTimer.Tick -= new EventHandler(s_refreshTimer_Tick);
                }
            }
        }
    }
}
