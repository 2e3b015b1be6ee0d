/*
 * Creates the segmented DAW meter renderer once, with a fixed segment count, and keeps it as
 * DawMeterRenderer so that other objects can send updates to it after MetersVisualCreator has
 * placed it.
 */
using System.Windows;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class DawSignalMeterRenderObjectSupplier
    {
        #region constructor
        public DawSignalMeterRenderObjectSupplier(int numMeterSegments)
        {
            m_numMeterSegments = numMeterSegments;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Null until CreateSegmentedDawMeterRenderer runs.
        /// </summary>
        public IHandlesSegmentedDawMeterUpdates DawMeterRenderer { get; private set; }

        #endregion

        #region memer functions
        public FrameworkElement CreateSegmentedDawMeterRenderer()
        {
            // Asserts that the factory is called only once for each supplier.
            PriroraAssert.Assert(DawMeterRenderer == null);
            var renderer = new SegmentedDawMeterRenderer(m_numMeterSegments);
            DawMeterRenderer = renderer;
            return renderer;
        }

        #endregion

        #region member variables
        private readonly int m_numMeterSegments;
        #endregion
    }
}
