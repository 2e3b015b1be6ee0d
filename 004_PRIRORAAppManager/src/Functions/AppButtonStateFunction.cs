/*
 * An LED-switch assigner function that shows one application's progress status, taken from the
 * start sequencer's detailed progress events. The constructor seeds currentStatus with
 * InvalidStatus, the same value given to the base as default, and subscribes to
 * DetailedProgressReceived. Each event is searched for this function's app identifier. A status
 * that differs from currentStatus is stored, traced and sent to displays.
 */
using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.SystemStartSequencerService;

namespace PRIRORA.AppManager.Functions
{
    public class AppButtonStateFunction : AssignerFunction
    {
        readonly string appIdentifier;

        public AppButtonStateFunction(string funcName, string appId, string[] legends)
            : base(funcName, AssignerRegularity.Local, 0, 0, DisplayAs.LedSwitch, new EnumValueEventArgs<ProgressStatus>(DefaultStatus), InputValidity.Secure, OutputValidity.Secure, DisplayUnits.On, LedColourType.Green)
        {
            appIdentifier = appId;
            AddLegends(legends);
            // The initial reading is the same as the default value
            currentStatus = DefaultStatus;
            SystemStartSequencerClient.Instance.DetailedProgressReceived += ProgressUpdate;
        }
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(AppButtonStateFunction), System.Diagnostics.SourceLevels.Information);
        const ProgressStatus DefaultStatus = ProgressStatus.InvalidStatus;
        ProgressStatus currentStatus;

        public void ProgressUpdate(object sender, DetailedProgressEventArgs e)
        {
            Progress progress;
            // Events without an entry for this application are ignored and leave currentStatus
            // unchanged.
            if (!e.Progresses.TryGetValue(appIdentifier, out progress))
                return;

            // if Status is the same as previous then we don't need to update
            if (progress.Status == currentStatus)
                return;

            // The status is stored before sending, so a later event with the same status is
            // dropped by the check above.
            currentStatus = progress.Status;
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "New app state changed, app: " + appIdentifier + "   state: " + currentStatus);
            SendToDisplays(new EnumValueEventArgs<ProgressStatus>(currentStatus));
        }

        /// <summary>
        /// Incoming values are ignored; status comes only from progress events.
        /// </summary>
        protected override void Input(ValueEventArgs e) { }
    }
}
