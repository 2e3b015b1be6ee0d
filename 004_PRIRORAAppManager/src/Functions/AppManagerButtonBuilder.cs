/*
 * Creates the launch, loading and state assigner functions for one application, all bound to the
 * same start sequencer id. Their names are the prefix plus Launch, Loading and State; for example,
 * Editor gives EditorLaunch, EditorLoading and EditorState. The builder stores none of the
 * instances, but the loading and state functions stay referenced through their event
 * subscriptions.
 */
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AppManager.Functions
{
    public class AppManagerButtonBuilder
    {
        public AppManagerButtonBuilder(string appName, string systemStartSequencerId, LoadMinimisedFunction loadMinimisedFunction)
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "the AppManagerButtonBuilder functions are being created");
            new AppLauncherFunction(appName + "Launch", systemStartSequencerId, new[] { "Press To Start" }, loadMinimisedFunction);
            new AppLoadingFunction(appName + "Loading", systemStartSequencerId, new[] { "Loading" });
            new AppButtonStateFunction(appName + "State", systemStartSequencerId, new[] { "State" });
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "the AppManagerButtonBuilder functions have been created");
        }

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(AppManagerButtonBuilder));
    }
}
