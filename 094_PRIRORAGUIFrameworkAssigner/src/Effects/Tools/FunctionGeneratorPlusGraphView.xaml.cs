/*
 * Positions frequency grid lines and gain labels over a graph, using display ranges read from the
 * configurer of a FunctionGeneratorPlusGraphViewModel data context. Frequencies map to a
 * logarithmic horizontal fraction and gains to a linear vertical fraction. Marks whose fraction
 * falls outside 0..1 are collapsed, and visible ones get margins computed from the current layout
 * sizes. Placement is recomputed on construction, on data-context change and on render-size
 * change.
 */
using PRIRORA.UIFramework.Assigner.Effects.Tools;
using PRIRORA.UtilsLib.Ranges;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner.Effects.Tools
{
    /// <summary>
    /// Interaction logic for FunctionGeneratorPlusGraphView.xaml
    /// </summary>
    public partial class FunctionGeneratorPlusGraphView : UserControl
    {
        /// <summary>
        /// Each grid is paired with the frequency in hertz it marks.
        /// </summary>
        private readonly List<Tuple<Grid, double>> gridMarks;
        /// <summary>
        /// Every gain in decibels has two labels, a and b, and both are positioned with the same
        /// top margin.
        /// </summary>
        private readonly List<Tuple<TextBlock, double>> textBlockMarks;

        public FunctionGeneratorPlusGraphView()
        {
            // The named elements used in the lists below exist only after InitializeComponent has
            // run.
            InitializeComponent();

            gridMarks = new List<Tuple<Grid, double>>
            {
                new Tuple<Grid, double>(gridMarks16, 16),
                new Tuple<Grid, double>(gridMarks63, 63),
                new Tuple<Grid, double>(gridMarks250, 250),
                new Tuple<Grid, double>(gridMarks1000, 1000),
                new Tuple<Grid, double>(gridMarks4000, 4000),
                new Tuple<Grid, double>(gridMarks16000, 16000),
            };

            textBlockMarks = new List<Tuple<TextBlock, double>>
            {
                new Tuple<TextBlock, double>(textBlockMarks0a, 0),
                new Tuple<TextBlock, double>(textBlockMarks0b, 0),
                new Tuple<TextBlock, double>(textBlockMarks12a, -12),
                new Tuple<TextBlock, double>(textBlockMarks12b, -12),
                new Tuple<TextBlock, double>(textBlockMarks24a, -24),
                new Tuple<TextBlock, double>(textBlockMarks24b, -24),
                new Tuple<TextBlock, double>(textBlockMarks36a, -36),
                new Tuple<TextBlock, double>(textBlockMarks36b, -36),
                new Tuple<TextBlock, double>(textBlockMarks48a, -48),
                new Tuple<TextBlock, double>(textBlockMarks48b, -48),
                new Tuple<TextBlock, double>(textBlockMarks60a, -60),
                new Tuple<TextBlock, double>(textBlockMarks60b, -60),
                new Tuple<TextBlock, double>(textBlockMarks72a, -72),
                new Tuple<TextBlock, double>(textBlockMarks72b, -72),
                new Tuple<TextBlock, double>(textBlockMarks84a, -84),
                new Tuple<TextBlock, double>(textBlockMarks84b, -84),
                new Tuple<TextBlock, double>(textBlockMarks96a, -96),
                new Tuple<TextBlock, double>(textBlockMarks96b, -96),
            };

            this.DataContextChanged += OnDataContextChanged;
            UpdateFreqMarks();
            UpdateGainMarks();
        }

        /// <summary>
        /// Null when the data context is missing or of another type; both coordinate methods handle
        /// that case.
        /// </summary>
        private IConfiguresFunctionGeneratorPlusGraphViewModel GraphConfigurer
        {
            get
            {
                return (DataContext as FunctionGeneratorPlusGraphViewModel)?.Configurer;
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateFreqMarks();
            UpdateGainMarks();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateFreqMarks();
            UpdateGainMarks();
        }

        /// <summary>
        /// Logarithmic mapping: ln(f/min) / ln(max/min). For example, with min 20 and max 20000,
        /// 1000 Hz gives ln 50 / ln 1000, about 0.566. Without a configurer, min and max are both
        /// 1, so the divisor is 0 and the result is infinite or NaN, and every frequency mark is
        /// collapsed.
        /// </summary>
        private double GetXfromFreq(double freqHz)
        {
            double minGraphDisplayFreqHz;
            double maxGraphDisplayFreqHz;

            IConfiguresFunctionGeneratorPlusGraphViewModel config = GraphConfigurer;

            if (config == null)
            {
                minGraphDisplayFreqHz = 1.0;
                maxGraphDisplayFreqHz = 1.0;
            }
            else
            {
                // Both limits pass through RangeLimit with bounds 1 and 24000, which keeps the
                // logarithm arguments positive.
                minGraphDisplayFreqHz = config.MinGraphDisplayFreqHz.RangeLimit(1, 24000);
                maxGraphDisplayFreqHz = config.MaxGraphDisplayFreqHz.RangeLimit(1, 24000);
            }

            double lemin = Math.Log(freqHz / minGraphDisplayFreqHz);
            double lesum = Math.Log(maxGraphDisplayFreqHz / minGraphDisplayFreqHz);
            return lemin / lesum;
        }

        private void UpdateFreqMarks()
        {
            foreach (Tuple<Grid, double> item in gridMarks)
            {
                double x = GetXfromFreq(item.Item2);

                if (x >= 0.0 && x <= 1.0)
                {
                    item.Item1.Visibility = Visibility.Visible;
                    // The mark is right-aligned by its right margin; for example, with a column
                    // 400 wide and x 0.25 the margin is 300. Rounding keeps the line on whole
                    // pixels.
                    double right = Math.Round(Column2.ActualWidth * (1 - x));
                    item.Item1.Margin = new Thickness(0, 0, right, 0);
                }
                else
                {
                    item.Item1.Visibility = Visibility.Collapsed;
                    item.Item1.Margin = new Thickness(0);
                }
            }
        }

        /// <summary>
        /// Linear mapping of decibels into the display range; for example, with -96..0 dB, -24 dB
        /// gives 0.75. Without a configurer it returns 0.0, which passes the visibility check and
        /// places labels at the bottom of row 4.
        /// </summary>
        private double GetYfromValue(double val)
        {
            IConfiguresFunctionGeneratorPlusGraphViewModel config = GraphConfigurer;

            if (config != null)
            {
                return
                    (val - config.MinGraphDisplayGainDb) /
                    (config.MaxGraphDisplayGainDb - config.MinGraphDisplayGainDb);
            }
            else
            {
                return 0.0;
            }
        }

        private void UpdateGainMarks()
        {
            foreach (Tuple<TextBlock, double> item in textBlockMarks)
            {
                double y = GetYfromValue(item.Item2);

                if (y >= 0.0 && y <= 1.0)
                {
                    item.Item1.Visibility = Visibility.Visible;
                    // Offsets by row 3, measures from the bottom of row 4, and subtracts half the
                    // label height to center the text on its gain line. For example, with row
                    // heights 20 and 200, y 0.75 and label height 16, the top margin is 20 + 50 -
                    // 8 = 62.
                    double top = row3Grid.ActualHeight + row4Grid.ActualHeight * (1 - y) - item.Item1.ActualHeight * 0.5;
                    top = Math.Round(top);
                    item.Item1.Margin = new Thickness(0, top, 0, 0);
                }
                else
                {
                    item.Item1.Visibility = Visibility.Collapsed;
                    item.Item1.Margin = new Thickness(0);
                }
            }
        }
    }
}
