/*
 * Sizes the bars of a broadcast signal meter and keeps a bindable copy of its bar list.
 * UpdateBarWidth derives BarWidth and BarLabelsVisible from StandardBarWidth,
 * NumBarsForBarWidthCalculation, MaxWidth and a per-bar border width. That border width is read
 * once, in the constructor, from the MeterBarBorderThickness resource. UpdateBarWidth runs when
 * StandardBarWidth or the bar count changes and on every render size change. When the inherited
 * bar list changes, its entries are copied into SingleMeterBarsCollection, which is created the
 * first time it is needed. The remaining dependency properties have no change callbacks, so
 * setting them runs no code here.
 */
using System;
using System.Windows;
using PRIRORA.DisplayUtils;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for BroadcastSignalMeter.xaml
    /// </summary>
    public partial class BroadcastSignalMeter
    {
        #region Standard Bar Width
        /// <summary>
        /// The bar width, that will be applied if enough space is available to accomodate all bars without label truncation.
        /// </summary>
        public static readonly DependencyProperty StandardBarWidthProperty =
            DependencyProperty.Register(nameof(StandardBarWidth),
                                        typeof(double),
                                        typeof(BroadcastSignalMeter),
                                        new PropertyMetadata(DefaultStandardBarWidth, 
                                                             (d, e) => ((BroadcastSignalMeter)d).UpdateBarWidth()));

        /// <summary>
        /// The minimum bar width, beginning at which bar labels will be displayed.
        /// </summary>
        private double MinBarWidthForLabelDisplay => StandardBarWidth;

        /// <summary>
        /// Width each bar gets when at least MinBarsForStandardWidth bars are counted. It is also
        /// the label threshold, so lowering it lets narrower bars keep their labels. Setting it
        /// reruns UpdateBarWidth through the registered callback.
        /// </summary>
        public double StandardBarWidth
        {
            get => (double)GetValue(StandardBarWidthProperty);
            set => SetValue(StandardBarWidthProperty, value);
        }
        #endregion Standard Bar Width

        /// <summary>
        /// Combined left and right border thickness of one bar, subtracted from each bar's share of
        /// MaxWidth. It is fixed at construction, so a later change to the resource is not picked
        /// up.
        /// </summary>
        private readonly double meterBarBorderWidth;
        /// <summary>
        /// Width the interpolation in UpdateBarWidth reaches when exactly one bar is counted.
        /// </summary>
        private const double MaxBarWidth = 21.0;

        /// <summary>
        /// Default for both StandardBarWidth and BarWidth, so BarWidth equals the standard width
        /// before UpdateBarWidth first runs.
        /// </summary>
        private const double DefaultStandardBarWidth = 7.0;
        /// <summary>
        /// Bar count from which the standard width is used unchanged; one or two bars are widened
        /// toward MaxBarWidth.
        /// </summary>
        private const int MinBarsForStandardWidth = 3;

        public BroadcastSignalMeter()
        {
            InitializeComponent();

            // Only a resource of type Thickness is accepted; a missing resource, or one of another
            // type, takes the else branch.
            if (TryFindResource("MeterBarBorderThickness") is Thickness meterBarBorderThickness)
                meterBarBorderWidth = meterBarBorderThickness.Left + meterBarBorderThickness.Right;
            else
            {
                // A zero border keeps the width calculation usable, and the assertion below
                // reports the missing resource.
                meterBarBorderWidth = 0.0;
                PriroraAssert.Assert(false, "BroadcastSignalMeter.xaml.cs c'tor failed to find resource for \"MeterBarBorderThickness\"");
            }
        }


        /// <summary>
        /// A collection that can be bound to the ItemsControl's ItemSource.
        /// </summary>
        public static readonly DependencyProperty SingleMeterBarsCollectionProperty =
            DependencyProperty.Register(nameof(SingleMeterBarsCollection),
                                        typeof(RangeEnabledObservableCollection<MeterFormatConverter.SingleMeterBarInfo>),
                                        typeof(BroadcastSignalMeter),
                                        new PropertyMetadata(default(RangeEnabledObservableCollection<MeterFormatConverter.SingleMeterBarInfo>)));
        /// <summary>
        /// Stays null until the bar list first changes to a non-null value. After that, the same
        /// instance is reused and refilled, so anything bound to it keeps the same collection
        /// object.
        /// </summary>
        public RangeEnabledObservableCollection<MeterFormatConverter.SingleMeterBarInfo> SingleMeterBarsCollection
        {
            get => (RangeEnabledObservableCollection<MeterFormatConverter.SingleMeterBarInfo>)GetValue(SingleMeterBarsCollectionProperty);
            set => SetValue(SingleMeterBarsCollectionProperty, value);
        }


        /// <summary>
        /// This property and the next five register no change callback, so setting any of them runs
        /// no code in this class.
        /// </summary>
        public static readonly DependencyProperty LargeScaleProperty =
            DependencyProperty.Register(nameof(LargeScale),
                                        typeof(bool),
                                        typeof(BroadcastSignalMeter),
                                        new UIPropertyMetadata(default(bool)));
        public bool LargeScale
        {
            get => (bool)GetValue(LargeScaleProperty);
            set => SetValue(LargeScaleProperty, value);
        }

        public static readonly DependencyProperty PeakHoldVisibilityProperty =
            DependencyProperty.Register(nameof(PeakHoldVisibility),
                                        typeof(Visibility),
                                        typeof(BroadcastSignalMeter),
                                        new UIPropertyMetadata(Visibility.Visible));
        public Visibility PeakHoldVisibility
        {
            get => (Visibility)GetValue(PeakHoldVisibilityProperty);
            set => SetValue(PeakHoldVisibilityProperty, value);
        }

        public static readonly DependencyProperty LazyUpdateProperty =
            DependencyProperty.Register(nameof(LazyUpdate),
                                        typeof(bool),
                                        typeof(BroadcastSignalMeter),
                                        new UIPropertyMetadata(default(bool)));
        public bool LazyUpdate
        {
            get => (bool)GetValue(LazyUpdateProperty);
            set => SetValue(LazyUpdateProperty, value);
        }

        public static readonly DependencyProperty ShowOverloadProperty =
            DependencyProperty.Register(nameof(ShowOverload), 
                                        typeof(bool), 
                                        typeof(BroadcastSignalMeter),
                                        new PropertyMetadata(default(bool)));
        public bool ShowOverload
        {
            get => (bool)GetValue(ShowOverloadProperty);
            set => SetValue(ShowOverloadProperty, value);
        }

        public static readonly DependencyProperty ShowOfflineIoIndicationProperty =
            DependencyProperty.Register(nameof(ShowOfflineIoIndication),
                                        typeof(bool),
                                        typeof(BroadcastSignalMeter),
                                        new PropertyMetadata(default(bool)));
        public bool ShowOfflineIoIndication
        {
            get => (bool)GetValue(ShowOfflineIoIndicationProperty);
            set => SetValue(ShowOfflineIoIndicationProperty, value);
        }

        public static readonly DependencyProperty OfflineIoIndicationProperty =
            DependencyProperty.Register(nameof(OfflineIoIndication),
                                        typeof(bool),
                                        typeof(BroadcastSignalMeter),
                                        new PropertyMetadata(default(bool)));
        public bool OfflineIoIndication
        {
            get => (bool)GetValue(OfflineIoIndicationProperty);
            set => SetValue(OfflineIoIndicationProperty, value);
        }

        // this property is the bar width which is automagically set depending on the available space
        public static readonly DependencyProperty BarWidthProperty =
            DependencyProperty.Register(nameof(BarWidth),
                                        typeof(double),
                                        typeof(BroadcastSignalMeter),
                                        new PropertyMetadata(DefaultStandardBarWidth));
        /// <summary>
        /// Written by UpdateBarWidth; a value set from outside holds only until the next
        /// recalculation overwrites it.
        /// </summary>
        public double BarWidth
        {
            get => (double)GetValue(BarWidthProperty);
            set => SetValue(BarWidthProperty, value);
        }

        // this property evaluates to true if the bar width is wide enough to display the bar labels without text truncation
        public static readonly DependencyProperty BarLabelsVisisbleProperty =
            DependencyProperty.Register(nameof(BarLabelsVisible),
                                        typeof(bool),
                                        typeof(BroadcastSignalMeter),
                                        new PropertyMetadata(true));
        /// <summary>
        /// True while the final BarWidth is at least StandardBarWidth; only UpdateBarWidth writes
        /// it, through the private setter.
        /// </summary>
        public bool BarLabelsVisible
        {
            get => (bool)GetValue(BarLabelsVisisbleProperty);
            private set => SetValue(BarLabelsVisisbleProperty, value);
        }

        public static readonly DependencyProperty NumBarsForBarWidthCalculationProperty =
            DependencyProperty.Register(nameof(NumBarsForBarWidthCalculation),
                                        typeof(int),
                                        typeof(BroadcastSignalMeter),
                                        new UIPropertyMetadata(default(int), (d, e) => ((BroadcastSignalMeter)d).OnNumBarsForBarWidthCalculationChanged()));
        /// <summary>
        /// Number of bars the width calculation shares space among. A value of zero or less skips
        /// the interpolation and keeps the standard width.
        /// </summary>
        public int NumBarsForBarWidthCalculation
        {
            get => (int)GetValue(NumBarsForBarWidthCalculationProperty);
            set => SetValue(NumBarsForBarWidthCalculationProperty, value);
        }


        /// <summary>
        /// Recomputes bar widths after every size change of the control, once the base handling has
        /// run.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateBarWidth();
        }

        /// <summary>
        /// Picks a width from the bar count, caps it so all bars plus their borders fit in
        /// MaxWidth, then derives label visibility from the result. Example with StandardBarWidth
        /// 7: one bar gives 7 * 3^1 = 21, two bars give 7 * 3^0.5 ≈ 12.12, and three or more bars
        /// give 7.
        /// </summary>
        private void UpdateBarWidth()
        {
            double newBarWidth = StandardBarWidth;
            int numBars = NumBarsForBarWidthCalculation;
            if (numBars > 0)
            {
                // The exponent is 1 for one bar and 0.5 for two, so the widths step evenly on a
                // log scale from MaxBarWidth down to the standard width, which corresponds to an
                // exponent of 0 at three bars.
                if (numBars < MinBarsForStandardWidth)
                {
                    // apply interpolation to use max. bar width
                    newBarWidth = StandardBarWidth * Math.Pow(MaxBarWidth / StandardBarWidth,
                                                              (MinBarsForStandardWidth - numBars) / 2.0);
                }
                else // numBars >= MinBarsForStandardWidth
                {
                    newBarWidth = StandardBarWidth;
                }
            }

            // With no MaxWidth set, the computed width is used as is. Otherwise, each bar's share
            // of MaxWidth, minus its border and rounded down, caps it.
            if (!double.IsInfinity(MaxWidth))
            {
                // Example: MaxWidth 20, four bars and a border of 2 give Floor(5 - 2) = 3, so
                // BarWidth becomes 3 and labels are hidden. With zero bars and a positive MaxWidth
                // the quotient is infinite, and the cap has no effect.
                double maxBarWidth = Math.Floor(MaxWidth / numBars - MeterBarBorderWidth);
                newBarWidth = Math.Min(newBarWidth, maxBarWidth);
            }

            BarWidth = newBarWidth;
            // Compared against the final, possibly capped width, so labels disappear exactly when
            // lack of space forces bars below the standard width.
            BarLabelsVisible = newBarWidth >= MinBarWidthForLabelDisplay;
        }

        private double MeterBarBorderWidth => meterBarBorderWidth;


        /// <summary>
        /// Keeps SingleMeterBarsCollection in step with the inherited SingleMeterBars list. A null
        /// list leaves the collection and its current contents untouched.
        /// </summary>
        protected override void OnSingleMeterBarsPropertyChanged()
        {
            base.OnSingleMeterBarsPropertyChanged();
            if (SingleMeterBars != null)
            {
                if (SingleMeterBarsCollection == null)
                {
                    SingleMeterBarsCollection = new RangeEnabledObservableCollection<MeterFormatConverter.SingleMeterBarInfo>();
                }
                // Refills the existing instance rather than assigning a new one, so bindings to
                // the collection see the new entries.
                SingleMeterBarsCollection.ClearAndAddRange(SingleMeterBars);
            }
        }

        /// <summary>
        /// Callback for NumBarsForBarWidthCalculation, so a bar count change takes effect
        /// immediately instead of waiting for the next resize.
        /// </summary>
        private void OnNumBarsForBarWidthCalculationChanged()
        {
            UpdateBarWidth();
        }
    }
}
