/*
 * Turns the machine off by launching the Windows shutdown command, tracing the request and any
 * failure to start it.
 */
using System.Diagnostics;

using PRIRORA.Severity;

namespace PRIRORA.TalbeVik.Platform
{
    public static class PowerManagement
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("PowerManagement", SourceLevels.Information);

        public static void PowerOff()
        {
            trace.TraceInformation("Powering off.");
            try
            {
                // -p powers off the local computer at once and -f forces running applications to
                // close; no window and no shell are used. A failure to start the process is traced
                // and swallowed, so callers get no signal that power-off did not begin.
                System.Diagnostics.Process.Start(new ProcessStartInfo("shutdown", "-p -f")
                {
                    CreateNoWindow = true,
                    UseShellExecute = false
                });
            }
            catch (System.Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Error while trying to power off: {0}", exception);
            }
        }
    }
}
