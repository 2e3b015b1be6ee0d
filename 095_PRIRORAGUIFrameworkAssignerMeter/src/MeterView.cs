using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.DisplayUtils;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Base for meter views: registers the properties and routes their changes to virtual hooks
    /// that derived views override.
    /// </summary>
    public class MeterView : UserControl
    {
        #region Constructors, etc

        public MeterView()
        {
        }

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty SingleMeterBarsProperty =
            DependencyProperty.Register("SingleMeterBars", typeof(List<MeterFormatConverter.SingleMeterBarInfo>), typeof(MeterView),
                new PropertyMetadata((obj, args) => ((MeterView)obj).OnSingleMeterBarsPropertyChanged()));

        public static readonly DependencyProperty MeterInProperty =
            DependencyProperty.Register("MeterIn", typeof(bool), typeof(MeterView),
                new UIPropertyMetadata(false, (obj, args) => ((MeterView)obj).OnMeterInPropertyChanged()));

        public static readonly DependencyProperty MeterOrientationProperty =
            DependencyProperty.Register("MeterOrientation", typeof(Orientation), typeof(MeterView),
                    new PropertyMetadata(Orientation.Horizontal,
                        (obj, args) => ((MeterView)obj).OnMeterOrientationPropertyChanged()));
        #endregion Dependency Properties

        #region Public Properties

        /// <summary>
        /// Determine what bar graph look like and how each item is processed (e.g. logarithmic law to apply)
        /// </summary>
        public List<MeterFormatConverter.SingleMeterBarInfo> SingleMeterBars
        {
            get { return (List<MeterFormatConverter.SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty); }
            set { SetValue(SingleMeterBarsProperty, value); }
        }

        /// <summary>
        /// When bound to a meter provider (e.g. OSC connected) this property controls whether
        /// or not meter levels are shown.  If not the meter bars are set to zero (off)
        /// </summary>
        public bool MeterIn
        {
            get { return (bool)GetValue(MeterInProperty); }
            set { SetValue(MeterInProperty, value); }
        }

        /// <summary>
        /// Property of dependency type which can allow control of orientation of meter display
        /// </summary>
        public Orientation MeterOrientation
        {
            get { return (Orientation)GetValue(MeterOrientationProperty); }
            set { SetValue(MeterOrientationProperty, value); }
        }
        #endregion Public Properties

        #region Implementation

        protected virtual void OnSingleMeterBarsPropertyChanged()
        {

        }

        protected virtual void OnMeterInPropertyChanged()
        {

        }

        protected virtual void OnMeterOrientationPropertyChanged()
        {

        }
        #endregion Implementation
    }
}
