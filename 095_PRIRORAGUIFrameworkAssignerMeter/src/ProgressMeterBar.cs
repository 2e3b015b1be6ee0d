using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for a progress bar meter that uses meter slots to display the progress in a meter bar.
    /// </summary>
    public class ProgressMeterBar : MeterBarControl
    {
        #region Fields

        // Regulates the frequency that display is refreshed.
        private static DispatcherTimer s_refreshTimer;

        // Meter display type used for the metered progress.
        protected const MeterDisplayType DisplayType = MeterDisplayType.BlitsProgressBar;

        /// <summary>
        /// Default zero display time for the metered progress.
        /// </summary>
        private const double DefaultDisplayMilliseconds = 0;

        private double progressOutput;

        // Timestamp used to reduce load from frequent updates.
        private long progressTimestamp;

        // Distance between middle of pin and left side.
        private const double PosOffset = 4;

        private MeteredProgressLevel meteredProgress;

        #endregion

        #region Construction

        public ProgressMeterBar()
        {
            MeteredProgress = new MeteredProgressLevel(0.0);
            MeteredProgress.DisplayType = DisplayType;

            // One shared timer serves every instance; each instance adds its own Tick handler on
            // load or show and removes it on unload or hide.
            if (null == s_refreshTimer)
            {
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send);
                s_refreshTimer.Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs);
                s_refreshTimer.IsEnabled = true;
            }

            Loaded += OnLoad;
            Unloaded += OnUnload;
            IsVisibleChanged += OnIsVisibleChanged;
        }

        #endregion

        #region Configuration Properties

        public static readonly DependencyProperty SingleMeterBarsProperty =
            DependencyProperty.Register("SingleMeterBars", typeof(System.Collections.Generic.List<SingleMeterBarInfo>),
                typeof(ProgressMeterBar), new PropertyMetadata(delegate(DependencyObject sender, DependencyPropertyChangedEventArgs eventData)
                    { ((ProgressMeterBar)sender).UpdateMeterInfo(); }));

        public static readonly DependencyProperty ProgressPosLeftProperty = DependencyProperty.Register(
            "ProgressPosLeft", typeof(double), typeof(ProgressMeterBar), new PropertyMetadata(0.0));

        private MeteredProgressLevel MeteredProgress
        {
            get { return meteredProgress; }
            set { meteredProgress = value; }
        }

        //
        // Update current meter name and value.
        //
        private void UpdateMeterInfo()
        {
            // With no bars the control hides. Only the first bar in the list is used.
            if (null == SingleMeterBars || SingleMeterBars.Count == 0)
            {
                Visibility = Visibility.Hidden;
                return;
            }

            MeteredProgress.MeterInfo = SingleMeterBars[0];
            MeteredProgress.Refresh();

            // A zero timestamp forces UpdateMarker to write the position even if the width is
            // unchanged.
            progressTimestamp = 0;
            UpdateMarker();

            Visibility = Visibility.Visible;
        }


        //
        // Configuration of our indicator metering
        //
        public System.Collections.Generic.List<SingleMeterBarInfo> SingleMeterBars
        {
            get { return (System.Collections.Generic.List<SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty); }
            set { SetValue(SingleMeterBarsProperty, value); }
        }


        public double ProgressPosLeft
        {
            get { return (double)GetValue(ProgressPosLeftProperty); }
            set { SetValue(ProgressPosLeftProperty, value); }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Width changes move the pin even when progress is unchanged.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateMarker();
        }

        //
        // Called on each timer tick to refresh the progress indicator.
        //
        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            MeteredProgress.Refresh();
            UpdateMarker();
        }

        //
        // Encapsulates the logic for updating the progress metering (that is making use of PRIRORA bargraph display
        // types that are already converted from engineering units, to meter-bar range).
        //
        private void UpdateMarker()
        {
            double progress = MeteredProgress.Progress;

            double controlwidth = ActualWidth;

            // Clamps to 0..width−1 and rounds up to whole pixels, so small progress changes do not
            // cause a redraw. For example, a width of 200 and progress 0.503 give ceil(100.6) =
            // 101.
            double barwidth = Math.Ceiling(Math.Max(Math.Min(progress * controlwidth, controlwidth - 1.0), 0.0));

            bool updateneeded = false;

            if (barwidth != progressOutput)
            {
                progressOutput = barwidth;
                updateneeded = true;
            }

            // Check if either we need to update the progress in any case, or if it has been a while since last update.
            if (updateneeded || Stopwatch.GetTimestamp() - progressTimestamp > Stopwatch.Frequency * 0.2)
            {
                progressTimestamp = Stopwatch.GetTimestamp();
                ProgressPosLeft = progressOutput - PosOffset;
            }
        }

        protected virtual void OnLoad(object sender, RoutedEventArgs e)
        {
            // A control that loads while hidden subscribes later through OnIsVisibleChanged.
            if (IsVisible)
            {
                MeteredProgress.Refresh();
                UpdateMarker();

                if (null != s_refreshTimer) { s_refreshTimer.Tick -= s_refreshTimer_Tick; s_refreshTimer.Tick += s_refreshTimer_Tick; }
            }
        }

        private void OnUnload(object sender, RoutedEventArgs e)
        {
            if (null != s_refreshTimer) { s_refreshTimer.Tick -= s_refreshTimer_Tick; }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Becoming visible can follow OnLoad's subscription, so any handler already added is
            // removed before adding it again.
            if (IsVisible)
            {
                MeteredProgress.Refresh();
                UpdateMarker();

                if (null != s_refreshTimer) { s_refreshTimer.Tick -= s_refreshTimer_Tick; s_refreshTimer.Tick += s_refreshTimer_Tick; }
            }
            else
            {
                if (null != s_refreshTimer) { s_refreshTimer.Tick -= s_refreshTimer_Tick; }
            }
        }

        #endregion

    }
}
