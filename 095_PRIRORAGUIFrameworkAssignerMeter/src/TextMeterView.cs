/*
 * Base for meters that show a MeteredValue as formatted text and refresh it on a timer. A single
 * DispatcherTimer is shared by every instance; the static constructor creates it at Send priority
 * with a 100 ms interval. Each instance attaches its Tick handler when loaded or made visible and
 * detaches it when unloaded or hidden. A tick on a visible meter refreshes the MeteredValue and
 * calls the overridable UpdateDisplay. Changing MeterNum, MeteredValue or the inherited
 * SingleMeterBars runs SplitRegistry, which links the MeteredValue to its slot, resets it and
 * redraws.
 */
using PRIRORA.MeterSlotsLib;
using PRIRORA.UIFramework;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;


namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class TextMeterView : MeterView
    {
        /// <summary>
        /// Static, so its Tick event keeps each subscribed instance reachable until the handler is
        /// removed.
        /// </summary>
        private static readonly DispatcherTimer s_refreshTimer;


        /// <summary>
        /// Re-linking on change makes the meter follow a new slot index at once.
        /// </summary>
        public static readonly DependencyProperty MeterNumProperty =
            DependencyProperty.Register("MeterNum", typeof(int), typeof(TextMeterView),
                new PropertyMetadata(0, (o, args) => ((TextMeterView)o).SplitRegistry()));

        public static readonly DependencyProperty MeterForegroundProperty =
            DependencyProperty.Register("MeterForeground", typeof(SolidColorBrush),
                typeof(TextMeterView),
                new PropertyMetadata(Brushes.Transparent));

        public static readonly DependencyProperty MeterBackgroundProperty =
            DependencyProperty.Register("MeterBackground", typeof(SolidColorBrush),
                typeof(TextMeterView),
                new PropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// Mirror of the latest numeric reading. UpdateDisplay writes it only when a MeteredValue
        /// exists.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double),
            typeof(TextMeterView), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ValueTextProperty =
            DependencyProperty.Register("ValueText", typeof(string),
                typeof(TextMeterView),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ValueTextStyleProperty =
            DependencyProperty.Register("ValueTextStyle", typeof(Style),
                typeof(TextMeterView), new PropertyMetadata(null));

        public static readonly DependencyProperty LabelTextProperty =
            DependencyProperty.Register("LabelText", typeof(string),
                typeof(TextMeterView),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty LabelTextStyleProperty =
            DependencyProperty.Register("LabelTextStyle", typeof(Style),
                typeof(TextMeterView), new PropertyMetadata(null));

        /// <summary>
        /// A standard numeric format string, so F2 shows 3.14159 as 3.14 in the current culture. It
        /// has no callback, so a change shows on the next tick.
        /// </summary>
        public static readonly DependencyProperty DisplayFormatProperty =
            DependencyProperty.Register("DisplayFormat", typeof(string), typeof(TextMeterView), new PropertyMetadata("F2"));

        /// <summary>
        /// Shown in place of a number when there is no MeteredValue or its value equals NullValue.
        /// Changing it redraws at once.
        /// </summary>
        public static readonly DependencyProperty NullValueDisplayProperty =
            DependencyProperty.Register("NullValueDisplay", typeof(string), typeof(TextMeterView),
                new PropertyMetadata("---", (o, args) => ((TextMeterView)o).UpdateDisplay()));

        public static readonly DependencyProperty MeteredValueProperty = DependencyProperty.Register("MeteredValue", typeof(MeteredValue), typeof(TextMeterView),
            new PropertyMetadata(null, (o, args) => ((TextMeterView)o).SplitRegistry()));
        static TextMeterView()
        {
            // The timer is enabled from the start and is not stopped in this class; instances only
            // add or remove handlers.
            s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
            {
                Interval = TimeSpan.FromMilliseconds(100),
                IsEnabled = true
            };
        }

        public TextMeterView()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            IsVisibleChanged += OnIsVisibleChanged;
        }

        //Index of the meter within the meter bars
        public int MeterNum
        {
            get => (int)GetValue(MeterNumProperty);
            set => SetValue(MeterNumProperty, value);
        }

        //Meter foreground colour
        public SolidColorBrush MeterForeground
        {
            get => (SolidColorBrush)GetValue(MeterForegroundProperty);
            set => SetValue(MeterForegroundProperty, value);
        }

        //Meter background colour.
        public SolidColorBrush MeterBackground
        {
            get => (SolidColorBrush)GetValue(MeterBackgroundProperty);
            set => SetValue(MeterBackgroundProperty, value);
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public string ValueText
        {
            get => (string)GetValue(ValueTextProperty);
            set => SetValue(ValueTextProperty, value);
        }

        public Style ValueTextStyle
        {
            get => (Style)GetValue(ValueTextStyleProperty);
            set => SetValue(ValueTextStyleProperty, value);
        }

        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }

        public Style LabelTextStyle
        {
            get => (Style)GetValue(LabelTextStyleProperty);
            set => SetValue(LabelTextStyleProperty, value);
        }

        public string DisplayFormat
        {
            get => (string)GetValue(DisplayFormatProperty);
            set => SetValue(DisplayFormatProperty, value);
        }

        public string NullValueDisplay
        {
            get => (string)GetValue(NullValueDisplayProperty);
            set => SetValue(NullValueDisplayProperty, value);
        }

        public MeteredValue MeteredValue
        {
            get => (MeteredValue)GetValue(MeteredValueProperty);
            set => SetValue(MeteredValueProperty, value);
        }

        /// <summary>
        /// Called when the slot collection changes, so MeterNum is resolved again against the new
        /// list.
        /// </summary>
        protected override void OnSingleMeterBarsPropertyChanged()
        {
            SplitRegistry();
        }

        private void SplitRegistry()
        {
            MeteredValue meteredValue = MeteredValue;
            if (meteredValue != null)
            {
                // An index outside the collection, or a missing collection, leaves the value
                // unlinked rather than throwing. For example, MeterNum 3 with two slots gives
                // null.
                meteredValue.MeterInfo = SingleMeterBars == null || MeterNum < 0 || MeterNum >= SingleMeterBars.Count
                    ? null
                    : SingleMeterBars[MeterNum];
                // Reset runs after each relink, including a relink to null, before the display is
                // redrawn.
                meteredValue.Reset();
            }

            // Runs even without a MeteredValue, in which case it shows NullValueDisplay.
            UpdateDisplay();
        }

        protected virtual void UpdateDisplay()
        {
            MeteredValue meteredValue = MeteredValue;
            if (meteredValue == null)
            {
                ValueText = NullValueDisplay;
            }
            else
            {
                var meteredValueValue = meteredValue.Value;
                Value = meteredValueValue;
                // Uses an exact Equals against NullValue, so a value that only comes close to it
                // is formatted as a number.
                ValueText = meteredValueValue.Equals(meteredValue.NullValue)
                    ? NullValueDisplay
                    : meteredValueValue.ToString(DisplayFormat);
            }
        }

        /// <summary>
        /// Hidden meters skip the refresh; OnIsVisibleChanged normally detaches them anyway.
        /// </summary>
        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            if (IsVisible)
            {
                MeteredValue meteredValue = MeteredValue;
                meteredValue?.Refresh();
                UpdateDisplay();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            MeteredValue meteredValue = MeteredValue;
            meteredValue?.Reset();
            UpdateDisplay();
            if (s_refreshTimer != null)
            {
                // Removing first means repeated Loaded events can't add the handler twice and
                // refresh twice per tick.
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
                s_refreshTimer.Tick += s_refreshTimer_Tick;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }

        /// <summary>
        /// Always detaches and reattaches only when visible, so a visible meter has exactly one
        /// handler and a hidden one none.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
                if (IsVisible)
                {
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
        }
    }
}
