/*
 * Builds the colored brush for a vertical signal bar from the warning and caution break points of
 * one meter display type. It rebuilds the brush when the system settings report new break points.
 * Listeners learn of a new brush through BarBrushChanged, which the base class raises through
 * CallBrushChanged and which is also raised directly after a settings change. Subscribe and
 * Unsubscribe must be paired, because the settings viewer's event keeps the builder reachable
 * while subscribed.
 */
using System;
using System.Windows.Controls;

using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class SignalMeterBarBrushBuilder : MeterBarBrushBuilder
    {
        public SignalMeterBarBrushBuilder(MeterDisplayType type)
            : base(type, Orientation.Vertical)
        {
        }

        #region BarBrushChanged Event
        public event EventHandler BarBrushChanged;
        #endregion BarBrushChanged Event

        protected override void UpdateBrush()
        {
            SectionBreakPoints breakPoints = MeterBreakPointDisplayValues.GetSectionBreakPoints(m_meterDisplayType);

            CreateBrushFromBreakPoints(
                breakPoints.WarningPoint,
                breakPoints.CautionPoint,
                breakPoints.WarningPointDisabled,
                breakPoints.CautionPointDisabled,
                false);
        }

        protected override void CallBrushChanged()
        {
            BarBrushChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SubscribeToBreakPointUpdates()
        {
            // If no settings viewer exists at this point, nothing is subscribed and no break-point
            // updates arrive unless this is called again.
            if (SystemSettingsViewer.TheSettingsViewer != null)
            {
                SystemSettingsViewer.TheSettingsViewer.MeterBreakPointsChanged +=
                    SignalMeterBarBrushBuilder_MeterBreakPointsChanged;
            }
        }

        public void UnsubscribeToBreakPointUpdates()
        {
            if (SystemSettingsViewer.TheSettingsViewer != null)
            {
                SystemSettingsViewer.TheSettingsViewer.MeterBreakPointsChanged -=
                    SignalMeterBarBrushBuilder_MeterBreakPointsChanged;
            }
        }

        private void SignalMeterBarBrushBuilder_MeterBreakPointsChanged(object sender, EventArgs e)
        {
            // The brush is rebuilt first so that handlers of BarBrushChanged see the new brush.
            UpdateBrush();
            BarBrushChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
