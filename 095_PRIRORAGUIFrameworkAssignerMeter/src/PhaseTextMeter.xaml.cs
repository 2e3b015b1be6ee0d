/*
 * Displays a single meter's live value as a number and a colour, polling it from a timer that all
 * instances share. The first instance constructed creates one static DispatcherTimer that ticks
 * every MeterSettings.MeterUpdateMs times four milliseconds. Each instance attaches its tick
 * handler only while it is visible and detaches it otherwise. When the inherited SingleMeterBars
 * changes, the bar at BarNum is picked, and each tick reads that bar's single meter entry, cleans
 * the value and publishes it through the MeterReading and MeterReadingColour dependency
 * properties.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Shows the current reading of a single meter, coloured by whether it is positive or negative.
    /// </summary>
    public partial class PhaseTextMeter : MeterView
    {
        /// <summary>
        /// Multiplier on MeterSettings.MeterUpdateMs, so the text refreshes four times more slowly
        /// than the meter update; e.g. a 50 ms meter update gives a 200 ms tick.
        /// </summary>
        private const double MeterReadingUpdateFactor = 4;
        private const double InitDisplayVal = 0;
        private double displayValue;
        /// <summary>
        /// Readings whose magnitude is below this are shown as zero, e.g. 0.003 or -0.004 become 0
        /// and are drawn black.
        /// </summary>
        private const double MinSignalLevel = 0.005;
        /// <summary>
        /// Static: it is created by the first constructed instance and shared by all of them, and
        /// instances only add and remove their Tick handlers.
        /// </summary>
        private static DispatcherTimer s_refreshTimer;

        public static readonly DependencyProperty MeterReadingProperty = DependencyProperty.Register("MeterReading", typeof(double), typeof(PhaseTextMeter), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MeterReadingColourProperty = DependencyProperty.Register("MeterReadingColour", typeof( LedColourType), typeof(PhaseTextMeter), new PropertyMetadata(LedColourType.Black));
        public static readonly DependencyProperty PositiveColourProperty = DependencyProperty.Register("PositiveColour", typeof(LedColourType), typeof(PhaseTextMeter), new PropertyMetadata(LedColourType.Yellow));
        public static readonly DependencyProperty NegativeColourProperty = DependencyProperty.Register("NegativeColour", typeof(LedColourType), typeof(PhaseTextMeter), new PropertyMetadata(LedColourType.Pink));

        public PhaseTextMeter()
        {
            InitializeComponent();
            BarNum = 0;

            IsVisibleChanged += OnVisibilityChanged;

            if (s_refreshTimer == null)
            {
                // DispatcherPriority.Send runs the ticks at the highest dispatcher priority.
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
                {
                    Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs * MeterReadingUpdateFactor),
                    IsEnabled = true
                };
            }
        }

        private int barNum;
        public int BarNum{ get => barNum;
            set => barNum = value;
        }

        private MeterFormatConverter.SingleMeterBarInfo meterInfo;

        public MeterFormatConverter.SingleMeterBarInfo MeterInfo
        {
            get => meterInfo;
            set => meterInfo = value;
        }

        protected override void OnSingleMeterBarsPropertyChanged()
        {
            base.OnSingleMeterBarsPropertyChanged();
            UpdateMeterInfo();
        }

        public double MeterReading
        {
            get => (double)GetValue(MeterReadingProperty);
            set => SetValue(MeterReadingProperty, value);
        }

        public LedColourType MeterReadingColour
        {
            get => (LedColourType)GetValue(MeterReadingColourProperty);
            set => SetValue(MeterReadingColourProperty, value);
        }

        public LedColourType PositiveColour
        {
            get => (LedColourType)GetValue(PositiveColourProperty);
            set => SetValue(PositiveColourProperty, value);
        }

        public LedColourType NegativeColour
        {
            get => (LedColourType)GetValue(NegativeColourProperty);
            set => SetValue(NegativeColourProperty, value);
        }

        private void UpdateMeterInfo()
        {
            // A missing or out-of-range bar hides the control; collapsing also raises
            // IsVisibleChanged, which detaches the tick handler if the control was visible.
            if (SingleMeterBars == null || BarNum < 0 || BarNum >= SingleMeterBars.Count)
            {
                MeterInfo = null;
                Visibility = Visibility.Collapsed;
                return;
            }

            MeterInfo = SingleMeterBars[BarNum];
            // The reset value is shown only at the next tick or visibility change, because
            // MeterReading is not updated here.
            displayValue = InitDisplayVal;
            Visibility = MeterInfo == null ? Visibility.Collapsed : Visibility.Visible;
        }

        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            // Only a bar with exactly one meter entry is read; in every other case the previous
            // displayValue is published again unchanged.
            if (MeterInfo != null && IsVisible && MeterInfo.MeterEntries.Count == 1)
            {
                double rawValue = MeterSlotsLib.MeterSlots.GetRawMeterValue(MeterInfo.MeterEntries[0]);
                // A NaN from the slot becomes 0.
                displayValue = double.IsNaN(rawValue) ? InitDisplayVal : rawValue;
                if (Math.Abs(displayValue) < MinSignalLevel)
                {
                    displayValue = InitDisplayVal;
                }
            }
            UpdateMeterReading();
        }

        private void UpdateMeterReading()
        {
            MeterReading = displayValue;
            // An exact zero, including values clamped above, is drawn black whatever
            // PositiveColour and NegativeColour are.
            if (displayValue.Equals(0))
            {
                MeterReadingColour = LedColourType.Black;
                return;
            }

            // E.g. 0.2 takes PositiveColour (Yellow by default) and -0.2 takes NegativeColour
            // (Pink by default).
            MeterReadingColour = displayValue > 0 ? PositiveColour : NegativeColour;
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // In the designer this always takes the else branch, so the handler is never attached
            // and no live readings are shown.
            if (IsVisible && !DesignerProperties.GetIsInDesignMode(this))
            {
                // Shows zero as soon as the control appears, until the first tick replaces it.
                displayValue = InitDisplayVal;
                UpdateMeterReading();
                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
            else
            {
                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                }
            }
        }
    }
}
