/*
 * Maps each status message duration to a number of seconds, with Persistent mapped to 0. A
 * duration with no entry is logged as a warning and falls back to Standard's value, 15.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.NetworkTypes
{
    public static class StatusMessageDurationHelper
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("StatusMessageDurationHelper", SourceLevels.Warning);

        private static readonly Dictionary<MsgAssignerArgs.StatusMessageDuration, int> s_durationMap = new Dictionary<MsgAssignerArgs.StatusMessageDuration, int>
        {
            {MsgAssignerArgs.StatusMessageDuration.Persistent, 0},
            {MsgAssignerArgs.StatusMessageDuration.Short, 5},
            {MsgAssignerArgs.StatusMessageDuration.Standard, 15},
            {MsgAssignerArgs.StatusMessageDuration.Long, 25}
        };

        public static int GetDurationInSeconds(this MsgAssignerArgs.StatusMessageDuration duration)
        {
            int result;
            if (s_durationMap.TryGetValue(duration, out result))
            {
                return result;
            }
            s_trace.TraceEvent(TraceEventType.Warning, 0, "Could not find StatusMessageDuration {0}", duration);
            // The fallback looks up Standard through this same method, so Standard must stay in
            // the map or the two methods would call each other without end.
            return GetDefaultMessgeDurationInSeconds();
        }

        public static int GetDefaultMessgeDurationInSeconds()
        {
            return GetDurationInSeconds(MsgAssignerArgs.StatusMessageDuration.Standard);
        }
    }
}
