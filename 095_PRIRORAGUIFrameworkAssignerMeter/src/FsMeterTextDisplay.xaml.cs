/*
 * Shows, as text such as "-6.0dBFS", the highest level among the meter entries of one bar chosen
 * from a bound list of meter bars. The bar list and bar count are bound from a MeterViewModel data
 * context. When the list changes, the control copies it and hides itself if the list is null or
 * the chosen index is out of range; otherwise it clears the text and shows itself. One static
 * dispatcher timer, shared by every instance, fires every 100 ms. Each instance hooks its tick
 * handler on load or when it becomes visible, and unhooks it on unload or when hidden; the handler
 * turns raw readings into decibels, keeps the maximum and writes it to LevelText.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using Math = System.Math;

namespace PRIRORA.GUIFramework.Assigner.Meters {
    /// <summary>
    /// Interaction logic for fsmetertextdisplay.xaml
    /// This displays the peak level of the selected meter bar as text
    /// </summary>
    public partial class FsMeterTextDisplay {
        /// <summary>
        /// Static, so a single timer drives every instance; the first constructor creates it, and
        /// setting IsEnabled starts it at once.
        /// </summary>
        private static DispatcherTimer s_refreshTimer;

        /// <summary>
        /// Floor in dB, used for silent, non-positive or NaN readings and as the starting value
        /// when looking for the maximum.
        /// </summary>
        private const double INIT_DISPLAY_DB_VAL = -120;
        /// <summary>
        /// Ceiling that is shown in place of any positive dB level.
        /// </summary>
        private const double MAX_DISPLAY_DB_VAL = 0;
        private const double UPDATE_MS = 100.0;

        /// <summary>
        /// Latest peak in dB, which TestNode formats into LevelText.
        /// </summary>
        private double _value = INIT_DISPLAY_DB_VAL;
        /// <summary>
        /// Local copy of the bound bar list, rebuilt whenever SingleMeterBars changes.
        /// </summary>
        private readonly List<SingleMeterBarInfo> m_MeterInfo = new List<SingleMeterBarInfo>();

        // this will contain the meter numbers of the selected meter bar
        private readonly List<int> m_mNumMapIndices;

        /// <summary>
        /// Index into m_MeterInfo of the bar whose level is shown; any value outside 0..Count-1
        /// makes MeterInfo null and hides the control.
        /// </summary>
        private int m_meterCacheVersion;


        /// <summary>
        /// Mirror of LevelText, kept current by OnLevelTextPropertyChanged.
        /// </summary>
        private string _value2Formatted;


        public FsMeterTextDisplay() {
            m_mNumMapIndices = new List<int>();

            InitializeComponent();

            // Only the first instance creates the timer; later instances reuse it.
            if (s_refreshTimer == null) {
                // Send priority runs ticks ahead of other queued dispatcher work.
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send) {
                    Interval = TimeSpan.FromMilliseconds(UPDATE_MS),
                    IsEnabled = true
                };
            }

            // Bindings are made when a data context arrives, not during construction.
            DataContextChanged += OnDataContextChanged;
        }


        /// <summary>
        /// Identifies the MaxDisplayBars dependency property
        /// </summary>
        public new static readonly DependencyProperty MaxDisplayBarsProperty =
            DependencyProperty.Register("MaxDisplayBars", typeof(int), typeof(FsMeterTextDisplay),
                new PropertyMetadata(OnMaxDisplayBarsPropertyChanged));


        /// <summary>
        /// Identifies the SingleMeterBars dependency property
        /// </summary>
        public static readonly DependencyProperty SingleMeterBarsProperty =
            DependencyProperty.Register("SingleMeterBars", typeof(List<SingleMeterBarInfo>),
                typeof(FsMeterTextDisplay),
                new PropertyMetadata(OnSingleMeterBarsPropertyChanged));

        public new int MaxDisplayBars {
            get => (int) GetValue(MaxDisplayBarsProperty);
            set => SetValue(MaxDisplayBarsProperty, value);
        }

        /// <summary>
        /// Binding paths resolve against the new DataContext and are set again on every change.
        /// </summary>
        private static void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            var source = (FsMeterTextDisplay) sender;

            // Bind UI elements to the props on MeterViewModel if it's the DataContext.
            source.SetBinding(SingleMeterBarsProperty,
                new Binding(nameof(MeterViewModel.SingleMeterBars)));
            source.SetBinding(MaxDisplayBarsProperty,
                new Binding(nameof(MeterViewModel.MaxDisplayBars)));
        }

        private static void OnMaxDisplayBarsPropertyChanged(
            DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var myDisplay = (FsMeterTextDisplay) source;
            // Pushes the value back to the view model only when the data context is a
            // MeterViewModel.
            if (myDisplay.DataContext is MeterViewModel vm) // Must be the 'current' MVM.
                vm.MaxDisplayBars = myDisplay.MaxDisplayBars; // Update MVM.
        }


        /// <summary>
        /// The selected meter bar, or null if it is not available
        /// </summary>
        private SingleMeterBarInfo MeterInfo => (m_meterCacheVersion >= 0 && m_meterCacheVersion < m_MeterInfo.Count)
            ? m_MeterInfo[m_meterCacheVersion]
            : null;

        private static void OnSingleMeterBarsPropertyChanged(
            DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var myDisplay = (FsMeterTextDisplay) source;

            // Cleared first so that a null list leaves no stale bars behind.
            myDisplay.m_MeterInfo.Clear();
            if (myDisplay.SingleMeterBars == null) {
                // MeterInfo is null, should hide.
                myDisplay.Visibility = Visibility.Hidden;
                return;
            }

            myDisplay.m_MeterInfo.AddRange(myDisplay.SingleMeterBars.ToArray());


            // Checks the same range that MeterInfo uses, so past this point MeterInfo is not null.
            if (myDisplay.m_meterCacheVersion < 0 || myDisplay.m_meterCacheVersion >= myDisplay.m_MeterInfo.Count) {
                // no meter selected, or desired meter index is not available
                myDisplay.Visibility = Visibility.Hidden;
                return;
            }


            // grab the meter numbers for the selected meter
            if (myDisplay.MeterInfo != null) {
                // Replaces the stored meter numbers with the MeterNum of each entry in the
                // selected bar.
                myDisplay.m_mNumMapIndices.Clear();
                foreach (var meter in myDisplay.MeterInfo.MeterEntries) {
                    myDisplay.m_mNumMapIndices.Add(meter.MeterNum);
                }
            }

            // Resets the peak to the floor and blanks the text so that no level from the previous
            // list stays on screen.
            myDisplay._value = INIT_DISPLAY_DB_VAL;
            myDisplay.UpdateReference();
            myDisplay.Visibility = Visibility.Visible;
        }


        public List<SingleMeterBarInfo> SingleMeterBars {
            get => (List<SingleMeterBarInfo>) GetValue(SingleMeterBarsProperty);
            set => SetValue(SingleMeterBarsProperty, value);
        }

        /// <summary>
        /// Identifies the LevelText dependency property.
        /// </summary>
        public static readonly DependencyProperty LevelTextProperty =
            DependencyProperty.Register("LevelText", typeof(string),
                typeof(FsMeterTextDisplay), new UIPropertyMetadata("", OnLevelTextPropertyChanged));


        private static void OnLevelTextPropertyChanged(
            DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var myDisplay = (FsMeterTextDisplay) source;

            // Runs for every LevelText assignment, including ones made by TestNode and
            // UpdateReference.
            myDisplay._value2Formatted = myDisplay.LevelText;
        }

        public string LevelText {
            get => (string) GetValue(LevelTextProperty);
            set => SetValue(LevelTextProperty, value);
        }


        /// <summary>
        /// refresh timer handler used for refreshing the meter view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void s_refreshTimer_Tick(object sender, EventArgs e) {
            // A hidden instance reads no meters; it only blanks the text, and only when the text
            // is not already empty.
            if (!IsVisible) {
                // update to default text display when invisible
                if (LevelText != "")
                    UpdateReference();
                return;
            }


            var maxValue = INIT_DISPLAY_DB_VAL;
            if (MeterInfo != null) {
                foreach (var meterEntry in MeterInfo.MeterEntries) {
                    double rawVal = MeterSlotsLib.MeterSlots.GetRawMeterValue(meterEntry);

                    double reference;

                    // The log of zero, of a negative value or of NaN is undefined, so these
                    // readings map to the floor; a raw value of 0.5 gives 20·log10(0.5) ≈ -6.02
                    // dB.
                    if (double.IsNaN(rawVal) || rawVal <= 0)
                        reference = INIT_DISPLAY_DB_VAL;
                    else
                        reference = 20.0 * Math.Log10(rawVal);

                    // Keeps the loudest entry; if the bar has no entries, the result stays at
                    // -120.
                    maxValue = Math.Max(maxValue, reference);
                }
            }


            _value = maxValue;
            TestNode();
        }


        private void TestNode() {
            // Positive levels are clamped: a raw value of 2.0 gives about +6.02 dB but is shown as
            // "0.0dBFS", while -6.02 is shown as "-6.0dBFS".
            if (_value > 0)
                LevelText = MAX_DISPLAY_DB_VAL.ToString("0.0") + "dBFS";
            else LevelText = _value.ToString("0.0") + "dBFS";
        }

        /// <summary>
        /// Clears the displayed level text.
        /// </summary>
        private void UpdateReference() {
            LevelText = "";
        }

        private void OnLoad(object sender, RoutedEventArgs e) {
            // An instance that loads while invisible does not subscribe here; OnVisibilityChanged
            // subscribes it when it becomes visible.
            if (!IsVisible)
                return;

            _value = INIT_DISPLAY_DB_VAL;
            UpdateReference();

            if (s_refreshTimer != null)
                s_refreshTimer.Tick += s_refreshTimer_Tick;
        }

        /// <summary>
        /// Detaching stops the static timer from calling into this control and from holding a
        /// reference to it.
        /// </summary>
        private void OnUnload(object sender, RoutedEventArgs e) {
            if (s_refreshTimer != null)
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (IsVisible) {
                // On becoming visible, the display shows "-120.0dBFS" at once, until the next tick
                // replaces it.
                _value = INIT_DISPLAY_DB_VAL;
                TestNode();

                if (s_refreshTimer != null)
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
            } else {
                if (s_refreshTimer != null)
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }
    }
}
