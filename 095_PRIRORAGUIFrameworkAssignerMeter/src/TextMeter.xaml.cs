/*
 * Shows a metered value as text and colours it by where the value falls against an optional target
 * range. The base's refresh timer and property callbacks call the overridden UpdateDisplay. It
 * lets the base write the value text, then classifies the value as under, on or over target. A
 * change in that classification is stored in _previousMessage and triggers SearchFile, which picks
 * CurrentValueTextBrush from the under, over and default brushes. Changing a brush reruns that
 * choice, and changing the label position moves the value and label text blocks within their grid.
 */
using PRIRORA.MeterSlotsLib;
using PRIRORA.UIFramework.Assigner;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    ///     Interaction logic for TextMeter.xaml
    /// </summary>
    public partial class TextMeter : TextMeterView
    {
        //Enumerator to store pevious SlotMeterView Target Relation
        enum SlotMeterView_ValRelToTarg
        {
            Under,
            OnTarget,
            Over
        }

        //New variable of enumerated type to store Target relation
        private SlotMeterView_ValRelToTarg? _previousMessage = null;
        public static readonly DependencyProperty MeterBorderThicknessProperty =
            DependencyProperty.Register("MeterBorderThickness", typeof(Thickness), typeof(TextMeter),
                new PropertyMetadata(new Thickness(1)));

        /// <summary>
        ///     Text Label Position property
        /// </summary>
        public static readonly DependencyProperty LabelTextPositionProperty =
            DependencyProperty.Register("LabelTextPosition", typeof(LabelPosition), typeof(TextMeter),
                new PropertyMetadata(LabelPosition.Bottom, (o, args) => ((TextMeter)o).BuildFile()));


        /// <summary>
        /// Changing Offset copies it into the MeteredValue before redrawing, so the adjusted value
        /// is what UpdateDisplay reads and classifies.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset", typeof(double), typeof(TextMeter), new PropertyMetadata(0.0, (o, args) =>
        {
            var meter = (TextMeter)o;
            meter.MeteredValue.Offset = meter.Offset;
            meter.UpdateDisplay();
        }));

        /// <summary>
        /// A range change reclassifies the current value at once instead of waiting for the next
        /// timer tick.
        /// </summary>
        public static readonly DependencyProperty TargetRangeProperty = DependencyProperty.Register("TargetRange", typeof(double[]), typeof(TextMeter), new PropertyMetadata(null, (o, args) => ((TextMeter)o).UpdateDisplay()));

        /// <summary>
        /// Brush changes rerun SearchFile against the stored classification without recomputing it.
        /// </summary>
        public static readonly DependencyProperty OverTargetBrushProperty =DependencyProperty.Register("OverTargetBrush", typeof(SolidColorBrush), typeof(TextMeter),new PropertyMetadata(null, (o, args) => { ((TextMeter)o).SearchFile(); }));

        public static readonly DependencyProperty UnderTargetBrushProperty = DependencyProperty.Register("UnderTargetBrush", typeof(SolidColorBrush), typeof(TextMeter), new PropertyMetadata(null, (o, args) => { ((TextMeter)o).SearchFile(); }));

        /// <summary>
        /// Defaults to Transparent. It is the fallback for every state whose own brush is null.
        /// </summary>
        public static readonly DependencyProperty DefaultValueTextBrushProperty =DependencyProperty.Register("DefaultValueTextBrush", typeof(SolidColorBrush),typeof(TextMeter), new PropertyMetadata(Brushes.Transparent,(o, args) => { ((TextMeter)o).SearchFile(); }));

        public static readonly DependencyProperty CurrentValueTextBrushProperty = DependencyProperty.Register("CurrentValueTextBrush", typeof(SolidColorBrush), typeof(TextMeter), new PropertyMetadata(Brushes.Transparent));

        /// <summary>
        ///     Constructor for class TextMeter.
        /// </summary>
        public TextMeter(MeteredValue meteredValue)
        {
            // Assigning MeteredValue runs the base class's callback, which links it to its meter
            // slot, resets it and calls UpdateDisplay.
            MeteredValue = meteredValue;
            // Offset is still at its default of 0 during construction, so the MeteredValue starts
            // with a zero offset. Later changes arrive through the Offset callback.
            MeteredValue.Offset = Offset;

            // With no classification yet, this sets CurrentValueTextBrush to DefaultValueTextBrush
            // before the XAML loads.
            SearchFile(); //Need this to initialise colours
            InitializeComponent();
        }

        /// <summary>
        /// Default setup: a value equal to -140 counts as no reading, with Max conversion and
        /// Average combination as MeteredValue defines them.
        /// </summary>
        public TextMeter() : this(new MeteredValue
            {
                NullValue = -140,
                ConversionMethod = MeteredValue.SlotValueConversionMethod.Max,
                CombinationMethod = MeteredValue.MultiSlotCombinationMethod.Average
            })
        { }

        /// <summary>
        ///     Meter border thickness property
        /// </summary>
        public Thickness MeterBorderThickness
        {
            get => (Thickness)GetValue(MeterBorderThicknessProperty);
            set => SetValue(MeterBorderThicknessProperty, value);
        }

        public LabelPosition LabelTextPosition
        {
            get => (LabelPosition)GetValue(LabelTextPositionProperty);
            set => SetValue(LabelTextPositionProperty, value);
        }

        public double Offset
        {
            get => (double)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }

        public double[] TargetRange
        {
            get => (double[])GetValue(TargetRangeProperty);
            set
            {
                // Only null, or a two-element array whose lower bound is not above its upper
                // bound, is stored; anything else is ignored without error, so [-10, -20] keeps
                // the old range. Values set through SetValue or a binding skip this setter, and
                // UpdateDisplay also tests the length.
                if (value == null || value.Length == 2 && value[0] <= value[1])
                    SetValue(TargetRangeProperty, value);
            }
        }

        public SolidColorBrush OverTargetBrush
        {
            get => (SolidColorBrush)GetValue(OverTargetBrushProperty);
            set => SetValue(OverTargetBrushProperty, value);
        }

        public SolidColorBrush UnderTargetBrush
        {
            get => (SolidColorBrush)GetValue(UnderTargetBrushProperty);
            set => SetValue(UnderTargetBrushProperty, value);
        }

        public SolidColorBrush DefaultValueTextBrush
        {
            get => (SolidColorBrush)GetValue(DefaultValueTextBrushProperty);
            set => SetValue(DefaultValueTextBrushProperty, value);
        }

        public SolidColorBrush CurrentValueTextBrush
        {
            get => (SolidColorBrush)GetValue(CurrentValueTextBrushProperty);
            set => SetValue(CurrentValueTextBrushProperty, value);
        }

        private SlotMeterView_ValRelToTarg? ValRelToTarg
        {
            // The brush is rechosen only when the classification changes. GetValueOrDefault alone
            // would treat null and Under as equal, since both yield Under, so HasValue is compared
            // too; a change from null to Under passes on that second test.
            set
            {
                //If state of value changes
                if (_previousMessage.GetValueOrDefault() != value.GetValueOrDefault() || _previousMessage.HasValue != value.HasValue)
                {
                    _previousMessage = value;
                    SearchFile();
                }
            }
        }

        //Function to set colour of text to reflect whether under, on or over target
        private void SearchFile()
        {
            if (_previousMessage != null)
                switch (_previousMessage)
                {
                    case SlotMeterView_ValRelToTarg.Under:
                        // Falls back to the default brush when no under-target brush is set; Over
                        // does the same with its own brush.
                        CurrentValueTextBrush = UnderTargetBrush ?? DefaultValueTextBrush;
                        return;
                    case SlotMeterView_ValRelToTarg.OnTarget:
                        CurrentValueTextBrush = DefaultValueTextBrush;
                        return;
                    case SlotMeterView_ValRelToTarg.Over:
                        CurrentValueTextBrush = OverTargetBrush ?? DefaultValueTextBrush;
                        return;
                    default:
                        CurrentValueTextBrush = DefaultValueTextBrush;
                        return;
                }

            CurrentValueTextBrush = DefaultValueTextBrush;
        }

        protected override void UpdateDisplay()
        {
            // The base writes Value and ValueText first, so the text and its colour come from the
            // same reading.
            base.UpdateDisplay();

            var currentValue = MeteredValue.Value;
            var targetRange = TargetRange;
            // Bounds are inclusive. For TargetRange [-20, -10], -25 is Under, -20, -15 and -10 are
            // OnTarget, and -5 is Over. A value equal to NullValue (-140 by default) gives no
            // classification.
            if (currentValue.Equals(MeteredValue.NullValue) || targetRange == null || targetRange.Length != 2)
                ValRelToTarg = null;
            else
                ValRelToTarg = currentValue < targetRange[0]
                    ? SlotMeterView_ValRelToTarg.Under
                    : currentValue > targetRange[1]
                        ? SlotMeterView_ValRelToTarg.Over
                        : SlotMeterView_ValRelToTarg.OnTarget;
        }

        /// <summary>
        /// Runs only when LabelTextPosition changes, since a property callback fires on change
        /// alone. Until then the layout is whatever the XAML sets.
        /// </summary>
        private void BuildFile()
        {
            // Bottom puts the value in row 1 and the label in row 2, both spanning four columns.
            // Right puts the value in column 1 and the label in column 2, both spanning four rows
            // from row 0.
            if (LabelTextPosition == LabelPosition.Bottom)
            {
                ValueTextBlock.SetValue(Grid.RowProperty, 1);
                ValueTextBlock.SetValue(Grid.RowSpanProperty, 1);
                ValueTextBlock.SetValue(Grid.ColumnProperty, 0);
                ValueTextBlock.SetValue(Grid.ColumnSpanProperty, 4);
                LabelTextBlock.SetValue(Grid.RowProperty, 2);
                LabelTextBlock.SetValue(Grid.RowSpanProperty, 1);
                LabelTextBlock.SetValue(Grid.ColumnProperty, 0);
                LabelTextBlock.SetValue(Grid.ColumnSpanProperty, 4);
            }
            else
            {
                ValueTextBlock.SetValue(Grid.RowProperty, 0);
                ValueTextBlock.SetValue(Grid.RowSpanProperty, 4);
                ValueTextBlock.SetValue(Grid.ColumnProperty, 1);
                ValueTextBlock.SetValue(Grid.ColumnSpanProperty, 1);
                LabelTextBlock.SetValue(Grid.RowProperty, 0);
                LabelTextBlock.SetValue(Grid.RowSpanProperty, 4);
                LabelTextBlock.SetValue(Grid.ColumnProperty, 2);
                LabelTextBlock.SetValue(Grid.ColumnSpanProperty, 1);
            }
        }

        public enum LabelPosition
        {
            Bottom,
            Right
        }
    }
}
