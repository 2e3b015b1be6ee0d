/*
 * Base control that keeps a PannerGraphParamsCalculator tied to the current PanGraphViewModel and
 * to the control's own size. DataContextChanged, Loaded and Unloaded add and remove the
 * calculator's view-model handlers through Attach and Detach. _dataSourceViewModel records which
 * model is attached, and Loaded and SizeChanged pass ActualWidth and ActualHeight to the
 * calculator.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.GUIFramework.Assigner.Converters;

namespace PRIRORA.GUIFramework.Assigner
{
    public class PanDisplay : UserControl
    {
        PanGraphViewModel _dataSourceViewModel = null;
        readonly PannerGraphParamsCalculator _paramsCalculator = new PannerGraphParamsCalculator();

        /// <summary>
        /// Protected, so only derived controls can be created; all event wiring is done here.
        /// </summary>
        protected PanDisplay()
        {
            DataContextChanged += this.PanDisplayViewDataContextChanged;
            SizeChanged += this.OnSizeChanged;

            Loaded += this.OnLoaded;
            Unloaded += this.OnUnloaded;
        }

        public static readonly DependencyProperty PlotStrokeWidthProperty =
            DependencyProperty.Register("PlotStrokeWidth", typeof(double), typeof(PanDisplay), new PropertyMetadata(0.0));

        public static readonly DependencyProperty PlotStrokeProperty =
            DependencyProperty.Register("PlotStroke", typeof(Brush), typeof(PanDisplay), new PropertyMetadata(Brushes.Transparent));

        public PannerGraphParamsCalculator ParamsCalculator
        {
            get
            {
                return _paramsCalculator;
            }
        }

        public double PlotStrokeWidth
        {
            get
            {
                return (double)GetValue(PlotStrokeWidthProperty);
            }
            set
            {
                SetValue(PlotStrokeWidthProperty, value);
            }
        }

        public Brush PlotStroke
        {
            get
            {
                return (Brush)GetValue(PlotStrokeProperty);
            }
            set
            {
                SetValue(PlotStrokeProperty, value);
            }
        }

        /// <summary>
        /// Attaches only when the DataContext is a PanGraphViewModel and no model is attached yet.
        /// That way, a Loaded that follows DataContextChanged does not add the calculator's
        /// handlers twice.
        /// </summary>
        private void Attach()
        {
            var dataSourceViewModel = DataContext as PanGraphViewModel;
            if (dataSourceViewModel != null)
            {
                if (_dataSourceViewModel == null)
                {
                    _paramsCalculator.AddViewModelHandlers(dataSourceViewModel);
                    _dataSourceViewModel = dataSourceViewModel;
                }
            }
        }

        private void Detach()
        {
            if (_dataSourceViewModel != null)
            {
                _paramsCalculator.RemoveViewModelHandlers(_dataSourceViewModel);
                _dataSourceViewModel = null;
            }
        }

        /// <summary>
        /// Detaching first lets a new DataContext replace the old model; a context that is not a
        /// PanGraphViewModel leaves nothing attached.
        /// </summary>
        private void PanDisplayViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            Detach();
            Attach();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            Attach();
            // Loaded supplies the first real size, since ActualWidth and ActualHeight are 0 before
            // layout.
            _paramsCalculator.SetMaxWidthAndHeight(ActualWidth, ActualHeight);
        }

        /// <summary>
        /// Detaching on unload and attaching again on the next Loaded lets a control that is
        /// removed and re-added resume listening to its current DataContext.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            Detach();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            _paramsCalculator.SetMaxWidthAndHeight(ActualWidth, ActualHeight);
        }
    }
}
