/*
 * Shows a MeteredValue as separate hours, minutes and seconds strings. It reuses TextMeterView's
 * timer and slot linking but seals its own UpdateDisplay, which turns the value into a TimeSpan
 * through the TimerMeterViewModel in DataContext. All three fields show "--" when either the view
 * model or the MeteredValue is missing, or when the value equals NullValue (0 here).
 */
using System;
using System.Windows;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class TimerMeter : TextMeterView
    {
        private const string BlankDisplay = "--"; 
        
        public static readonly DependencyProperty HoursProperty = DependencyProperty.Register("Hours", typeof(string), typeof(TimerMeter),
                new PropertyMetadata(BlankDisplay));

        public static readonly DependencyProperty MinutesProperty = DependencyProperty.Register("Minutes", typeof(string), typeof(TimerMeter),
                new PropertyMetadata(BlankDisplay));

        public static readonly DependencyProperty SecondsProperty = DependencyProperty.Register("Seconds", typeof(string), typeof(TimerMeter),
                new PropertyMetadata(BlankDisplay));

        public TimerMeter()
        {

            // Setting this runs the base callback, which calls UpdateDisplay before
            // InitializeComponent. With no view model in DataContext yet, that shows blanks.
            MeteredValue = new MeteredValue
                {
                    NullValue = 0,
                    ConversionMethod = MeteredValue.SlotValueConversionMethod.Sum,
                    CombinationMethod = MeteredValue.MultiSlotCombinationMethod.Average
                };


            // Replaces the base default "---" so that blanks match the "--" defaults of the three
            // fields.
            NullValueDisplay = BlankDisplay;
            InitializeComponent();
        }

        public string Hours
        {
            get { return (string)GetValue(HoursProperty); }
            set { SetValue(HoursProperty, value); }
        }

        public string Minutes
        {
            get { return (string)this.GetValue(MinutesProperty); }
            set { this.SetValue(MinutesProperty, value); }
        }
       
        public string Seconds
        {
            get { return (string)this.GetValue(SecondsProperty); }
            set { this.SetValue(SecondsProperty, value); }
        }

        private TimerMeterViewModel ViewModel
        {
            get { return this.DataContext as TimerMeterViewModel; }
        }

        /// <summary>
        /// Does not call the base version, so Value and ValueText are left unchanged for this
        /// meter.
        /// </summary>
        protected sealed override void UpdateDisplay()
        {
            TimerMeterViewModel viewModel = ViewModel;
            MeteredValue meteredValue = MeteredValue;
            if (viewModel != null && meteredValue != null)
            {
                double meteredValueValue = meteredValue.Value;
                if (meteredValueValue.Equals(meteredValue.NullValue))
                {
                    Hours = Minutes = Seconds = NullValueDisplay;
                }
                else
                {
                    TimeSpan time = viewModel.GetTimerDuration(meteredValue.Value);
                    // DisplayFormat still defaults to F2, so 5 seconds shows as 5.00 unless a
                    // format such as 00 is set. Hours is the TimeSpan's 0–23 component, so a
                    // 26-hour duration shows 2.
                    Seconds = time.Seconds.ToString(DisplayFormat);
                    Minutes = time.Minutes.ToString(DisplayFormat);
                    Hours = time.Hours.ToString(DisplayFormat);
                }
            }
            else
            {
                Hours = Minutes = Seconds = NullValueDisplay;
            }
        }
    }
}
