/*
 * Creates the bar and peak-hold renderers for a signal meter and returns them as elements to place
 * in the visual tree. It also keeps each one under its update interface, so code can later drive
 * them through BarRenderer and PeakHoldRenderer. Each create method is meant to run once per
 * supplier, which the assertions check.
 */
using System.Windows;

using PRIRORA.UtilsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class SignalMeterRenderObjectSupplier
    {
        #region Signal Meter Bar Renderer
        private IHandlesMeterBarUpdates m_barRenderer;
        public IHandlesMeterBarUpdates BarRenderer
        {
            get { return m_barRenderer; }
            private set { m_barRenderer = value; }
        }
        #endregion Signal Meter Bar Renderer


        #region Signal Meter Peak Hold Renderer
        private IHandlesMeterPeakHoldUpdates m_peakHoldRenderer;
        public IHandlesMeterPeakHoldUpdates PeakHoldRenderer
        {
            get { return m_peakHoldRenderer; }
            private set { m_peakHoldRenderer = value; }
        }
        #endregion Signal Meter Peak Hold Renderer


        public SignalMeterRenderObjectSupplier()
        {
        }

        public FrameworkElement CreateSignalMeterBarRenderer()
        {
            PriroraAssert.Assert(BarRenderer == null);
            // This renderer draws its mask from top to bottom.
            var r = new MeterBarRenderer(MaskDrawDirection.TopToBottom);
            BarRenderer = r;
            return r;
        }

        public FrameworkElement CreateSignalPeakHoldRenderer()
        {
            PriroraAssert.Assert(PeakHoldRenderer == null);
            var r = new PeakHoldRenderer();
            PeakHoldRenderer = r;
            return r;
        }
    }
}
