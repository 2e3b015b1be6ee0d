/*
 * Builds a vertical bar brush for a given meter type, with colour bands that break at two levels
 * set in dB, and raises BarBrushChanged when those levels change.
 */
using PRIRORA.MeterSlotsLib;
using System;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class CompressorMeterBarBrushBuilder : MeterBarBrushBuilder
    {
        private double m_warningFill;
        private double m_cautionFill;

        public CompressorMeterBarBrushBuilder(MeterDisplayType type) : base(type, Orientation.Vertical)
        {
        }

        /// <summary>
        /// Converts both dB levels to fill fractions on this meter type's scale before rebuilding,
        /// so the brush bands line up with the meter's own fill mapping. Until this is called, both
        /// fractions are 0.
        /// </summary>
        public void SetBreakPoints(double warningDb, double cautionDb)
        {
            m_warningFill = MeterTableScale.GetMeterFill(warningDb, m_meterDisplayType);
            m_cautionFill = MeterTableScale.GetMeterFill(cautionDb, m_meterDisplayType);

            UpdateBrush();
            CallBrushChanged();
        }

        protected override void UpdateBrush()
        {
            CreateBrushFromBreakPoints(m_warningFill, m_cautionFill, false, false, true);
        }

        protected override void CallBrushChanged()
        {
            BarBrushChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler BarBrushChanged;
    }
}
