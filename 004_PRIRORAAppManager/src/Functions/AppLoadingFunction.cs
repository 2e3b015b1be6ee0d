/*
 * A read-only detailed-bar function, starting at 0, that forwards one application's loading
 * percentage from each detailed progress event to its displays. Unlike the state function, it
 * keeps no previous value. Every event that contains the application is traced and sent, even when
 * the percentage repeats.
 */
using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.SystemStartSequencerService;

namespace PRIRORA.AppManager.Functions
{
    public class AppLoadingFunction : ReadonlyRealAssignerFunction
    {
        readonly string appIdentifier;

        public AppLoadingFunction(string funcName, string appId, string[] legends)
            : base(funcName, AssignerRegularity.Local, 0, 0, DisplayAs.DetailedBar, 0, 0d, 100d) // Initial value of AI is 0.
        {
            appIdentifier = appId;
            AddLegends(legends);
            SystemStartSequencerClient.Instance.DetailedProgressReceived += ProgressChanged;
        }
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(AppLoadingFunction));

        public void ProgressChanged(object sender, DetailedProgressEventArgs e)
        {
            Progress progress;
            // Events that lack this application's identifier leave the bar at its last value.
            if (!e.Progresses.TryGetValue(appIdentifier, out progress))
                return;

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "New app loading progress received, app: " + appIdentifier + "   loading: " + progress.ProgressPercent);
            SendToDisplays(new RealValueEventArgs(progress.ProgressPercent));
        }

        /// <summary>
        /// Incoming values are ignored; the bar is driven only by progress events.
        /// </summary>
        protected override void Input(ValueEventArgs e) { }
    }
}
