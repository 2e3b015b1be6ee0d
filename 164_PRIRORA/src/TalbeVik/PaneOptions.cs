/*
 * Runs one HTTP request through a WebClient, guarded by a one-shot watchdog timer. A subclass
 * calls StartDownloadString or StartDownloadData, which arms the timer for ten seconds. Each
 * progress event re-arms it, and completion stops it. Completion, progress and timeout are passed
 * to virtual hooks, and after completion or timeout this object is handed to the downloader's
 * ChangeAspect. Every handler takes the same lock and does nothing once disposed, so hooks run one
 * at a time and never after Dispose has finished.
 */
using System;
using System.Net;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.SoftwareUpdate;
using PRIRORA.UtilsLib;

namespace TalbeVik
{
    internal abstract class PaneOptions : IDisposable
    {
        private static readonly SeverityTraceSource traceSource = new("SoftwareUpdateWorker", System.Diagnostics.SourceLevels.Information);
        /// <summary>
        /// The watchdog cancels the request after ten seconds with no start, progress event or
        /// completion.
        /// </summary>
        private const int WatchdogTimeoutMs = 10000;
        private readonly object syncRoot = new();
        private readonly SoftwareUpdateDownloader softwareUpdateDownloader;
        private Timer watchdogTimer;
        private WebClient webClient;
        private bool disposed;

        private SoftwareUpdateDownloader SoftwareUpdateDownloader
        {
            get
            {
                return softwareUpdateDownloader;
            }
        }

        protected PaneOptions(SoftwareUpdateDownloader downloader)
        {
            softwareUpdateDownloader = downloader;
            // Created without a due time, so the timer stays idle until a Start method arms it.
            watchdogTimer = new Timer(WatchdogTimerElapsed);

            webClient = new WebClient();
            webClient.DownloadStringCompleted += WebClientDownloadStringCompleted;
            webClient.DownloadDataCompleted += WebClientDownloadDataCompleted;
            webClient.DownloadProgressChanged += WebClientDownloadProgressChanged;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes any later Dispose call do nothing.
            if (disposing && !disposed)
            {
                lock (syncRoot)
                {
                    // Because disposed is set under the lock, any handler that takes the lock
                    // afterwards sees it and skips the nulled timer and client.
                    watchdogTimer.Dispose();
                    watchdogTimer = null;

                    webClient.Dispose();
                    webClient = null;

                    disposed = true;
                }
            }
        }

        protected void StartDownloadString(Uri address)
        {
            lock (syncRoot)
            {
                if (!disposed)
                {
                    // Change(timeout, -1) fires once and never repeats. The timer is armed before
                    // the request starts, so a request that raises no event at all still times
                    // out.
                    watchdogTimer.Change(WatchdogTimeoutMs, -1);
                    webClient.DownloadStringAsync(address);
                }
            }
        }

        protected void StartDownloadData(Uri address)
        {
            lock (syncRoot)
            {
                if (!disposed)
                {
                    watchdogTimer.Change(WatchdogTimeoutMs, -1);
                    webClient.DownloadDataAsync(address);
                }
            }
        }

        protected virtual void OnDownloadStringCompleted(DownloadStringCompletedEventArgs e)
        {
        }

        protected virtual void OnDownloadDataCompleted(DownloadDataCompletedEventArgs e)
        {
        }

        protected virtual void OnDownloadProgressChanged(DownloadProgressChangedEventArgs e)
        {
        }

        protected virtual void OnTimedOut()
        {
        }

        private void WebClientDownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            lock (syncRoot)
            {
                if (!disposed)
                {
                    // A due time of -1 stops the timer, so the watchdog cannot fire after the
                    // result has been delivered.
                    watchdogTimer.Change(-1, -1);
                    OnDownloadStringCompleted(e);
                    // Called after the hook, so the subclass has delivered its result before the
                    // downloader is told.
                    SoftwareUpdateDownloader.ChangeAspect(this);
                }
            }
        }

        private void WebClientDownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            lock (syncRoot)
            {
                if (!disposed)
                {
                    watchdogTimer.Change(-1, -1);
                    OnDownloadDataCompleted(e);
                    SoftwareUpdateDownloader.ChangeAspect(this);
                }
            }
        }

        private void WebClientDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            lock (syncRoot)
            {
                if (!disposed)
                {
                    // Each progress event restarts the full ten seconds, so a slow but steady
                    // download is not cut off.
                    watchdogTimer.Change(WatchdogTimeoutMs, -1);
                    OnDownloadProgressChanged(e);
                }
            }
        }

        private void WatchdogTimerElapsed(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SoftwareUpdateWorker.DownloadDataWatchdogTimerTimedOut");

                lock (syncRoot)
                {
                    if (!disposed)
                    {
                        // The request is cancelled before OnTimedOut reports the failure.
                        webClient.CancelAsync();
                        OnTimedOut();
                        SoftwareUpdateDownloader.ChangeAspect(this);
                    }
                }
            }
            catch (Exception ex)
            {
                ((System.Diagnostics.TraceSource)traceSource).TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"DownloadDataWatchdogTimerTimedOut failed with {ex}");

                // The exception is rethrown only when
                // ProcessUtil.UnhandledExceptionsTerminateProcess is true; otherwise it is only
                // traced.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                // Runs on every path, so the thread's debug name does not outlive this callback.
                ThreadManager.ClearDebugName();
            }
        }
    }
}
