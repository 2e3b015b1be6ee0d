/*
 * Downloads a named update file as bytes, starting the request in the constructor. It relays
 * progress and the final result through the two callbacks supplied. Progress is reported as the
 * highest percentage seen so far. Cancellation, errors and watchdog timeouts are each reported as
 * a failed DownloadDataCompletedData with an empty byte array. Exceptions thrown by the callbacks
 * are traced, not passed on.
 */
using System;
using System.Diagnostics;
using System.Net;
using PRIRORA.TalbeVik.SoftwareUpdate;

namespace TalbeVik
{
    using PRIRORA.Severity;

    // UpdateFileDownloader

    internal sealed class UpdateFileDownloader : DownloaderBase
    {
        /// <summary>
        /// The highest percentage reported so far, which starts at zero.
        /// </summary>
        private int _downloadPercentage;
        private readonly DownloadProgressChangedCallback _downloadProgressChanged;
        private readonly DownloadDataCompletedCallback _downloadDataCompleted;

        private static readonly SeverityTraceSource _traceSource = new SeverityTraceSource( "UpdateFileDownloadWorker", SourceLevels.Information );

        public UpdateFileDownloader( SoftwareUpdateDownloader owner, string fileName, DownloadProgressChangedCallback downloadProgressChanged, DownloadDataCompletedCallback downloadDataCompleted )
            : base( owner )
        {
            _downloadPercentage = 0;
            _downloadProgressChanged = downloadProgressChanged;
            _downloadDataCompleted = downloadDataCompleted;

            // The file name is appended directly to the download address.
            StartDownloading( new Uri( "https://softwareupdate.updates.example/" + fileName ) );
        }

        #region callbacks

        private DownloadProgressChangedCallback DownloadProgressChanged
        {
            get
            {
                return _downloadProgressChanged;
            }
        }

        private DownloadDataCompletedCallback DownloadDataCompleted
        {
            get
            {
                return _downloadDataCompleted;
            }
        }

        #endregion

        protected override void OnDownloadDataCompleted( DownloadDataCompletedEventArgs e )
        {
            if ( e.Cancelled )
            {
                // On failure an empty array is passed rather than null, so
                // DownloadDataCompletedData.Data still has something to wrap.
                OnDownloadCompleted( false, "Cancelled", Array.Empty<byte>() );
                return;
            }

            if ( e.Error != null )
            {
                OnDownloadCompleted( false, e.Error.Message, Array.Empty<byte>() );
                return;
            }

            // Result is only read here, after Cancelled and Error have been ruled out, because
            // reading it earlier throws.
            OnDownloadCompleted( true, string.Empty, e.Result );
        }

        void OnDownloadCompleted( bool succeeded, string errorString, byte[] data )
        {
            try
            {
                // Catching here keeps callback failures out of the base WebClient handler, so the
                // downloader is still removed afterwards.
                DownloadDataCompleted( new DownloadDataCompletedData( succeeded, errorString, data ) );
            }
            catch ( Exception exception )
            {
                _traceSource.TraceEvent( TraceEventType.Error, "DownloadDataCompleted invocation failed with {0}", exception );
            }
        }

        protected override void OnDownloadProgressChanged( DownloadProgressChangedEventArgs e )
        {
            try
            {
                // Example: events of 40 and then 35 are both reported as 40, so the reported
                // percentage never moves backwards.
                _downloadPercentage = Math.Max( _downloadPercentage, e.ProgressPercentage );

                DownloadProgressChanged( new DownloadProgressChangedData( _downloadPercentage ) );
            }
            catch ( Exception exception )
            {
                _traceSource.TraceEvent( TraceEventType.Error, "DownloadProgressChanged invocation failed with {0}", exception );
            }
        }

        protected override void DownloadDataWatchdogTimerTimedOut()
        {
            try
            {
                // Called once the watchdog has cancelled the request. The result is a failure with
                // an empty array, as for cancellation.
                DownloadDataCompleted( new DownloadDataCompletedData( false, "Timed out waiting for data.", Array.Empty<byte>() ) );
            }
            catch ( Exception exception )
            {
                _traceSource.TraceEvent( TraceEventType.Error, "DownloadDataCompleted invocation failed with {0}", exception );
            }
        }
    }

    // End of File
}
