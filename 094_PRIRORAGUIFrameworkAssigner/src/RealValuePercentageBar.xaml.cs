/*
 * Draws a bar whose inner length follows where InputValue lies between MinValue and MaxValue. One
 * static handler runs when any of the three value properties changes and on every size change. It
 * first works out PercentageValue from the values, then InnerBarLength from that percentage and
 * either the width or the height, as Orientation chooses. PercentageValue and InnerBarLength are
 * outputs that bindings can read. InnerBarLength has a private setter, while PercentageValue can
 * also be set from outside but is overwritten at the next recomputation.
 */
namespace PRIRORA.GUIFramework.Assigner
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for RealValuePercentageBar.xaml
    /// </summary>
    public partial class RealValuePercentageBar
    {
        /// <summary>
        /// InputValue, MinValue, MaxValue and the control's size recompute the bar; changing
        /// Orientation does not recompute the bar until one of these changes.
        /// </summary>
        internal static readonly DependencyProperty InputValueProperty = DependencyProperty.Register("InputValue", typeof (double), typeof (RealValuePercentageBar), new PropertyMetadata(0.0, InputValueChangedHandler));
        internal static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof (double), typeof (RealValuePercentageBar), new PropertyMetadata(0.0, InputValueChangedHandler));
        internal static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof (double), typeof (RealValuePercentageBar), new PropertyMetadata(0.0, InputValueChangedHandler));
        /// <summary>
        /// PercentageValue has no change callback, so setting it directly does not change
        /// InnerBarLength.
        /// </summary>
        internal static readonly DependencyProperty PercentageValueProperty = DependencyProperty.Register("PercentageValue", typeof (double), typeof (RealValuePercentageBar), new PropertyMetadata(0.0));

        internal static readonly DependencyProperty InnerBarLengthProperty = DependencyProperty.Register("InnerBarLength", typeof (double), typeof (RealValuePercentageBar), new PropertyMetadata(0.0));

        /// <summary>
        /// Orientation only chooses whether ActualWidth or ActualHeight is the full length used in
        /// the calculation.
        /// </summary>
        internal static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof (Orientation), typeof (RealValuePercentageBar), new PropertyMetadata(Orientation.Horizontal));

        public RealValuePercentageBar()
        {
            InitializeComponent();
            // Size changes reuse the property-change handler with empty event arguments, which
            // works because the handler ignores its arguments and reads every value from the
            // control.
            SizeChanged += (sender, e) => InputValueChangedHandler(this, new DependencyPropertyChangedEventArgs());
        }

        public double InputValue
        {
            get { return (double) GetValue(InputValueProperty); }
            set { SetValue(InputValueProperty, value); }
        }

        public double MinValue
        {
            get { return (double) GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double) GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public double PercentageValue
        {
            get { return (double) GetValue(PercentageValueProperty); }
            set { SetValue(PercentageValueProperty, value); }
        }

        public double InnerBarLength
        {
            get { return (double) GetValue(InnerBarLengthProperty); }
            private set { SetValue(InnerBarLengthProperty, value); }
        }

        public Orientation Orientation
        {
            get { return (Orientation) GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// The cast assumes the callback is only registered for this type's properties, which holds
        /// for the three registrations above and the size-change call in the constructor.
        /// </summary>
        private static void InputValueChangedHandler(DependencyObject dependencyObject,
                                                     DependencyPropertyChangedEventArgs args)
        {
            var control = (RealValuePercentageBar) dependencyObject;
            var range = control.MaxValue - control.MinValue;
            // The percentage divides the offset from MinValue by the range, e.g. input 5
            // with range 0 to 10 gives 50.
            control.PercentageValue = (control.InputValue - control.MinValue)/range*100;
            // Uses the rendered size, which is zero before layout; the bar is recomputed when the
            // size changes.
            var fullLength = control.Orientation == Orientation.Horizontal ? control.ActualWidth : control.ActualHeight;
            // For example, a horizontal bar 200 wide at 50 percent gives 200/100*50 = 100. Values
            // outside MinValue to MaxValue are not clamped, so input 15 with a range of 0 to 10
            // gives 150 percent and an inner length of 300.
            control.InnerBarLength = fullLength/100d*control.PercentageValue;
        }
    }
}
