/*
 * Dims LEDs according to another control's LED state. The constructor creates a
 * DisplayIfValidEventAssignerControl for the named control and listens to its
 * DisplayIfValidChanged event. While that LED is lit, BrightnessFraction takes the configured
 * multiplier; otherwise it returns to 1, and BrightnessFractionChanged is raised only when the
 * fraction actually changes.
 */
using System;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public class LedDrivenLedDimmer : ILedDimmer
    {
        private static readonly SeverityTraceSource _sst = new SeverityTraceSource("LedDrivenDimmer", SourceLevels.Warning);

        public event EventHandler BrightnessFractionChanged;

        private double _brightnessFraction = 1;
        private readonly double _sourceOnBrightnessMult;

        public double BrightnessFraction
        {
            get => _brightnessFraction;
            private set => _brightnessFraction = value;
        }

        public LedDrivenLedDimmer(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, double brightnessFraction)
        {
            _sourceOnBrightnessMult = brightnessFraction;

            var assigner = new DisplayIfValidEventAssignerControl(controlName, controlRegularity, controlRegular, controlIndex);
            assigner.DisplayIfValidChanged += OnControlLedEvent;
        }

        private void OnControlLedEvent(object sender, ValueEventArgs e)
        {
            bool status = false;

            if (e is LedValueEventArgs ledValueEventArgs)
            {
                // A status counts as lit only when it is neither LedStatus.Off nor zero. A null
                // event counts as unlit without logging, and other value types log an error and
                // also count as unlit.
                status = ledValueEventArgs.LedStatus != LedStatus.Off && ledValueEventArgs.LedStatus != 0;
            }
            else if (e != null)
            {
                _sst.TraceEvent(TraceEventType.Error, "LED control received unsupported value {0}", e);
            }

            // For example, with a multiplier of 0.3, lit gives 0.3 and unlit gives 1.
            var targetBrightness = status ? _sourceOnBrightnessMult : 1;
            if (targetBrightness != BrightnessFraction)
            {
                BrightnessFraction = targetBrightness;
                BrightnessFractionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
