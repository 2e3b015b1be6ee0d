/*
 * Draws the numeric labels and one-pixel tick lines of a vertical meter scale, colouring each by
 * whether its value lies above Target. Most dependency properties share the OnScaleChanged
 * callback, so changing any of them makes RedrawScale rebuild every label and line from scratch.
 * LeftLinesVisibility, RightLinesVisibility and TextLabelStyle have no callback and do not trigger
 * a redraw. Each value is turned into a fill by MeterTableScale.GetMeterFill for the current
 * ScaleType. GetMarkerOffset then turns that fill into a pixel distance from the bottom, which
 * becomes the bottom margin of a bottom-aligned element.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using PRIRORA.MeterSlotsLib;
using Application = System.Windows.Application;
using Path = System.IO.Path;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// A meter scale which draws text labels and line markers, coloured by whether
    /// they lie above or below a target level.
    /// </summary>
    public partial class TargetedMeterScale
    {
        /// <summary>
        /// Values strictly greater than Target use BrushOverTarget; values equal to or below it use
        /// BrushUnderTarget.
        /// </summary>
        public static readonly DependencyProperty TargetProperty = DependencyProperty.Register("Target", typeof(double), typeof(TargetedMeterScale), new PropertyMetadata(0.0, OnScaleChanged));
        public static readonly DependencyProperty BrushOverTargetProperty = DependencyProperty.Register("BrushOverTarget", typeof(Brush), typeof(TargetedMeterScale), new PropertyMetadata(Brushes.White, OnScaleChanged));
        public static readonly DependencyProperty BrushUnderTargetProperty = DependencyProperty.Register("BrushUnderTarget", typeof(Brush), typeof(TargetedMeterScale), new PropertyMetadata(Brushes.White, OnScaleChanged));
        /// <summary>
        /// Unlike most properties here, the two line visibilities have no change callback, and
        /// RedrawScale does not read them.
        /// </summary>
        public static readonly DependencyProperty LeftLinesVisibilityProperty = DependencyProperty.Register("LeftLinesVisibility", typeof(Visibility), typeof(TargetedMeterScale), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty RightLinesVisibilityProperty = DependencyProperty.Register("RightLinesVisibility", typeof(Visibility), typeof(TargetedMeterScale), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty ScaleTypeProperty = DependencyProperty.Register("ScaleType", typeof(MeterDisplayType), typeof(TargetedMeterScale), new PropertyMetadata(MeterDisplayType.LoudnessPlus9, OnScaleChanged));
        /// <summary>
        /// Subtracted from each label value before it is displayed; e.g. a value of -18 with an
        /// offset of -23 shows as 5.
        /// </summary>
        public static readonly DependencyProperty TextDisplayOffsetProperty = DependencyProperty.Register("TextDisplayOffset", typeof(double), typeof(TargetedMeterScale), new PropertyMetadata(0.0, OnScaleChanged));
        /// <summary>
        /// Arrays are compared by reference, so the scale redraws only when a new array is
        /// assigned, not when elements of the current one are changed.
        /// </summary>
        public static readonly DependencyProperty TextLabelValuesProperty = DependencyProperty.Register("TextLabelValues", typeof(double[]), typeof(TargetedMeterScale), new PropertyMetadata(null, OnScaleChanged));
        public static readonly DependencyProperty LineMarkerValuesProperty = DependencyProperty.Register("LineMarkerValues", typeof(double[]), typeof(TargetedMeterScale), new PropertyMetadata(null, OnScaleChanged));
        /// <summary>
        /// Applied to labels only when they are next rebuilt, because this property has no change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty TextLabelStyleProperty = DependencyProperty.Register("TextLabelStyle", typeof(Style), typeof(TargetedMeterScale), new PropertyMetadata(null));
        /// <summary>
        /// The pixel height that a fill of 1 maps to in GetMarkerOffset.
        /// </summary>
        public static readonly DependencyProperty MeterBarHeightProperty = DependencyProperty.Register("MeterBarHeight", typeof(double), typeof(TargetedMeterScale), new PropertyMetadata(0.0, OnScaleChanged));
        /// <summary>
        /// A fixed pixel lift added to every label and marker position, measured from the bottom of
        /// the grids.
        /// </summary>
        public static readonly DependencyProperty ExtentBelowMeterBarProperty = DependencyProperty.Register("ExtentBelowMeterBar", typeof(double), typeof(TargetedMeterScale), new PropertyMetadata(0.0, OnScaleChanged));

        public double Target
        {
            get => (double)GetValue(TargetProperty);
            set => SetValue(TargetProperty, value);
        }
        public Brush BrushOverTarget
        {
            get => (Brush)GetValue(BrushOverTargetProperty);
            set => SetValue(BrushOverTargetProperty, value);
        }
        public Brush BrushUnderTarget
        {
            get => (Brush)GetValue(BrushUnderTargetProperty);
            set => SetValue(BrushUnderTargetProperty, value);
        }
        public Visibility LeftLinesVisibility
        {
            get => (Visibility)GetValue(LeftLinesVisibilityProperty);
            set => SetValue(LeftLinesVisibilityProperty, value);
        }
        public Visibility RightLinesVisibility
        {
            get => (Visibility)GetValue(RightLinesVisibilityProperty);
            set => SetValue(RightLinesVisibilityProperty, value);
        }
        public MeterDisplayType ScaleType
        {
            get => (MeterDisplayType)GetValue(ScaleTypeProperty);
            set => SetValue(ScaleTypeProperty, value);
        }
        public double TextDisplayOffset
        {
            get => (double)GetValue(TextDisplayOffsetProperty);
            set => SetValue(TextDisplayOffsetProperty, value);
        }
        public double[] TextLabelValues
        {
            get => (double[])GetValue(TextLabelValuesProperty);
            set => SetValue(TextLabelValuesProperty, value);
        }
        public double[] LineMarkerValues
        {
            get => (double[])GetValue(LineMarkerValuesProperty);
            set => SetValue(LineMarkerValuesProperty, value);
        }
        public Style TextLabelStyle
        {
            get => (Style)GetValue(TextLabelStyleProperty);
            set => SetValue(TextLabelStyleProperty, value);
        }
        public double MeterBarHeight
        {
            get => (double) GetValue(MeterBarHeightProperty);
            set => SetValue(MeterBarHeightProperty, value);
        }
        public double ExtentBelowMeterBar
        {
            get => (double) GetValue(ExtentBelowMeterBarProperty);
            set => SetValue(ExtentBelowMeterBarProperty, value);
        }

        public TargetedMeterScale()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The property is registered only on TargetedMeterScale, so the cast holds; every callback
        /// rebuilds the whole scale, even when the change affects only one value.
        /// </summary>
        private static void OnScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TargetedMeterScale)d).RedrawScale();
        }
 
        /// <summary>
        /// Floors the scaled fill so lines land on whole pixels, then adds ExtentBelowMeterBar;
        /// e.g. fill 0.5, MeterBarHeight 201 and ExtentBelowMeterBar 4 give floor(100.5) + 4 = 104.
        /// </summary>
        private double GetMarkerOffset(double fill)
        {
            return Math.Floor(fill * MeterBarHeight) + ExtentBelowMeterBar;
        }

        private void RedrawScale()
        {
            // Every call recreates all elements, so the grids are cleared first; without this,
            // labels and lines would pile up on each property change.
            TextLabelGrid.Children.Clear();
            OverTargetMarkerGrid.Children.Clear();
            UnderTargetMarkerGrid.Children.Clear();
            // A null or empty array simply draws nothing of that kind.
            var captions = TextLabelValues;
            if (captions != null)
            {
                foreach (var caption in captions)
                {
                    var position = GetMarkerOffset(MeterTableScale.GetMeterFill(caption, ScaleType));
                    // The "0" format rounds the displayed text to a whole number, so e.g. 6.4
                    // shows as 6.
                    var tb = new TextBlock
                    {
                        Style = TextLabelStyle,
                        Foreground = caption > Target ? BrushOverTarget : BrushUnderTarget,
                        Text = (caption - TextDisplayOffset).ToString("0"),
                        VerticalAlignment = VerticalAlignment.Bottom,
                        HorizontalAlignment = HorizontalAlignment.Right
                    };
                    // Lowering the bottom margin by half the font size roughly centres the text on
                    // the marker position; e.g. position 104 with FontSize 12 gives a bottom
                    // margin of 98.
                    tb.Margin = new Thickness(0, 0, 0, position - (0.5 * tb.FontSize));
                    TextLabelGrid.Children.Add(tb);
                }
            }
            var markers = LineMarkerValues;
            if (markers != null)
            {
                foreach (double caption in markers)
                {
                    double offset = GetMarkerOffset(MeterTableScale.GetMeterFill(caption, ScaleType));
                    // Uses the same strictly-greater test as the labels, so a marker exactly at
                    // Target uses BrushUnderTarget.
                    Brush markerBrush = caption > Target ? BrushOverTarget : BrushUnderTarget;
                    // A height of 1 with a bottom margin of offset - 1 puts the line's top edge at
                    // the computed offset; e.g. offset 104 fills the pixel row between 103 and 104
                    // from the bottom.
                    var leftRect = new Rectangle
                    {
                        Height = 1,
                        Fill = markerBrush,
                        VerticalAlignment = VerticalAlignment.Bottom,
                        Margin = new Thickness(0, 0, 0, offset - 1)
                    };
                    var rightRect = new Rectangle
                    {
                        Height = 1,
                        Fill = markerBrush,
                        VerticalAlignment = VerticalAlignment.Bottom,
                        Margin = new Thickness(0, 0, 0, offset - 1)
                    };
                    // Each marker value adds one line to both grids with the same brush: the left
                    // rectangle goes to UnderTargetMarkerGrid and the right one to
                    // OverTargetMarkerGrid.
                    UnderTargetMarkerGrid.Children.Add(leftRect);
                    OverTargetMarkerGrid.Children.Add(rightRect);
                }
            }
        }
    }
}
