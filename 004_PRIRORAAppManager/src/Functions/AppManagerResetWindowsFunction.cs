/*
 * A push-button assigner function that asks the start sequencer to reset window attributes for
 * every registered application. RegisterByAppId asserts that the id is a known start sequencer id
 * and appends it. A press flashes the display, traces the list and calls ResetWindowAttributes
 * once per id in registration order; a release turns the display off. Input that is not a switch
 * value is only traced as an error.
 */
using System.Linq;
using System.Collections.Generic;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SystemStartSequencerClientLib;

namespace PRIRORA.AppManager.Functions
{
    public class AppManagerResetWindowsFunction : AssignerFunction
    {
        /// <summary>
        /// Registered ids in order. Duplicates are kept, so an id registered twice is reset twice
        /// on each press.
        /// </summary>
        readonly List<string> appIds = new List<string>();

        public AppManagerResetWindowsFunction(string funcName, string[] legends)
            : base(funcName, AssignerRegularity.Local, 0, 0, DisplayAs.PushButton, null, InputValidity.Secure, OutputValidity.Secure, DisplayUnits.On, LedColourType.Green)
        {
            AddLegends(legends);
        }

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(AppManagerResetWindowsFunction));

        public void RegisterByAppId(string appId)
        {
            // The assertion runs before the add, so the id is checked against the start sequencer
            // ids before it joins the list.
            PriroraAssert.Assert(NetworkComponentTypeHelper.CheckSystemStartSequencerIdExists(appId));
            appIds.Add(appId);
        }

        protected override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs) // should be a SwitchEventArg
            {
                if (e == SwitchValueEventArgs.Press)
                {
                    // The list is empty in the trace when a press comes before any app is
                    // registered.
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"{nameof(AppManagerResetWindowsFunction)} {nameof(Input)} received event ({e}) for list ({string.Join(" ", appIds)})");

                    SendToDisplays(LedValueEventArgs.Flash);

                    // With no registered ids, a press does nothing beyond the flash and the trace.
                    appIds.ForEach(SystemStartSequencerClient.Instance.ResetWindowAttributes);
                }
                else if (e == SwitchValueEventArgs.Release)
                {
                    SendToDisplays(LedValueEventArgs.Off);
                }
            }
            else
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"{nameof(AppManagerResetWindowsFunction)} {nameof(Input)} was expecting SwitchValueEventArgs but instead received {e}");
        }
    }
}
