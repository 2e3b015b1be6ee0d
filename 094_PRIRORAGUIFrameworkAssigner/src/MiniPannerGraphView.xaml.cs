/*
 * Shows a small rectangle whose size and top-left offset come from ParamsCalculator. Each
 * DisplayParamsChanged event resizes and moves _innerRectangle, and can recolour it red or green
 * depending on whether the X spread is inverted. MinXYRangeDisplaySize is passed on to the
 * calculator as its minimum display range.
 */
using System.Windows;
using System.Windows.Media;
using PRIRORA.GUIFramework.Assigner.Converters;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for MiniPannerGraphView.xaml
    /// </summary>
    public partial class MiniPannerGraphView
    {
        public MiniPannerGraphView()
        {
            InitializeComponent();
            ParamsCalculator.DisplayParamsChanged += this.PanDisplayParamsChanged;
        }

        public static readonly DependencyProperty ChangeColorIfWidthInvertedProperty =
            DependencyProperty.Register("ChangeColorIfWidthInverted", typeof(bool), typeof(MiniPannerGraphView),
                        new PropertyMetadata(true));

        public bool ChangeColorIfWidthInverted
        {
            get { return (bool)GetValue(ChangeColorIfWidthInvertedProperty); }
            set { SetValue(ChangeColorIfWidthInvertedProperty, value); }
        }

        public static readonly DependencyProperty MinXYRangeDisplaySizeProperty =
            DependencyProperty.Register("MinXYRangeDisplaySize", typeof(int), typeof(MiniPannerGraphView),
                        new PropertyMetadata(3, (a, b) => ((MiniPannerGraphView)a).MinXYRangeDisplaySizePropertyChanged(b)));

        public int MinXYRangeDisplaySize
        {
            get { return (int)GetValue(MinXYRangeDisplaySizeProperty); }
            set { SetValue(MinXYRangeDisplaySizeProperty, value); }
        }

        /// <summary>
        /// WPF runs this only when the value actually changes, so the default of 3 is never sent to
        /// the calculator by this callback; only values that differ from the current one are.
        /// </summary>
        protected virtual void MinXYRangeDisplaySizePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            ParamsCalculator.SetMinXYDisplayRange((int)e.NewValue);
        }

        private void PanDisplayParamsChanged(object sender, System.EventArgs e)
        {
            // Events whose arguments are not PanDisplayParamsEventArgs are ignored, and the
            // rectangle stays as it was.
            var paramsEventArgs = e as PanDisplayParamsEventArgs;
            if (paramsEventArgs == null)
            {
                return;
            }
            _innerRectangle.Width = paramsEventArgs.Params.Width;
            _innerRectangle.Height = paramsEventArgs.Params.Height;
            _innerRectangle.Margin = new Thickness(paramsEventArgs.Params.XOffset, paramsEventArgs.Params.YOffset, 0, 0);
            // Only XSpreadInverted picks the colour: inverted gives the red brush, otherwise
            // green. With ChangeColorIfWidthInverted off, the fill is left alone.
            if (ChangeColorIfWidthInverted)
            {
                OnWidhOrHeightInverted(paramsEventArgs.Params.XSpreadInverted);
            }
        }

        /// <summary>
        /// Looked up once per type from application resources, so Application.Current must exist
        /// when the type is first used. TryFindResource returns null for a missing key, which would
        /// leave the rectangle unfilled.
        /// </summary>
        private static readonly SolidColorBrush s_redBrush = (SolidColorBrush)Application.Current.TryFindResource("RedPanArrowBrush");
        private static readonly SolidColorBrush s_greenBrush = (SolidColorBrush)Application.Current.TryFindResource("GreenPanArrowBrush");

        private void OnWidhOrHeightInverted(bool isInverted)
        {
            _innerRectangle.Fill = isInverted ? s_redBrush : s_greenBrush;
        }
    }
}
