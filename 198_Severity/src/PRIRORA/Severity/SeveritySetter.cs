using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.UtilsLib;

namespace PRIRORA.Severity
{
    /// <summary>
    ///     Holds the process's trace sources and writes their lines, one line each, to the console writer and to
    ///     the process's log file ("name_time_Debug.log"). A log file that grows past <see cref="MaxLogFileSize"/> is
    ///     closed, a new one is opened ("..._Cont.log"), and the closed one is offered for archiving.
    /// </summary>
    public class SeveritySetter
    {
        public const long MaxLogFileSize = 10 * 1024 * 1024;

        private readonly object m_lock = new object();
        private readonly SeverityListener m_listener;
        private TextWriter m_consoleWriter;
        private StreamWriter m_logFile;
        private string m_logFilePath;
        private string m_logDir;
        private string m_logName;

        private SeveritySetter()
        {
            m_listener = new SeverityListener(this);
        }

        public event EventHandler<FileCanBeArchivedEventArgs> FileAvailableForArchiving;

        /// <summary>
        ///     Opens the log file in <paramref name="currentLogFileDir"/>; the files that earlier runs of this process
        ///     left there move to <paramref name="baseLogFileDir"/> and are offered for archiving.
        /// </summary>
        public void EarlyInit(string baseLogFileDir, string currentLogFileDir, string extraLogIdentifier)
        {
            m_logDir = currentLogFileDir;
            m_logName = Process.GetCurrentProcess().ProcessName +
                        (string.IsNullOrEmpty(extraLogIdentifier) ? "" : "_" + extraLogIdentifier);
            Directory.CreateDirectory(baseLogFileDir);
            Directory.CreateDirectory(currentLogFileDir);
            foreach (var old in Directory.GetFiles(currentLogFileDir, m_logName + "_*.log"))
            {
                var moved = Path.Combine(baseLogFileDir, Path.GetFileName(old));
                File.Move(old, moved);
                FileAvailableForArchiving?.Invoke(this, new FileCanBeArchivedEventArgs(moved));
            }

            OpenLogFile();
        }

        /// <summary>From now on console lines go to <paramref name="consoleWriter"/>.</summary>
        public void LateInit(TextWriter consoleWriter)
        {
            m_consoleWriter = consoleWriter;
        }

        /// <summary>Writes the source's lines from now on.</summary>
        public void Add(TraceSource source)
        {
            // Not under m_lock: the listener collection takes the global trace lock, which a trace on another thread
            // holds while it waits for m_lock to write its line.
            source.Listeners.Remove("Default");
            if (!source.Listeners.Contains(m_listener))
                source.Listeners.Add(m_listener);
        }

        private void OpenLogFile()
        {
            var buildType = ProcessUtil.IsInDevelopmentMode ? "Debug" : "Release";
            m_logFilePath = Path.Combine(m_logDir, $"{m_logName}_{DateTime.Now:yyyyMMdd_HHmmss_fff}_{buildType}{(m_logFile == null ? "" : "_Cont")}.log");
            m_logFile = new StreamWriter(new FileStream(m_logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
            Singleton<FileSizeMonitor>.Instance.StartMonitoringFile(m_logFilePath, MaxLogFileSize, (s, e) => RollLogFile());
        }

        private void RollLogFile()
        {
            string closed;
            lock (m_lock)
            {
                if (m_logFile == null)
                    return;
                closed = m_logFilePath;
                Singleton<FileSizeMonitor>.Instance.StopMonitoringFile(closed);
                m_logFile.Dispose();
                OpenLogFile();
            }

            FileAvailableForArchiving?.Invoke(this, new FileCanBeArchivedEventArgs(closed));
        }

        internal void WriteLine(string line)
        {
            lock (m_lock)
            {
                (m_consoleWriter ?? Console.Out).WriteLine(line);
                m_logFile?.WriteLine(line);
            }
        }

        /// <summary>Turns each traced event into one line: time, level, source name and message.</summary>
        private class SeverityListener : TraceListener
        {
            private readonly SeveritySetter m_setter;

            public SeverityListener(SeveritySetter setter) : base("Severity")
            {
                m_setter = setter;
            }

            public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
            {
                if (Filter != null && !Filter.ShouldTrace(eventCache, source, eventType, id, format, args, null, null))
                    return;
                var message = args == null || args.Length == 0 ? format : string.Format(format, args);
                m_setter.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {eventType} {source}: {message}");
            }

            public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
            {
                TraceEvent(eventCache, source, eventType, id, message, null);
            }

            public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
            {
                TraceEvent(eventCache, source, eventType, id, data?.ToString(), null);
            }

            public override void Write(string message) => m_setter.WriteLine(message);

            public override void WriteLine(string message) => m_setter.WriteLine(message);
        }
    }
}
