using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Initialisation;

namespace PRIRORA.RalneRen.Platform.Telnet
{
    public class TelnetAccessControl
    {
        /// <summary>
        /// Assigns a hidden automatic control to the TelnetAccess function and follows its display
        /// value.
        /// </summary>
        public TelnetAccessControl(AssignerLib.Assigner assigner)
        {
            var assignerControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.Hidden, 0);
            assignerControl.DisplayChanged += DisplayChanged;
            assigner.AssignByName(assignerControl, "TelnetAccess", AssignerRegularity.SystemStart, 0, 0, functionLocation: AssignerFunctionLocation.RalneRen);
        }

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TelnetAccessControl", SourceLevels.Information);

        void DisplayChanged(object sender, ValueEventArgs e)
        {
            var ledValue = e as LedValueEventArgs;
            // Values that are not LED values are ignored and leave telnet unchanged.
            if (ledValue == null)
                return;
            // Only LedOn enables telnet. Every other LED status disables it.
            var newMode = ledValue.LedStatus == LedStatus.LedOn;
            s_trace.TraceEvent(TraceEventType.Information, 0, "setting telnet enabled to {0}", newMode);
            TelnetAndSeverityInit.SetTelnetEnabled(newMode);
        }
    }
}
