/*
 * A user control whose only own state is a ZoomMode flag, held as a dependency property that
 * defaults to false so that markup, styles or data bindings can set it.
 */
using System.Windows;
using System.Windows.Threading;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.WpfCustomControls;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;
namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// A meter bar control to be used interchangably with the custom built
    /// circular bar control.
    /// </summary>
    public partial class OverviewCompressorMeter : System.Windows.Controls.UserControl
    {
        public OverviewCompressorMeter()
        {
            InitializeComponent();
        }

        #region Dependency Properties
        public static readonly DependencyProperty ZoomModeProperty =
            DependencyProperty.Register("ZoomMode", typeof(bool), typeof(OverviewCompressorMeter),
            new PropertyMetadata(false));
        /// <summary>
        /// The wrapper only forwards to GetValue and SetValue, and WPF bypasses it when setting the
        /// property, so don't put logic here.
        /// </summary>
        public bool ZoomMode
        {
            get { return (bool)GetValue(ZoomModeProperty); }
            set { SetValue(ZoomModeProperty, value); }
        }
        #endregion
    }
}
