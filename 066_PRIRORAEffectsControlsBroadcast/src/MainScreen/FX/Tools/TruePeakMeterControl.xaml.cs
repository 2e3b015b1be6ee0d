/*
 * Keeps a meter scale sized to its grid each time the control's rendered size changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Tools
{
    /// <summary>
    /// Interaction logic for TruePeakMeterControl.xaml
    /// </summary>
    public partial class TruePeakMeterControl : UserControl
    {
        public TruePeakMeterControl()
        {
            InitializeComponent();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // The base call runs first so the normal size-change handling still happens.
            base.OnRenderSizeChanged(sizeInfo);
            // ActualHeight holds the height from the latest layout, so a grid 300 high gives a bar
            // height of 280.
            this.meterScale.MeterBarHeight = this.MeterGrid.ActualHeight-20;
            // The text row's height plus one, so a row 18 high gives 19.
            this.meterScale.ExtentBelowMeterBar = this.peakValueTextRow.ActualHeight+1;
        }
    }
}
