/*
 * Downloads one file as bytes from a fixed base address plus a relative path, starting in the
 * constructor. It forwards progress and a final result to two caller callbacks. The base class
 * calls the overridden hooks under its lock. The result is either success with the bytes, or
 * failure with a message and an empty array, including a failure for a timeout. Progress is
 * reported only as a running maximum, and exceptions from either callback are logged and
 * swallowed.
 */
using System;
using System.Diagnostics;
using System.Net;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.SoftwareUpdate;

namespace TalbeVik
{
    internal sealed class MethodResolver : GroupSite
    {
        /// <summary>
        /// Highest percentage seen so far. Reported progress never goes down.
        /// </summary>
        int _maxProgressPercentage;
        private readonly DownloadProgressChangedCallback _downloadProgressChanged;
        private readonly DownloadDataCompletedCallback _downloadDataCompleted;
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("UpdateFileDownloadWorker", SourceLevels.Information);

        public MethodResolver(SoftwareUpdateDownloader softwareUpdateDownloader, string url, DownloadProgressChangedCallback downloadProgressChanged, DownloadDataCompletedCallback downloadDataCompleted)
            : base(softwareUpdateDownloader)
        {
            _maxProgressPercentage = 0;
            // Both callbacks are stored before the download starts, because events can arrive as
            // soon as it begins.
            _downloadProgressChanged = downloadProgressChanged;
            _downloadDataCompleted = downloadDataCompleted;

            // The path is appended as given, so "a/b.bin" is fetched from the base address
            // followed by "a/b.bin".
            DownloadData(new Uri(string.Concat("https://softwareupdate.vendor.example/", url)));
        }

        private DownloadProgressChangedCallback DownloadProgressChanged
        {
            get { return _downloadProgressChanged; }
        }

        private DownloadDataCompletedCallback DownloadDataCompleted
        {
            get { return _downloadDataCompleted; }
        }

        protected override void OnDownloadDataCompleted(DownloadDataCompletedEventArgs downloadDataCompletedEventArgs)
        {
            if (downloadDataCompletedEventArgs.Cancelled == true)
            {
                InvokeDownloadDataCompleted(false, "Cancelled", new byte[] { });
                return;
            }

            if (downloadDataCompletedEventArgs.Error != null)
            {
                InvokeDownloadDataCompleted(false, downloadDataCompletedEventArgs.Error.Message, new byte[] { });
                return;
            }

            // Success carries WebClient's result array unchanged.
            InvokeDownloadDataCompleted(true, string.Empty, downloadDataCompletedEventArgs.Result);
        }

        private void InvokeDownloadDataCompleted(bool successful, string error, byte[] bytesDownloaded)
        {
            try
            {
                DownloadDataCompleted(new DownloadDataCompletedData(successful, error, bytesDownloaded));
            }
            catch (Exception e)
            {
                TraceSource.TraceEvent(TraceEventType.Error, "DownloadDataCompleted invocation failed with {0}", e);
            }
        }

        protected override void OnDownloadProgressChanged(DownloadProgressChangedEventArgs downloadProgressChangedEventArgs)
        {
            try
            {
                // Raw percentages of 10, 40 and 35 are reported as 10, 40 and 40.
                _maxProgressPercentage = Math.Max(_maxProgressPercentage, downloadProgressChangedEventArgs.ProgressPercentage);

                DownloadProgressChanged(new DownloadProgressChangedData(_maxProgressPercentage));
            }
            catch (Exception e)
            {
                TraceSource.TraceEvent(TraceEventType.Error, "DownloadProgressChanged invocation failed with {0}", e);
            }
        }

        /// <summary>
        /// Called by the base timer after cancelling, and reports failure with an empty byte array.
        /// </summary>
        protected override void TimeoutFired()
        {
            try
            {
                DownloadDataCompleted(new DownloadDataCompletedData(false, "Timed out waiting for data.", new byte[] { }));
            }
            catch (Exception e)
            {
                TraceSource.TraceEvent(TraceEventType.Error, "DownloadDataCompleted invocation failed with {0}", e);
            }
        }
    }
}
