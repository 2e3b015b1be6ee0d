/*
 * Bundles a fader's styling and layout settings as dependency properties that a control template
 * can bind to. The only logic copies the null-mark position from the template's PART_Fader into a
 * read-only property so bindings can follow it. If the template has no PART_Fader, or that part is
 * not a Fader, NullMarkPosition stays at its default of 0.0.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    [StyleTypedProperty(Property = "FaderStyle", StyleTargetType = typeof(Fader))]
    [StyleTypedProperty(Property = "LabelsStyle", StyleTargetType = typeof(FaderLabelsView))]
    public class FaderView : ContentControl
    {
        public FaderView()
        {
        }

        /// <summary>
        /// The default style is found through Application.Current only once, during static
        /// initialization of the type. Changing the Fader resource later leaves this default
        /// unchanged.
        /// </summary>
        public static readonly DependencyProperty FaderStyleProperty = DependencyProperty.Register("FaderStyle", typeof(Style), typeof(FaderView), new PropertyMetadata(Application.Current.TryFindResource(typeof(Fader))));
        /// <summary>
        /// The key is what allows writes to a read-only property. Because it is internal, other
        /// code in this assembly can also set the value through it.
        /// </summary>
        internal static readonly DependencyPropertyKey NullMarkPositionKey = DependencyProperty.RegisterReadOnly("NullMarkPosition", typeof(double), typeof(FaderView), new PropertyMetadata(0.0));
        /// <summary>
        /// Bindings and readers use this public identifier. Calling SetValue with it instead of the
        /// key throws, because the property is read-only.
        /// </summary>
        public static readonly DependencyProperty NullMarkPositionProperty = NullMarkPositionKey.DependencyProperty;
        /// <summary>
        /// These style and brush properties default to null, so nothing is applied unless a
        /// template or a caller sets them.
        /// </summary>
        public static readonly DependencyProperty OverridingForegroundBrushProperty = DependencyProperty.Register("OverridingForegroundBrush", typeof(Brush), typeof(FaderView), new PropertyMetadata(null));
        public static readonly DependencyProperty NullMarkStyleProperty = DependencyProperty.Register("NullMarkStyle", typeof(Style), typeof(FaderView), new PropertyMetadata(null));
        public static readonly DependencyProperty VerticalNullMarkStyleProperty = DependencyProperty.Register("VerticalNullMarkStyle", typeof(Style), typeof(FaderView), new PropertyMetadata(null));
        public static readonly DependencyProperty HorizontalNullMarkStyleProperty = DependencyProperty.Register("HorizontalNullMarkStyle", typeof(Style), typeof(FaderView), new PropertyMetadata(null));
        /// <summary>
        /// A fader is vertical unless a caller sets otherwise.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(FaderView), new PropertyMetadata(Orientation.Vertical));
        public static readonly DependencyProperty LabelsStyleProperty = DependencyProperty.Register("LabelsStyle", typeof(Style), typeof(FaderView), new PropertyMetadata(null));
        public static readonly DependencyProperty ScaleLabelsProperty = DependencyProperty.Register("ScaleLabels", typeof(string), typeof(FaderView), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty ScaleForegroundProperty = DependencyProperty.Register("ScaleForeground", typeof(Brush), typeof(FaderView), new PropertyMetadata(null));
        /// <summary>
        /// default(Thickness) is zero on all four sides, so by default the scale has no margin.
        /// </summary>
        public static readonly DependencyProperty ScaleMarginProperty = DependencyProperty.Register("ScaleMargin", typeof(Thickness), typeof(FaderView), new PropertyMetadata(default(Thickness)));

        public Style FaderStyle
        {
            get => (Style)GetValue(FaderStyleProperty);
            set => SetValue(FaderStyleProperty, value);
        }

        public double NullMarkPosition
        {
            get => (double)GetValue(NullMarkPositionProperty);
            // Only the NullMarkPositionChanged handler attached in OnApplyTemplate writes this
            // value.
            private set => SetValue(NullMarkPositionKey, value);
        }

        public Brush OverridingForegroundBrush
        {
            get => (Brush)GetValue(OverridingForegroundBrushProperty);
            set => SetValue(OverridingForegroundBrushProperty, value);
        }

        public Style NullMarkStyle
        {
            get => (Style)GetValue(NullMarkStyleProperty);
            set => SetValue(NullMarkStyleProperty, value);
        }

        public Style VerticalNullMarkStyle
        {
            get => (Style)GetValue(VerticalNullMarkStyleProperty);
            set => SetValue(VerticalNullMarkStyleProperty, value);
        }

        public Style HorizontalNullMarkStyle
        {
            get => (Style)GetValue(HorizontalNullMarkStyleProperty);
            set => SetValue(HorizontalNullMarkStyleProperty, value);
        }

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public Style LabelsStyle
        {
            get => (Style)GetValue(LabelsStyleProperty);
            set => SetValue(LabelsStyleProperty, value);
        }

        public string ScaleLabels
        {
            get => (string)GetValue(ScaleLabelsProperty);
            set => SetValue(ScaleLabelsProperty, value);
        }

        public Brush ScaleForeground
        {
            get => (Brush)GetValue(ScaleForegroundProperty);
            set => SetValue(ScaleForegroundProperty, value);
        }

        public Thickness ScaleMargin
        {
            get => (Thickness)GetValue(ScaleMarginProperty);
            set => SetValue(ScaleMarginProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The type check skips the subscription if the part is missing or has a different
            // type.
            if (GetTemplateChild("PART_Fader") is Fader fader)
            {
                // The handler ignores the event arguments and reads the fader's current
                // NullMarkPosition when the event fires. Every application of a template attaches
                // one more handler to the fader that template provides.
                fader.NullMarkPositionChanged += (d, e) => NullMarkPosition = fader.NullMarkPosition;
            }
        }
    }
}
