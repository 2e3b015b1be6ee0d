/*
 * MeterBridgeFxSlotBaseControl subclass that resizes its meter scale whenever the control's
 * rendered size changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MeterBridge
{
    public partial class TruePeakMeterControl : MeterBridgeFxSlotBaseControl
    {
        public TruePeakMeterControl()
        {
            InitializeComponent();
        }
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Scale height is the peak bar's ActualHeight less 20, so a 220-high bar gives 200.
            meterScale.MeterBarHeight = uiPeakBar.ActualHeight - 20;
        }
    }
}
