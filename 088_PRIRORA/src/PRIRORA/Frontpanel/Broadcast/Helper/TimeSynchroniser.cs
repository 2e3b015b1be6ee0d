namespace PRIRORA.Frontpanel.Broadcast.Helper
{
    using System;
    using System.Diagnostics;

    using NetworkTypes;
    using Severity;
    using PRIRORA.Utils.NativeInterop.Win32;

    /// <summary>
    /// A Helper class that provides functions for synchronising
    /// the system time.
    /// </summary>
    public static class TimeSynchroniser
    {
        private static readonly SeverityTraceSource s_log = new SeverityTraceSource("TimeSynchroniser");

        /// <summary>
        /// Sets the system time to be the same as the time provided in the passed in
        /// DateTimeEventArgs.
        /// 
        /// The event should contain the utc time as set on the monitoring module.
        /// </summary>
        /// <param name="valueEventArgs">An event args containing the time to set the system time to.</param>
        public static void SynchroniseTimeToAudioServer(ValueEventArgs valueEventArgs)
        {
            // First try convert the parameter to the type we expect
            if (!(valueEventArgs is DateTimeEventArgs dateTimeEventArgs))
            {
                // Early out
                return;
            }

            // The doc comment says the value is UTC, but it is written below with SetLocalTime, so
            // it is applied as local time.
            DateTime newTime = dateTimeEventArgs.CurrentTime;

            try
            {
                // Milliseconds are not copied, so the set time is truncated to whole seconds.
                SYSTEMTIME systemTime = new SYSTEMTIME
                {
                    wYear = (ushort)newTime.Year,
                    wMonth = (ushort)newTime.Month,
                    wDay = (ushort)newTime.Day,
                    wHour = (ushort)newTime.Hour,
                    wMinute = (ushort)newTime.Minute,
                    wSecond = (ushort)newTime.Second,
                    wDayOfWeek = (ushort)newTime.DayOfWeek,
                };

                // The wrapper's result is treated as a Win32 error code: zero means success,
                // anything else is logged.
                int setLocalTimeError = Kernel32.SetLocalTime(ref systemTime);

                if (setLocalTimeError != 0)
                {
                    s_log.TraceEvent(TraceEventType.Error, 0, $"An error occurred while synchronising system time with Audio Server. Win32 error {setLocalTimeError}");
                }
                else
                {
                    s_log.TraceEvent(TraceEventType.Information, 0, $"System time successfully synchronised with Audio Server.");
                }
            }
            catch (Exception e)
            {
                // Failures are only logged; the caller is never told whether the clock was set.
                s_log.TraceEvent(TraceEventType.Error, 0, e.Message);
            }
        }
    }
}
