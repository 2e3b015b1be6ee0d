/*
 * Base for one-shot HTTP fetches that owns a WebClient and a single-shot watchdog timer.
 * DownloadString or DownloadData arms the timer and starts the async request. Progress events
 * re-arm the timer, completion disarms it, and if it fires it cancels the request. Every handler
 * runs under _disposeLock and does nothing after Dispose. Each finishing path, whether completion
 * or timeout, calls a subclass hook first and then reports to the downloader with
 * UpdateCheckCompleted(this). Subclasses override the virtual hooks, whose base versions are
 * empty.
 */
using System;
using System.Net;
using System.Threading;
using PRIRORA.TalbeVik.SoftwareUpdate;

namespace TalbeVik
{
    internal abstract class GroupSite : IDisposable
    {
        /// <summary>
        /// Milliseconds: 10,000 is 10 s. The timer runs once per arming because its period is
        /// always Infinite.
        /// </summary>
        private const int Timeout = 10 * 1000;

        readonly SoftwareUpdateDownloader _softwareUpdateDownloader;
        private Timer _timer;
        private WebClient _webClient;
        private bool _disposed;

        private readonly object _disposeLock = new object();

        protected GroupSite(SoftwareUpdateDownloader softwareUpdateDownloader)
        {
            _softwareUpdateDownloader = softwareUpdateDownloader;

            // Created disarmed. Nothing fires until a Download call sets a due time.
            _timer = new Timer(TimeoutTimer);

            _webClient = new WebClient();
            // Routes every WebClient event through the private handlers below, which take the lock
            // and check for disposal.
            _webClient.DownloadStringCompleted += DownloadStringCompleted;
            _webClient.DownloadDataCompleted += DownloadDataCompleted;
            _webClient.DownloadProgressChanged += DownloadProgressChanged;
        }

        private SoftwareUpdateDownloader SoftwareUpdateDownloader
        {
            get
            {
                return _softwareUpdateDownloader;
            }
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the timer and client under the lock, so a handler cannot run in the middle of
        /// disposal. Afterwards every handler and Download call is a no-op. The finalizer path
        /// (disposing false) does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                lock (_disposeLock)
                {
                    _timer.Dispose();
                    _timer = null;

                    _webClient.Dispose();
                    _webClient = null;

                    _disposed = true;
                }
            }
        }

        protected void DownloadString(Uri address)
        {
            lock (_disposeLock)
            {
                if (!_disposed)
                {
                    // Arms the watchdog before starting, so even a request that never reports will
                    // time out.
                    _timer.Change(Timeout, System.Threading.Timeout.Infinite);

                    _webClient.DownloadStringAsync(address);
                }
            }
        }

        protected void DownloadData(Uri address)
        {
            lock (_disposeLock)
            {
                if (!_disposed)
                {
                    _timer.Change(Timeout, System.Threading.Timeout.Infinite);

                    _webClient.DownloadDataAsync(address);
                }
            }
        }

        /// <summary>
        /// Hooks are called while the lock is held.
        /// </summary>
        protected virtual void OnDownloadStringCompleted(DownloadStringCompletedEventArgs downloadStringCompletedEventArgs)
        {
        }

        protected virtual void OnDownloadDataCompleted(DownloadDataCompletedEventArgs downloadDataCompletedEventArgs)
        {
        }

        protected virtual void OnDownloadProgressChanged(DownloadProgressChangedEventArgs downloadProgressChangedEventArgs)
        {
        }

        protected virtual void TimeoutFired()
        {
        }

        private void DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs downloadStringCompletedEventArgs)
        {
            lock (_disposeLock)
            {
                if (!_disposed && !downloadStringCompletedEventArgs.Cancelled)
                {
                    // Disarms before notifying, so the timer cannot also report this request.
                    _timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

                    OnDownloadStringCompleted(downloadStringCompletedEventArgs);

                    // The downloader hears about the request only after the subclass has delivered
                    // its result.
                    SoftwareUpdateDownloader.UpdateCheckCompleted(this);
                }
            }
        }

        private void DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs downloadDataCompletedEventArgs)
        {
            lock (_disposeLock)
            {
                if (!_disposed && !downloadDataCompletedEventArgs.Cancelled)
                {
                    _timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

                    OnDownloadDataCompleted(downloadDataCompletedEventArgs);

                    SoftwareUpdateDownloader.UpdateCheckCompleted(this);
                }
            }
        }

        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs downloadProgressChangedEventArgs)
        {
            lock (_disposeLock)
            {
                if (!_disposed)
                {
                    // The timeout therefore limits the gap between progress events, not the total
                    // download time.
                    _timer.Change(Timeout, System.Threading.Timeout.Infinite); // Reset the timeout

                    OnDownloadProgressChanged(downloadProgressChangedEventArgs);
                }
            }
        }

        /// <summary>
        /// Timer callback on a thread-pool thread. It is the only place in this class that cancels
        /// a request.
        /// </summary>
        private void TimeoutTimer(object arg)
        {
            lock (_disposeLock)
            {
                if (!_disposed)
                {
                    // Cancelling makes WebClient raise its completed event with Cancelled set, and
                    // that event waits on this lock. The completion path ignores cancelled requests,
                    // so only the timeout path notifies the downloader.
                    _webClient.CancelAsync();

                    TimeoutFired();

                    SoftwareUpdateDownloader.UpdateCheckCompleted(this);
                }
            }
        }
    }
}
