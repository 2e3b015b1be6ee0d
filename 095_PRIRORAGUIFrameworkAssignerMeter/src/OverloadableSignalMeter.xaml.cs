/*
 * A user control that passes each new MaxDisplayBars value straight to the MeterViewModel acting
 * as its DataContext, so the view model's bar count follows whatever is set on the control.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class OverloadableSignalMeter : UserControl
    {
        public OverloadableSignalMeter()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty MaxDisplayBarsProperty =
           DependencyProperty.Register("MaxDisplayBars", typeof(int), typeof(OverloadableSignalMeter),
                   new PropertyMetadata(OnMaxDisplayBarsPropertyChanged));

        private static void OnMaxDisplayBarsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            OverloadableSignalMeter meter = (OverloadableSignalMeter)source;
            // If the DataContext is not a MeterViewModel at the moment of change, the value stays
            // only on the control and is not passed on here.
            var vm = meter.DataContext as UIFramework.Assigner.MeterViewModel;
            if (vm != null)
            {
                vm.MaxDisplayBars = meter.MaxDisplayBars;
            }
        }

        public int MaxDisplayBars
        {
            get { return (int)GetValue(MaxDisplayBarsProperty); }
            set { SetValue(MaxDisplayBarsProperty, value); }
        }
    }
}
