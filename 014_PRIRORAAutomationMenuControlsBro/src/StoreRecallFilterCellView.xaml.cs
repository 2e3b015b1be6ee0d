/*
 * A WPF control cell that shows either the store side or the recall side of a filter item, picked
 * by FilterType. When FilterType changes, its callback rebuilds the ActiveStatus and ActiveShadow
 * bindings against the matching DataContext properties and picks the ActiveBrush colour. The
 * constructor runs the same rebuild so the default Store bindings exist before FilterType is ever
 * set.
 */
using PRIRORA.ViewModel.CueAutomation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace PRIRORA.AutomationMenu.Controls.Broadcast
{
    public class StoreRecallFilterCellView : Control
    {
        /// <summary>
        /// Its change callback rebuilds the bindings. It doesn't fire when a value equal to the
        /// Store default is set, which is why the constructor builds them too.
        /// </summary>
        public static readonly DependencyProperty FilterTypeProperty =
            DependencyProperty.Register( nameof(FilterType), typeof(AutomationStoreRecallFilterViewModelBase.FilterType),
                typeof(StoreRecallFilterCellView), new PropertyMetadata(AutomationStoreRecallFilterViewModelBase.FilterType.Store, OnActiveStatusBindingChanged));

        public static readonly DependencyProperty ActiveStatusProperty =
            DependencyProperty.Register( nameof(ActiveStatus), typeof(AutomationStoreRecallFilterViewModelBase.StoreRecallFilterCellData.Status),
                typeof(StoreRecallFilterCellView), new PropertyMetadata(AutomationStoreRecallFilterViewModelBase.StoreRecallFilterCellData.Status.Off));

        public static readonly DependencyProperty ActiveShadowProperty =
            DependencyProperty.Register( nameof(ActiveShadow), typeof(bool),
                typeof(StoreRecallFilterCellView), new PropertyMetadata(false));
 
        public static readonly DependencyProperty ActiveBrushProperty =
            DependencyProperty.Register( nameof(ActiveBrush), typeof(Brush),
                typeof(StoreRecallFilterCellView), new PropertyMetadata(null));

        /// <summary>
        /// The bindings have a path only, so they resolve against the inherited DataContext. For
        /// example, FilterType Recall binds RecallStatus and RecallShadowed and selects Magenta.
        /// Any other value besides Store takes the recall side.
        /// </summary>
        private void UpdateActiveBindings()
        {
            // SetBinding replaces the previous binding on the property, so repeated calls leave
            // one active binding.
            BindingOperations.SetBinding( this, ActiveStatusProperty, new System.Windows.Data.Binding( FilterType == AutomationStoreRecallFilterViewModelBase.FilterType.Store ? "StoreStatus" : "RecallStatus" ) );
            BindingOperations.SetBinding( this, ActiveShadowProperty, new System.Windows.Data.Binding( FilterType == AutomationStoreRecallFilterViewModelBase.FilterType.Store ? "StoreShadowed" : "RecallShadowed" ) );
            ActiveBrush = FilterType == AutomationStoreRecallFilterViewModelBase.FilterType.Store ? Brushes.Blue : Brushes.Magenta;
        }

        public StoreRecallFilterCellView()
        {
            UpdateActiveBindings();
        }

        private static void OnActiveStatusBindingChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( (StoreRecallFilterCellView)d ).UpdateActiveBindings();
        }

        public AutomationStoreRecallFilterViewModelBase.FilterType FilterType
        {
            get => (AutomationStoreRecallFilterViewModelBase.FilterType)GetValue( FilterTypeProperty );
            set => SetValue( FilterTypeProperty, value );
        }

        public AutomationStoreRecallFilterViewModelBase.StoreRecallFilterCellData.Status ActiveStatus
        {
            get => (AutomationStoreRecallFilterViewModelBase.StoreRecallFilterCellData.Status)GetValue( ActiveStatusProperty );
            private set => SetValue( ActiveStatusProperty, value );
        }

        /// <summary>
        /// A local value set here replaces the ActiveShadow binding until FilterType changes again.
        /// </summary>
        public bool ActiveShadow
        {
            get => (bool)GetValue( ActiveShadowProperty );
            set => SetValue( ActiveShadowProperty, value );
        }

        public Brush ActiveBrush 
        { 
            get => (Brush)GetValue(ActiveBrushProperty);
            private set => SetValue( ActiveBrushProperty, value ); 
        }
    }
}
