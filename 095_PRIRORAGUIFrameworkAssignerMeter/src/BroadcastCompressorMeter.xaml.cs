/*
 * Hosts a compressor meter whose bar style can be set through MeterBarStyle.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for BroadcastCompressorMeter.xaml.
    /// </summary>
    public partial class BroadcastCompressorMeter
    {
        #region Properties

        /// <summary>
        /// The default style is looked up once, when the type is initialized, as the application
        /// resource keyed by the BroadcastCompressorMeterBar type; if no such resource is found the
        /// default is null.
        /// </summary>
        public static readonly DependencyProperty MeterBarStyleProperty = DependencyProperty.Register("MeterBarStyle", typeof(Style), typeof(BroadcastCompressorMeter), new PropertyMetadata(Application.Current.TryFindResource(typeof(BroadcastCompressorMeterBar))));

        public Style MeterBarStyle
        {
            get => (Style)GetValue(MeterBarStyleProperty);
            set => SetValue(MeterBarStyleProperty, value);
        }

        #endregion

        public BroadcastCompressorMeter()
        {
            this.InitializeComponent();
        }
    }
}
