/*
 * A meter control that offers an overload-display flag and an observable copy of its bar
 * descriptions for XAML binding. When the inherited bar list changes, the base handling runs
 * first, and then a new ObservableCollection is built from the list, so bindings get a new
 * collection object rather than the original list.
 */
using System.Collections.ObjectModel;
using System.Windows;
using static PRIRORA.DisplayUtils.MeterFormatConverter;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class BroadcastDawControlSignalMeter
    {
        #region Constructor
        public BroadcastDawControlSignalMeter()
        {
            InitializeComponent();
        }
        #endregion

        #region DependencyProperty: ShowOverload

        public bool ShowOverload
        {
            get { return (bool)GetValue(ShowOverloadProperty); }
            set { SetValue(ShowOverloadProperty, value); }
        }

        /// <summary>
        /// Defaults to false, so the overload indication is off until a binding or setter turns it
        /// on.
        /// </summary>
        public static readonly DependencyProperty ShowOverloadProperty =
            DependencyProperty.Register("ShowOverload", typeof(bool), typeof(BroadcastDawControlSignalMeter), new PropertyMetadata(false));
        #endregion

        #region DependencyProperty: SingleMeterBarsCollection

        public ObservableCollection<SingleMeterBarInfo> SingleMeterBarsCollection
        {
            get { return (ObservableCollection<SingleMeterBarInfo>)GetValue(SingleMeterBarsCollectionProperty); }
            set { SetValue(SingleMeterBarsCollectionProperty, value); }
        }

        public static readonly DependencyProperty SingleMeterBarsCollectionProperty =
            DependencyProperty.Register("SingleMeterBarsCollection", typeof(ObservableCollection<SingleMeterBarInfo>), typeof(BroadcastDawControlSignalMeter), new PropertyMetadata(null));
        #endregion

        #region member functions

        protected override void OnSingleMeterBarsPropertyChanged()
        {
            base.OnSingleMeterBarsPropertyChanged();
            // A null bar list leaves the collection built for the previous list in place; it is
            // not cleared.
            if ( SingleMeterBars != null )
            {
                SingleMeterBarsCollection = new ObservableCollection<SingleMeterBarInfo>(SingleMeterBars);
            }
        }
        #endregion
    }
}
