using System.Diagnostics;
using PRIRORA.UtilsLib;

namespace PRIRORA.Severity
{
    /// <summary>
    ///     A named trace source whose lines at or above its level go to the process's console and log file
    ///     (see <see cref="SeveritySetter"/>).
    /// </summary>
    public class SeverityTraceSource : TraceSource
    {
        /// <param name="register">False leaves the source unwritten (e.g. in a designer).</param>
        public SeverityTraceSource(string name, SourceLevels defaultLevel = SourceLevels.Warning, bool register = true)
            : base(name, defaultLevel)
        {
            Listeners.Clear();
            if (register)
                Singleton<SeveritySetter>.Instance.Add(this);
        }

        /// <summary>TraceEvent with event id 0.</summary>
        public void TraceEvent(TraceEventType eventType, string format, params object[] args)
        {
            TraceEvent(eventType, 0, format, args);
        }

        /// <summary>Traces that the process's start is complete and how long it took since startTime.</summary>
        public void StatupComplete(System.DateTime startTime)
        {
            TraceEvent(TraceEventType.Information, 0, "Startup complete in {0:F1} s", (System.DateTime.Now - startTime).TotalSeconds);
        }

        /// <summary>Traces the start of the process's run, with a line about the system it runs on.</summary>
        public void Begin(string systemInformation)
        {
            TraceEvent(TraceEventType.Information, 0, "Begin: {0}", systemInformation);
        }

        /// <summary>Traces the end of the process's run and flushes the source.</summary>
        public void End()
        {
            TraceEvent(TraceEventType.Information, 0, "End");
            Flush();
        }
    }
}
