/*
 * Downloads one file as bytes and reports progress and the result through two callbacks given at
 * construction. The base class runs the transfer and its watchdog. This class turns the base
 * class's completion, progress and timeout hooks into DownloadProgressChangedData and
 * DownloadDataCompletedData values. On any failure it passes an empty byte array with a message.
 */
using System;
using System.Diagnostics;
using System.Net;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.SoftwareUpdate;

namespace TalbeVik
{
    internal sealed class DirectoryService : PaneOptions
    {
        private static readonly SeverityTraceSource traceSource = new("UpdateFileDownloadWorker", System.Diagnostics.SourceLevels.Information);
        /// <summary>
        /// Highest percentage seen so far, so reported progress never goes backwards.
        /// </summary>
        private int highestProgressPercentage;

        private readonly DownloadProgressChangedCallback downloadProgressChanged;

        private readonly DownloadDataCompletedCallback downloadDataCompleted;

        private DownloadProgressChangedCallback DownloadProgressChanged
        {
            get
            {
                return downloadProgressChanged;
            }
        }

        private DownloadDataCompletedCallback DownloadDataCompleted
        {
            get
            {
                return downloadDataCompleted;
            }
        }

        public DirectoryService(SoftwareUpdateDownloader downloader, string fileName, DownloadProgressChangedCallback progressCallback, DownloadDataCompletedCallback completedCallback)
            : base(downloader)
        {
            highestProgressPercentage = 0;

            downloadProgressChanged = progressCallback;
            downloadDataCompleted = completedCallback;

            // The callbacks are stored before the download starts, because progress and completion
            // events may arrive on another thread as soon as this call returns. The file name is
            // appended to the base address without escaping.
            StartDownloadData(new Uri("https://downloads.vendor-updates.example/" + fileName));
        }

        protected override void OnDownloadDataCompleted(DownloadDataCompletedEventArgs e)
        {
            // Checked before Error, so a cancelled transfer is reported as "Cancelled" whatever
            // Error holds.
            if (e.Cancelled)
            {
                RaiseDownloadDataCompleted(false, "Cancelled", Array.Empty<byte>());
                return;
            }

            if (e.Error != null)
            {
                RaiseDownloadDataCompleted(false, e.Error.Message, Array.Empty<byte>());
                return;
            }

            RaiseDownloadDataCompleted(true, string.Empty, e.Result);
        }

        private void RaiseDownloadDataCompleted(bool success, string errorMessage, byte[] data)
        {
            // Exceptions thrown by the caller's callback are traced and swallowed, so they do not
            // escape into the base class's event handler, which holds its lock.
            try
            {
                DownloadDataCompleted(new DownloadDataCompletedData(success, errorMessage, data));
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, "DownloadDataCompleted invocation failed with {0}", ex);
            }
        }

        protected override void OnDownloadProgressChanged(DownloadProgressChangedEventArgs e)
        {
            try
            {
                // Example: events at 40% and then 35% report 40 both times.
                highestProgressPercentage = Math.Max(highestProgressPercentage, e.ProgressPercentage);
                DownloadProgressChanged(new DownloadProgressChangedData(highestProgressPercentage));
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, "DownloadProgressChanged invocation failed with {0}", ex);
            }
        }

        protected override void OnTimedOut()
        {
            try
            {
                // A timeout has the same shape as a failed download: false, a message and no data,
                // so the caller can handle it like any other failure.
                DownloadDataCompleted(new DownloadDataCompletedData(false, "Timed out waiting for data.", Array.Empty<byte>()));
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, "DownloadDataCompleted invocation failed with {0}", ex);
            }
        }
    }
}
