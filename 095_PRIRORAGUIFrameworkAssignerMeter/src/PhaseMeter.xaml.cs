/*
 * Drives a phase meter control. One dispatcher timer, shared by every PhaseMeter, ticks at the
 * meter update rate. Each visible instance subscribes to it and, on each tick, reads one raw value
 * from its selected meter bar, snaps tiny values to zero, and turns the value into a marker
 * proportion and a colour. The bar is picked from SingleMeterBars by BarNum whenever that
 * collection changes, and the pick also sets the control's visibility.
 * PhaseMeterLevelProportionConverter turns a proportion and two heights into a bottom margin.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.DisplayUtils;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for PhaseMeter.xaml
    /// </summary>
    public partial class PhaseMeter : MeterView
    {
        #region Fields

        //
        // Regulates the frequency that display is refreshed
        //
        private static DispatcherTimer s_refreshTimer;

        //
        // Index of the meter bar shown by this control
        //
        private int barNum;

        //
        // Meter bar info shown by this control
        //
        SingleMeterBarInfo meterInfo;

        //
        // Current meter value
        //
        private double meterValue;

        /// <summary>
        /// Default for LevelProportion, which matches a reading of -Scale until the first update.
        /// </summary>
        private const double InitDisplayVal = 0;

        /// <summary>
        /// Readings whose magnitude is below this are treated as exactly zero, so small noise is
        /// drawn centred and black.
        /// </summary>
        private const double MinSignalLevel = 0.005;

        #endregion

        #region Construction
        public PhaseMeter()
        {
            this.InitializeComponent();
            // Selects the first entry by default. Setting BarNum does not itself re-select the
            // entry; that happens in UpdateMeterInfo when SingleMeterBars changes.
            BarNum = 0;
            IsVisibleChanged += OnVisibilityChanged;

            // The timer is static, so only the first instance creates it and enables it at once.
            // Later instances only add or remove their own Tick handlers.
            if (null == s_refreshTimer)
            {
                // Send is the highest dispatcher priority, so ticks run ahead of other queued
                // dispatcher work.
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
                {
                    Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs),
                    IsEnabled = true
                };
            }
        }
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Rewritten on every update: black for a zero reading, otherwise PositiveColour or
        /// NegativeColour by sign.
        /// </summary>
        public static readonly DependencyProperty LevelMarkerColourProperty = DependencyProperty.Register(
            "LevelMarkerColour", typeof(LedColourType), typeof(PhaseMeter), new PropertyMetadata(LedColourType.Black));

        /// <summary>
        /// Written by UpdateDisplay: 0 at -Scale, 0.5 at zero and 1 at +Scale. Readings beyond the
        /// scale give values outside 0..1.
        /// </summary>
        public static readonly DependencyProperty LevelProportionProperty = DependencyProperty.Register(
            "LevelProportion", typeof(double), typeof(PhaseMeter), new PropertyMetadata(InitDisplayVal));

        /// <summary>
        /// Full-scale magnitude of the reading; the meter spans -Scale to +Scale.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(
            "Scale", typeof(double), typeof(PhaseMeter), new PropertyMetadata(1.0));

        public static readonly DependencyProperty PositiveColourProperty = DependencyProperty.Register(
            "PositiveColour", typeof(LedColourType), typeof(PhaseMeter), new PropertyMetadata(LedColourType.Orange));

        public static readonly DependencyProperty NegativeColourProperty = DependencyProperty.Register(
            "NegativeColour", typeof(LedColourType), typeof(PhaseMeter), new PropertyMetadata(LedColourType.Red));

        public static readonly DependencyProperty PhaseMeterMarkerOpacityMaskProperty = DependencyProperty.Register(
            "PhaseMeterMarkerOpacityMask", typeof(Brush), typeof(PhaseMeter), new PropertyMetadata(null));
        #endregion

        #region DisplayBar Control handling
        //
        // To gain access to a specific meter bar info for the control
        //
        public int BarNum
        {
            get { return barNum; }
            set { barNum = value; }
        }

        //
        // Gain access to the meter bar info (warning: has a life cycle greater than display life cycle!)
        //
        public SingleMeterBarInfo MeterInfo
        {
            get { return meterInfo; }
            set { meterInfo = value; }
        }

        /// <summary>
        /// Re-selects the bar after the base class has handled a new SingleMeterBars value.
        /// </summary>
        protected override void OnSingleMeterBarsPropertyChanged()
        {
            base.OnSingleMeterBarsPropertyChanged();
            UpdateMeterInfo();
        }

        //
        // Our knobby properties!
        //
        public LedColourType LevelMarkerColour
        {
            get { return (LedColourType)GetValue(LevelMarkerColourProperty); }
            set { SetValue(LevelMarkerColourProperty, value); }
        }

        public double LevelProportion
        {
            get { return (double)GetValue(LevelProportionProperty); }
            set { SetValue(LevelProportionProperty, value); }
        }

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public LedColourType PositiveColour
        {
            get { return (LedColourType)GetValue(PositiveColourProperty); }
            set { SetValue(PositiveColourProperty, value); }
        }

        public LedColourType NegativeColour
        {
            get { return (LedColourType)GetValue(NegativeColourProperty); }
            set { SetValue(NegativeColourProperty, value); }
        }

        public Brush PhaseMeterMarkerOpacityMask
        {
            get { return (Brush)GetValue(PhaseMeterMarkerOpacityMaskProperty); }
            set { SetValue(PhaseMeterMarkerOpacityMaskProperty, value); }
        }

        #endregion

        #region Implementation

        private void UpdateMeterInfo()
        {
            // A missing collection or a BarNum outside 0..Count-1 clears MeterInfo and hides the
            // control. Hidden keeps its layout space.
            if (null == SingleMeterBars || BarNum < 0 || BarNum >= SingleMeterBars.Count)
            {
                MeterInfo = null;
                Visibility = Visibility.Hidden;
                return;
            }

            MeterInfo = SingleMeterBars[BarNum];

            // Drops the previous bar's reading so it is not shown for the new bar before the next
            // tick.
            meterValue = 0.0;

            // A null entry at a valid index collapses the control, so it takes no layout space.
            Visibility = null == MeterInfo ?
                Visibility.Collapsed : Visibility.Visible;
        }

        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            // Only a bar with exactly one meter entry is read. Otherwise meterValue keeps its last
            // value and the display is redrawn from it.
            if (null != MeterInfo && IsVisible && 1 == MeterInfo.MeterEntries.Count)
            {
                double phaseDeg = MeterSlotsLib.MeterSlots.GetRawMeterValue(MeterInfo.MeterEntries[0]);
                // A NaN reading is shown as zero.
                meterValue = double.IsNaN(phaseDeg) ? 0 : phaseDeg;

                if (Math.Abs(meterValue) < MinSignalLevel)
                {
                    meterValue = 0;
                }
            }
            UpdateDisplay();
        }

        /// <summary>
        /// LevelProportion is (value + Scale) / (2 * Scale). With Scale 1, a reading of 0.5 gives
        /// 1.5 / 2 = 0.75, and -1 gives 0.
        /// </summary>
        private void UpdateDisplay()
        {
            // Set position of phase level marker.
            LevelProportion = (meterValue + Scale) / (2 * Scale);

            // Set colors.
            if (meterValue.Equals(0))
            {
                LevelMarkerColour = LedColourType.Black;
            }
            else
            {
                LevelMarkerColour = (meterValue > 0 ? PositiveColour : NegativeColour);
            }
        }

        /// <summary>
        /// Subscribes to the shared timer while visible and unsubscribes when hidden. Hidden meters
        /// stop reading values and are no longer referenced by the static timer's Tick event.
        /// </summary>
        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // In design mode this takes the unsubscribe branch, so the designer never receives
            // ticks.
            if (IsVisible && !DesignerProperties.GetIsInDesignMode(this))
            {
                // Clears any stale reading and draws the centred black marker before the first
                // tick.
                meterValue = 0.0;
                UpdateDisplay();
                if (null != s_refreshTimer) { s_refreshTimer.Tick += s_refreshTimer_Tick; }
            }
            else
            {
                if (null != s_refreshTimer) { s_refreshTimer.Tick -= s_refreshTimer_Tick; }
            }
        }
        #endregion
    }

    /// <summary>
    /// Calculates the transform for determining the level of the phase notch on the phase meter.
    /// </summary>
    public class PhaseMeterLevelProportionConverter : IMultiValueConverter
    {
        public PhaseMeterLevelProportionConverter() { }

        /// <summary>
        /// Shared instance; the public constructor still allows separate instances.
        /// </summary>
        public static PhaseMeterLevelProportionConverter Instance { get { return s_instance; } }
        static readonly PhaseMeterLevelProportionConverter s_instance = new PhaseMeterLevelProportionConverter();

        /// <summary>
        /// Expects progress, control height and rectangle height, in that order. It returns a
        /// Thickness whose bottom margin is progress times the free travel (control height minus
        /// rectangle height).
        /// </summary>
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            if (null == values)
            {
                // A null array throws. An array of the wrong length, or one holding non-double
                // items, yields a zero margin instead.
                throw new ArgumentNullException("values");
            }

            if (values.Length == 3 && values[0] is double && values[1] is double && values[2] is double)
            {
                double progress = (double)values[0];
                double controlHeight = (double)values[1];
                double rectangleHeight = (double)values[2];
                double distance = controlHeight - rectangleHeight;

                // Progress is clamped to 0..1: below 0 gives a zero margin, and above 1 gives the
                // full travel.
                if (progress < 0)
                {
                    return new Thickness(0.0);
                }
                else if (progress > 1)
                {
                    return new Thickness(0.0, 0.0, 0.0, distance);
                }
                else
                {
                    // Example: a control height of 100, a rectangle height of 10 and progress 0.75
                    // give a travel of 90 and a bottom margin of 67.5.
                    return new Thickness(0.0, 0.0, 0.0, distance * progress);
                }
            }
            else
            {
                return new Thickness(0.0);
            }
        }

        /// <summary>
        /// Only one-way conversion is supported.
        /// </summary>
        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


}
