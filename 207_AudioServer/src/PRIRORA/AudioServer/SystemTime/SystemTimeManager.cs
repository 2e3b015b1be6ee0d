using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.GUIUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.Utils.NativeInterop.Win32;

namespace PRIRORA.AudioServer.SystemTime
{
    /// <summary>
    /// The audio server's system clock: its date, time and time zone, and their synchronisation to an NTP server. Its
    /// functions are those the set-up menu's date and time page looks up (078's groups, all ControlStatic):
    /// "NtpIpAddress" (the NTP server, kept in the console storage), "NtpSyncToggle" (sync on/off, kept),
    /// "LastNtpConnectionSuccessful", "UpdateSystemTime" and "UpdateSystemDate" (the clock, and text that sets it),
    /// "UpdateSystemTimeZone" and "AvailableSystemTimeZones"; and "MasterSystemTime" (Master), the time the front
    /// panels set their own clocks to (025, 088's TimeSynchroniser). Setting the machine's clock or time zone needs the
    /// right to: without it the failure is logged and the clock stays as it was.
    /// </summary>
    public sealed class SystemTimeManager
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SystemTimeManager", SourceLevels.Information);

        private const string TimeFormat = "HH:mm:ss";
        private const string DateFormat = "dd/MM/yyyy";
        private const string TimeZonesKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Time Zones\";
        private const int NtpTimeoutMilliseconds = 3000;
        private static readonly TimeSpan NtpSyncPeriod = TimeSpan.FromHours(1);

        private readonly NtpServerAddressSetting m_ntpServerAddress;
        private readonly NtpSyncSetting m_ntpSync;
        private readonly ReadonlyLedAssignerFunction m_lastNtpConnectionSuccessful;
        private readonly TextAssignerFunction m_time;
        private readonly TextAssignerFunction m_date;
        private readonly TextAssignerFunction m_timeZone;
        private readonly MasterSystemTimeFunction m_masterSystemTime;
        private readonly Timer m_clockTimer;
        private readonly Timer m_ntpTimer;
        private readonly object m_ntpLock = new object();
        private DateTime m_lastClockTick;

        private SystemTimeManager()
        {
            DateTime now = DateTime.Now;
            m_lastClockTick = now;
            m_ntpTimer = new Timer(state => SyncToNtpServer());
            m_ntpServerAddress = new NtpServerAddressSetting(OnNtpSettingChanged);
            m_ntpSync = new NtpSyncSetting(OnNtpSettingChanged);
            m_lastNtpConnectionSuccessful = new ReadonlyLedAssignerFunction("LastNtpConnectionSuccessful", AssignerRegularity.ControlStatic, 0, 0, LedStatus.Off);
            m_time = new TextAssignerFunction("UpdateSystemTime", AssignerRegularity.ControlStatic, 0, 0,
                                              new TextValueEventArgs(now.ToString(TimeFormat, CultureInfo.InvariantCulture)), SetTimeFromText);
            m_date = new TextAssignerFunction("UpdateSystemDate", AssignerRegularity.ControlStatic, 0, 0,
                                              new TextValueEventArgs(now.ToString(DateFormat, CultureInfo.InvariantCulture)), SetDateFromText);
            m_timeZone = new TextAssignerFunction("UpdateSystemTimeZone", AssignerRegularity.ControlStatic, 0, 0,
                                                  new TextValueEventArgs(TimeZoneInfo.Local.DisplayName), SetTimeZone);
            new ReadonlyStringListAssignerFunction("AvailableSystemTimeZones", AssignerRegularity.ControlStatic, 0, 0,
                                                   new StringListValueEventArgs(TimeZoneInfo.GetSystemTimeZones().Select(zone => zone.DisplayName).ToList()));
            m_masterSystemTime = new MasterSystemTimeFunction(now);
            m_clockTimer = new Timer(state => OnClockTick(), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        /// <summary>The manager, once <see cref="MakeAssignerFunctions"/> has made it.</summary>
        public static SystemTimeManager TheInstance { get; private set; }

        /// <summary>Makes the manager and its functions (the server's "Init system time management" step).</summary>
        public static void MakeAssignerFunctions()
        {
            TheInstance = new SystemTimeManager();
        }

        /// <summary>The NTP server the clock is synchronised to (empty: none), as "NtpIpAddress" holds it.</summary>
        public string NtpServerIpAddress
        {
            get { return m_ntpServerAddress.CurrentTextValue.TxtValue ?? string.Empty; }
            set { m_ntpServerAddress.SetValue(new TextValueEventArgs(value)); }
        }

        /// <summary>Whether the clock is synchronised to the NTP server (at once, then hourly), as "NtpSyncToggle" holds it.</summary>
        public bool SyncSystemTimeToNtpEnabled
        {
            get { return m_ntpSync.CurrentBoolValue.BoolValue; }
            set { m_ntpSync.SetValue(BoolValueEventArgs.GetBoolValueEventArgs(value)); }
        }

        /// <summary>A change of either NTP setting syncs at once while sync is on; turning it off stops the syncs.</summary>
        private void OnNtpSettingChanged()
        {
            if (SyncSystemTimeToNtpEnabled)
            {
                m_ntpTimer.Change(TimeSpan.Zero, NtpSyncPeriod);
            }
            else
            {
                m_ntpTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        private void SyncToNtpServer()
        {
            lock (m_ntpLock)
            {
                if (!SyncSystemTimeToNtpEnabled)
                {
                    return;
                }
                string server = NtpServerIpAddress;
                bool successful = false;
                if (server.Length == 0)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "NTP sync is on but no NTP server is set.");
                }
                else
                {
                    try
                    {
                        DateTime utc = SntpClient.QueryUtc(server, NtpTimeoutMilliseconds);
                        successful = true;
                        s_trace.TraceEvent(TraceEventType.Information, 0, "NTP server {0} gives {1:u}.", server, utc);
                        SetSystemTime(utc.ToLocalTime());
                    }
                    catch (Exception exception)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "NTP request to {0} failed: {1}", server, exception.Message);
                    }
                }
                m_lastNtpConnectionSuccessful.SendLedStatusToDisplays(successful ? LedStatus.On : LedStatus.Off);
            }
        }

        private void SetTimeFromText(string text)
        {
            if (DateTime.TryParseExact(text, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time))
            {
                SetSystemTime(DateTime.Today + time.TimeOfDay);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "\"{0}\" is no time of the form {1}.", text, TimeFormat);
            }
            SendClockDisplays(DateTime.Now);
        }

        private void SetDateFromText(string text)
        {
            if (DateTime.TryParseExact(text, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                SetSystemTime(date.Date + DateTime.Now.TimeOfDay);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "\"{0}\" is no date of the form {1}.", text, DateFormat);
            }
            SendClockDisplays(DateTime.Now);
        }

        /// <summary>Sets the machine's clock; without the right to (or off Windows) the failure is only logged.</summary>
        private void SetSystemTime(DateTime localTime)
        {
            var systemTime = new SYSTEMTIME
            {
                wYear = (ushort)localTime.Year,
                wMonth = (ushort)localTime.Month,
                wDayOfWeek = (ushort)localTime.DayOfWeek,
                wDay = (ushort)localTime.Day,
                wHour = (ushort)localTime.Hour,
                wMinute = (ushort)localTime.Minute,
                wSecond = (ushort)localTime.Second,
                wMilliseconds = (ushort)localTime.Millisecond,
            };
            try
            {
                int error = Kernel32.SetLocalTime(ref systemTime);
                if (error != 0)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "The system time could not be set to {0:u}: Win32 error {1}.", localTime, error);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "System time set to {0:u}.", localTime);
                }
            }
            catch (Exception exception)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "The system time could not be set to {0:u}: {1}", localTime, exception.Message);
            }
            m_masterSystemTime.SendToDisplays(new DateTimeEventArgs(DateTime.Now));
        }

        /// <summary>The time zone of the name given (as "AvailableSystemTimeZones" lists them, or its id) becomes the machine's.</summary>
        private void SetTimeZone(string name)
        {
            TimeZoneInfo zone = TimeZoneInfo.GetSystemTimeZones().FirstOrDefault(z => z.DisplayName == name || z.Id == name);
            if (zone == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "No time zone is called \"{0}\".", name);
            }
            else
            {
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(TimeZonesKey + zone.Id))
                    {
                        var registryTimeZone = new Win32API.RegistryTimeZoneInformation();
                        if (key == null || !registryTimeZone.SetTimeZoneInfo(key.GetValue("TZI") as byte[]))
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, "The registry holds no information on time zone {0}.", zone.Id);
                        }
                        else
                        {
                            var timeZone = new Win32API.DynamicTimeZoneInformation();
                            timeZone.SetTimeZoneInfo((string)key.GetValue("Dlt"), (string)key.GetValue("Std"), zone.Id, registryTimeZone);
                            if (Win32API.UpdateSystemTimeZone(ref timeZone, out string errorMessage))
                            {
                                TimeZoneInfo.ClearCachedData();
                                s_trace.TraceEvent(TraceEventType.Information, 0, "Time zone set to {0}.", zone.Id);
                            }
                            else
                            {
                                s_trace.TraceEvent(TraceEventType.Error, 0, errorMessage);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "The time zone could not be set to {0}: {1}", zone.Id, exception.Message);
                }
            }
            m_timeZone.SendValue(TimeZoneInfo.Local.DisplayName);
            SendClockDisplays(DateTime.Now);
        }

        /// <summary>Each second the clock's texts, and each new minute the master system time.</summary>
        private void OnClockTick()
        {
            DateTime now = DateTime.Now;
            SendClockDisplays(now);
            if (now.Minute != m_lastClockTick.Minute || now.Hour != m_lastClockTick.Hour || now.Date != m_lastClockTick.Date)
            {
                m_masterSystemTime.SendToDisplays(new DateTimeEventArgs(now));
            }
            m_lastClockTick = now;
        }

        private void SendClockDisplays(DateTime now)
        {
            m_time.SendValue(now.ToString(TimeFormat, CultureInfo.InvariantCulture));
            m_date.SendValue(now.ToString(DateFormat, CultureInfo.InvariantCulture));
        }

        /// <summary>The NTP server's address, kept in the console storage.</summary>
        private sealed class NtpServerAddressSetting : TextGenericFunction
        {
            private readonly Action m_changed;

            public NtpServerAddressSetting(Action changed) : base(new TextValueEventArgs(string.Empty))
            {
                m_changed = changed;
                SetFunctions(new TextGenericAssignerFunction("NtpIpAddress", AssignerRegularity.ControlStatic, 0, 0, new[] { "NTP", "NTP Server" }, this),
                             new ConsoleStorageGenericStorage(this),
                             new NoGenericGrouping(this));
            }

            protected override void UpdateHardware()
            {
                m_changed();
            }
        }

        /// <summary>Whether the clock follows the NTP server (off at first), kept in the console storage.</summary>
        private sealed class NtpSyncSetting : BoolGenericFunction
        {
            private readonly Action m_changed;

            public NtpSyncSetting(Action changed) : base(BoolValueEventArgs.False)
            {
                m_changed = changed;
                SetFunctions(new SwitchGenericAssignerFunction("NtpSyncToggle", AssignerRegularity.ControlStatic, 0, 0, new[] { "NTPs", "NTP Sync" }, this),
                             new ConsoleStorageGenericStorage(this),
                             new NoGenericGrouping(this));
            }

            protected override void UpdateHardware()
            {
                m_changed();
            }
        }

        /// <summary>"MasterSystemTime": this server's time of day, for the front panels' clocks; it takes no input.</summary>
        private sealed class MasterSystemTimeFunction : AssignerFunction
        {
            public MasterSystemTimeFunction(DateTime now)
                : base("MasterSystemTime", AssignerRegularity.Master, 0, 0, DisplayAs.ReadOnlyText, new DateTimeEventArgs(now), InputValidity.NoInput, OutputValidity.Valid)
            {
            }

            protected override void Input(ValueEventArgs e)
            {
            }
        }
    }
}
