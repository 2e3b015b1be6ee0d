/*
 * Drives four LED intensities from one metered value. A single static timer, created once for all
 * instances, ticks every 40 ms. Each visible, loaded meter subscribes its Refresh handler, which
 * refreshes the metered value and recomputes the LEDs. Derived classes only decide how many LEDs a
 * value should light. This class turns that count into intensities that jump up at once and fall
 * back gradually, and it clears them whenever metering is off or the meter is hidden.
 */
using PRIRORA.MeterSlotsLib;
using System;
using System.Windows;
using System.Windows.Threading;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public abstract class BlitzerLedMeter : MeterView
    {
        /// <summary>
        /// Shared by every instance and started in the static constructor. As a DispatcherTimer, it
        /// raises Tick on the dispatcher of the thread that created it.
        /// </summary>
        private static readonly DispatcherTimer s_refreshTimer;
        public static readonly DependencyProperty Led1IntensityProperty;
        public static readonly DependencyProperty Led2IntensityProperty;
        public static readonly DependencyProperty Led3IntensityProperty;
        public static readonly DependencyProperty Led4IntensityProperty;

        private const double UpdateMs = 40.0;

        private const double ReleaseTimeMs = 100.0;

        /// <summary>
        /// The fraction of the gap closed on each falling tick: 1 − e^(−40/100) ≈ 0.33. This gives
        /// an exponential release with a 100 ms time constant at the 40 ms tick.
        /// </summary>
        private static readonly double s_releaseAlpha = 1.0 - Math.Exp(
            -UpdateMs / ReleaseTimeMs);

        protected const int NumLeds = 4;

        static BlitzerLedMeter()
        {
            Led1IntensityProperty = DependencyProperty.Register("Led1Intensity", typeof(double), typeof(BlitzerLedMeter), new PropertyMetadata(0.0));
            Led2IntensityProperty = DependencyProperty.Register("Led2Intensity", typeof(double), typeof(BlitzerLedMeter), new PropertyMetadata(0.0));
            Led3IntensityProperty = DependencyProperty.Register("Led3Intensity", typeof(double), typeof(BlitzerLedMeter), new PropertyMetadata(0.0));
            Led4IntensityProperty = DependencyProperty.Register("Led4Intensity", typeof(double), typeof(BlitzerLedMeter), new PropertyMetadata(0.0));
            s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
            {
                Interval = TimeSpan.FromMilliseconds(UpdateMs),
                IsEnabled = true
            };
        }

        private double m_intensity;

        private readonly MeteredValue m_meteredValue;

        // ReSharper disable once VirtualMemberNeverOverridden.Local
        protected abstract int GetNumLedsToLight(double value);

        /// <summary>
        /// The metered value is stored before UpdateMeteredValue runs, because that call resets it
        /// and then calls Update, which reads it.
        /// </summary>
        protected BlitzerLedMeter(MeteredValue meteredValue)
        {
            m_meteredValue = meteredValue;

            Led1Intensity = 0;
            Led2Intensity = 0;
            Led3Intensity = 0;
            Led4Intensity = 0;

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            IsVisibleChanged += OnIsVisibleChanged;
            UpdateMeteredValue();
        }

        public double Led1Intensity
        {
            get => (double)GetValue(Led1IntensityProperty);
            set => SetValue(Led1IntensityProperty, value);
        }

        public double Led2Intensity
        {
            get => (double)GetValue(Led2IntensityProperty);
            set => SetValue(Led2IntensityProperty, value);
        }

        public double Led3Intensity
        {
            get => (double)GetValue(Led3IntensityProperty);
            set => SetValue(Led3IntensityProperty, value);
        }

        public double Led4Intensity
        {
            get => (double)GetValue(Led4IntensityProperty);
            set => SetValue(Led4IntensityProperty, value);
        }

        protected override void OnSingleMeterBarsPropertyChanged()
        {
            UpdateMeteredValue();
        }

        private void UpdateMeteredValue()
        {
            // Only the first bar description is metered; a null or empty list leaves MeterInfo
            // null.
            m_meteredValue.MeterInfo = SingleMeterBars?.Count >= 1 ? SingleMeterBars[0] : null;
            m_meteredValue.Reset();

            Update();
        }

        private void Update()
        {
            if (!MeterIn)
            {
                ClearLeds();
                return;
            }
            // The LED count is held as a double so that the release can pass through fractional
            // levels.
            double value = GetNumLedsToLight(m_meteredValue.Value);
            // The attack is instant: a higher count replaces the intensity outright.
            if (value > m_intensity)
            {
                m_intensity = value;
            }
            else
            {
                // Otherwise the intensity moves about a third of the way toward the target on each
                // tick. From 4 toward a target of 0 it falls to about 2.68, then 1.80, then 1.20,
                // and is snapped to 0 once below 0.001 so it does not decay forever.
                m_intensity += (value - m_intensity) * s_releaseAlpha;
                if (m_intensity < 0.001)
                {
                    m_intensity = 0;
                }
            }
            // Splits the intensity across the LEDs, each taking the part above its index. An
            // intensity of 2.68 lights LEDs 1 and 2 fully, LED 3 at 0.68 and LED 4 at 0.
            Led1Intensity = m_intensity >= 1 ? 1 : m_intensity;
            Led2Intensity = m_intensity >= 2 ? 1 : Math.Max(0, m_intensity - 1);
            Led3Intensity = m_intensity >= 3 ? 1 : Math.Max(0, m_intensity - 2);
            Led4Intensity = m_intensity >= 4 ? 1 : Math.Max(0, m_intensity - 3);
        }

        private void ClearLeds()
        {
            m_intensity = 0;
            Led1Intensity = 0;
            Led2Intensity = 0;
            Led3Intensity = 0;
            Led4Intensity = 0;
        }

        private void Refresh(object sender, EventArgs e)
        {
            // The timer keeps ticking for every subscriber, so this check skips the work for a
            // hidden meter as a second guard alongside unsubscribing.
            if (IsVisible)
            {
                m_meteredValue.Refresh();
                Update();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_meteredValue.Reset();
            ClearLeds();
            // Removing the handler before adding it keeps at most one subscription if Loaded fires
            // again without an Unloaded in between.
            s_refreshTimer.Tick -= Refresh;
            s_refreshTimer.Tick += Refresh;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            s_refreshTimer.Tick -= Refresh;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing first means a visibility toggle never leaves two handlers attached.
            // Hiding also zeroes the LEDs, so they do not reappear at stale levels.
            s_refreshTimer.Tick -= Refresh;
            if (IsVisible)
            {
                s_refreshTimer.Tick += Refresh;
            }
            else
            {
                ClearLeds();
            }
        }
    }
}
