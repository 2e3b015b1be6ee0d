/*
 * Builds a column of numeric scale labels beside a meter bar, one TextBlock per entry in
 * TextLabelValues, inside the _container panel. Each label is placed by turning its value into a
 * meter fill through MeterTableScale for the current ScaleType, then into a bottom offset from
 * MeterBarHeight and ExtentBelowMeterBar. Values above Target are drawn with BrushOverTarget and
 * the rest with BrushUnderTarget. Every property except TextLabelStyle rebuilds the whole label
 * set when it changes, so the labels stay in step with layout, scale and target settings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.Effects.Controls.Broadcast.MeterBridge
{
	public partial class LoudnessMeterHistoryScaleControl
	{
        /// <summary>
        /// The two brushes default to white, so until they are set, labels over and under the
        /// target look the same.
        /// </summary>
        public static readonly DependencyProperty BrushOverTargetProperty =
            DependencyProperty.Register("BrushOverTarget", typeof(Brush), typeof(LoudnessMeterHistoryScaleControl),
            new PropertyMetadata(Brushes.White, (d, e) => ((LoudnessMeterHistoryScaleControl)d).CreateLabels()));

        public static readonly DependencyProperty BrushUnderTargetProperty =
            DependencyProperty.Register("BrushUnderTarget", typeof(Brush), typeof(LoudnessMeterHistoryScaleControl),
            new PropertyMetadata(Brushes.White, (d, e) => ((LoudnessMeterHistoryScaleControl)d).CreateLabels()));

        /// <summary>
        /// Extra height below the bar, added to every label's bottom offset so the labels line up
        /// with a bar that does not start at the panel's bottom edge.
        /// </summary>
        public static readonly DependencyProperty ExtentBelowMeterBarProperty =
            DependencyProperty.Register("ExtentBelowMeterBar", typeof(double), typeof(LoudnessMeterHistoryScaleControl),
            new PropertyMetadata(0.0, (d, e) => ((LoudnessMeterHistoryScaleControl)d).CreateLabels()));

        /// <summary>
        /// At the default of 0, every label has a bottom offset equal to ExtentBelowMeterBar.
        /// </summary>
        public static readonly DependencyProperty MeterBarHeightProperty =
            DependencyProperty.Register("MeterBarHeight", typeof(double), typeof(LoudnessMeterHistoryScaleControl),
            new PropertyMetadata(0.0, (d, e) => ((LoudnessMeterHistoryScaleControl)d).CreateLabels()));

        public static readonly DependencyProperty ScaleTypeProperty =
            DependencyProperty.Register("ScaleType", typeof(MeterDisplayType), typeof(LoudnessMeterHistoryScaleControl),
            new PropertyMetadata(MeterDisplayType.LUFS, (d, e) => ((LoudnessMeterHistoryScaleControl)d).CreateLabels()));

        /// <summary>
        /// Comparison is strict: a label value equal to Target gets BrushUnderTarget.
        /// </summary>
        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof(double), typeof(LoudnessMeterHistoryScaleControl),
            new PropertyMetadata(0.0, (d, e) => ((LoudnessMeterHistoryScaleControl)d).CreateLabels()));

        /// <summary>
        /// Subtracted only from the shown text, not from the value used for position or colour.
        /// </summary>
        public static readonly DependencyProperty TextDisplayOffsetProperty =
            DependencyProperty.Register("TextDisplayOffset", typeof(double), typeof(LoudnessMeterHistoryScaleControl),
            new PropertyMetadata(0.0, (d, e) => ((LoudnessMeterHistoryScaleControl)d).CreateLabels()));

        /// <summary>
        /// There is no change callback, so a new style reaches existing labels only when another
        /// property change rebuilds them.
        /// </summary>
        public static readonly DependencyProperty TextLabelStyleProperty =
            DependencyProperty.Register("TextLabelStyle", typeof(Style), typeof(LoudnessMeterHistoryScaleControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Null leaves the panel empty after a rebuild. The array is read once per rebuild, so
        /// changing its elements in place does not update the labels until some property change
        /// triggers CreateLabels.
        /// </summary>
        public static readonly DependencyProperty TextLabelValuesProperty =
            DependencyProperty.Register("TextLabelValues", typeof(double[]), typeof(LoudnessMeterHistoryScaleControl),
            new PropertyMetadata(null, (d, e) => ((LoudnessMeterHistoryScaleControl)d).CreateLabels()));

        public Brush BrushOverTarget
        {
            get { return (Brush)GetValue(BrushOverTargetProperty); }
            set { SetValue(BrushOverTargetProperty, value); }
        }

        public Brush BrushUnderTarget
        {
            get { return (Brush)GetValue(BrushUnderTargetProperty); }
            set { SetValue(BrushUnderTargetProperty, value); }
        }

        public double ExtentBelowMeterBar
        {
            get { return (double)GetValue(ExtentBelowMeterBarProperty); }
            set { SetValue(ExtentBelowMeterBarProperty, value); }
        }

        public double MeterBarHeight
        {
            get { return (double)GetValue(MeterBarHeightProperty); }
            set { SetValue(MeterBarHeightProperty, value); }
        }

        public MeterDisplayType ScaleType
        {
            get { return (MeterDisplayType)GetValue(ScaleTypeProperty); }
            set { SetValue(ScaleTypeProperty, value); }
        }

        public double Target
        {
            get { return (double)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        public double TextDisplayOffset
        {
            get { return (double)GetValue(TextDisplayOffsetProperty); }
            set { SetValue(TextDisplayOffsetProperty, value); }
        }

        public Style TextLabelStyle
        {
            get { return (Style)GetValue(TextLabelStyleProperty); }
            set { SetValue(TextLabelStyleProperty, value); }
        }

        public double[] TextLabelValues
        {
            get { return (double[])GetValue(TextLabelValuesProperty); }
            set { SetValue(TextLabelValuesProperty, value); }
        }

        /// <summary>
        /// Called from the property change callbacks and rebuilt from scratch on each call.
        /// </summary>
        private void CreateLabels()
		{
            // Clearing first keeps repeated rebuilds from piling up duplicate labels.
            _container.Children.Clear();

            var values = TextLabelValues;
            if (values != null)
            {
                foreach (var v in values)
                {
                    // Example: a fill of 0.5 with MeterBarHeight 200 and ExtentBelowMeterBar 10
                    // gives y = 110.
                    var y = GetYPosition(MeterTableScale.GetMeterFill(v, ScaleType));
                    // With v = -23.4 and TextDisplayOffset 0, the "0" format shows "-23". With an
                    // offset of -5 it shows "-18".
                    var nextText = new TextBlock
                    {
                        Style = TextLabelStyle,
                        Foreground = v > Target ? BrushOverTarget : BrushUnderTarget,
                        Text = (v - TextDisplayOffset).ToString("0"),
                        VerticalAlignment = VerticalAlignment.Bottom,
                        HorizontalAlignment = HorizontalAlignment.Right
                    };

                    // Lowering the bottom margin by half the font size centres the text on the
                    // tick height. With y = 110 and FontSize 12, the bottom margin is 104.
                    nextText.Margin = new Thickness(0,0,0, y - 0.5 * nextText.FontSize);

                    _container.Children.Add(nextText);
                }
            }
        }

		/// <summary>
		/// Turns a fill value into a distance from the panel bottom. The product is floored, so bar
		/// positions land on whole units before the extent is added.
		/// </summary>
		private double GetYPosition(double feeds)
		{
			return (Math.Floor(feeds * MeterBarHeight) + ExtentBelowMeterBar);
		}
	}
}
