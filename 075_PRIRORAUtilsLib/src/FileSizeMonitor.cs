using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Singleton class which monitors the aggregated size of a directory or the size of a file. When it detects that the
    ///     files have exceeded a size beyond what it is configured to monitor for, it raises an event allowing triggering of
    ///     further actions such as self-cleaning. Files are only added when their size is persisted in their size counter,
    ///     e.g. if binary data is written to a file and its size is not yet updated, it wil not be monitored until after a
    ///     flush has been performed or the file closed.
    /// </summary>
    public class FileSizeMonitor : Singleton<FileSizeMonitor>
    {
        /// <summary>
        /// Each monitor checks one path and raises its handler; exceptions are kept inside
        /// PerformMonitoring.
        /// </summary>
        private interface IMonitors
        {
            void PerformMonitoring();
        }

        /// <summary>
        /// Optional; while null, failures of the polling thread are not traced.
        /// </summary>
        public void SetTraceSource(TraceSource traceSource)
        {
            m_traceSource = traceSource;
        }

        /// <summary>
        /// Starts the polling thread on first use. Adding the same path twice creates two monitors,
        /// each raising its handler.
        /// </summary>
        public void StartMonitoringFile(string filePath, long maxSize, EventHandler maxSizeExceededEventHandler)
        {
            CreatePollingThreadIfNecessary();

            lock (m_monitorLock)
            {
                m_monitors.Add(new FileMonitor(filePath, maxSize, maxSizeExceededEventHandler));
            }
        }

        public void StopMonitoringFile(string filePath)
        {
            lock (m_monitorLock)
            {
                // Removes every file monitor with that exact path (ordinal, case-sensitive),
                // including duplicates; an unknown path is ignored.
                m_monitors.RemoveAll(monitor => monitor is FileMonitor && string.Equals(((FileMonitor) monitor).FilePath, filePath, StringComparison.Ordinal));
            }
        }

        public void StartMonitoringDirectory(string directoryPath, Func<FileInfo, bool> fileShouldBeIncluded, long maxSize,
            EventHandler maxSizeExceededEventHandler)
        {
            CreatePollingThreadIfNecessary();

            lock (m_monitorLock)
            {
                m_monitors.Add(new DirectoryMonitor(directoryPath, fileShouldBeIncluded, maxSize,
                    maxSizeExceededEventHandler));
            }
        }

        public void StopMonitoringDirectory(string directoryPath)
        {
            lock (m_monitorLock)
            {
                m_monitors.RemoveAll(
                    monitor => monitor is DirectoryMonitor && string.Equals(((DirectoryMonitor)monitor).DirectoryPath, directoryPath, StringComparison.Ordinal));
            }
        }

        private class FileMonitor : IMonitors
        {
            public FileMonitor(string filePath, long maxSize, EventHandler maxSizeExceededEventHandler)
            {
                FilePath = filePath;
                MaxSize = maxSize;
                MaxSizeExceededEventHandler = maxSizeExceededEventHandler;
            }

            public string FilePath { get; }

            private long MaxSize { get; }

            private EventHandler MaxSizeExceededEventHandler { get; }

            public void PerformMonitoring()
            {
                try
                {
                    // A missing file counts as zero bytes; the length is scaled by
                    // FileLengthToDiskSize before comparing, so 1000 bytes is measured as 1050.
                    long fileSize = File.Exists(FilePath) ? FileSizeUtils.FileLengthToDiskSize(new FileInfo(FilePath).Length) : 0;

                    if (fileSize > MaxSize)
                    {
                        // Fires on every poll, about every 10 s, for as long as the size stays
                        // above MaxSize; the sender is null. Any exception, including one from the
                        // handler, is swallowed so the other monitors still run.
                        MaxSizeExceededEventHandler.Invoke(null, EventArgs.Empty);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private class DirectoryMonitor : IMonitors
        {
            public DirectoryMonitor(string directoryPath, Func<FileInfo, bool> fileShouldBeIncluded, long maxSize, EventHandler maxSizeExceededEventHandler)
            {
                DirectoryPath = directoryPath;
                FileShouldBeIncluded = fileShouldBeIncluded;
                MaxSize = maxSize;
                MaxSizeExceededEventHandler = maxSizeExceededEventHandler;
            }

            public string DirectoryPath { get; }

            private Func<FileInfo, bool> FileShouldBeIncluded { get; }

            private long MaxSize { get; }

            private EventHandler MaxSizeExceededEventHandler { get; }

            public void PerformMonitoring()
            {
                try
                {
                    var directoryInfo = new DirectoryInfo(DirectoryPath);
                    // A missing directory is skipped without raising the handler.
                    if (directoryInfo.Exists)
                    {
                        // Only files directly in the directory are counted, not subdirectories;
                        // the total is scaled once, after summing.
                        var directorySize = directoryInfo.EnumerateFiles().Where(FileShouldBeIncluded).Sum(fileInfo => fileInfo.Length);

                        if (FileSizeUtils.FileLengthToDiskSize(directorySize) > MaxSize)
                        {
                            MaxSizeExceededEventHandler.Invoke(null, EventArgs.Empty);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void PollingThread()
        {
            try
            {
                ThreadManager.Add();

                // Runs until either shutdown flag is set; once it exits it is never restarted,
                // because m_pollingThread stays non-null.
                while (!LifetimeManagement.ApplicationHasBegunShuttingDown && !LifetimeManagement.ApplicationIsShuttingDown)
                {
                    // shallow copy monitors in case a monitor is removed.
                    var monitors = new List<IMonitors>(m_monitors.Count);
                    lock (m_monitorLock)
                    {
                        monitors.AddRange(m_monitors);
                    }

                    // run monitors after releasing lock on the former monitors collection.
                    foreach (var monitor in monitors)
                    {
                        // Handlers run on this polling thread, so a slow handler delays every
                        // later check.
                        monitor.PerformMonitoring();
                    }

                    Thread.Sleep(ThreadPollingPeriodMs);
                }
            }
            catch (Exception ex)
            {
                // Only exceptions escaping the loop itself reach here, and they end the thread.
                m_traceSource?.TraceEvent(TraceEventType.Error, 0, "FileSizeMonitor polling thread exception: {0}", ex);
            }
        }

        private void CreatePollingThreadIfNecessary()
        {
            if (m_pollingThread == null)
            {
                m_pollingThread = new Thread(PollingThread)
                {
                    // Keep this thread as a background one so that it doesn't stop the app from closing gracefully when it's the only thread left running.
                    IsBackground = true,
                    Name = "File Size Monitor Polling Thread"
                };

                m_pollingThread.Start();
            }
        }

        private const int ThreadPollingPeriodMs = 10000;

        private readonly object m_monitorLock = new object();
        private readonly List<IMonitors> m_monitors = new List<IMonitors>();

        private TraceSource m_traceSource = null;
        private Thread m_pollingThread;
    }
}
