/*
 * Asks an update service for the latest version of the described software. It sends the OS,
 * product, version and user GUID as query values and starts the request in the constructor. The
 * completed response is sorted into one UpdateCheckCompletedData call. Cancellation, transport
 * errors and unreadable responses become BadRequest with a message. An OK status passes the body
 * on as the version. Any other parsed status passes the body on as the error text. A watchdog
 * timeout is reported as RequestTimeout.
 */
using System;
using System.Diagnostics;
using System.Net;
using PRIRORA.TalbeVik.SoftwareUpdate;

namespace TalbeVik
{
    using PRIRORA.Severity;

    // UpdateFileCheckDownloader

    internal sealed class UpdateFileCheckDownloader : DownloaderBase
    {
        private readonly UpdateCheckCompletedCallback _updateCheckCompleted;

        private static readonly SeverityTraceSource _traceSource = new SeverityTraceSource( "UpdateFileCheckWorker", SourceLevels.Information );

        public UpdateFileCheckDownloader( SoftwareUpdateDownloader owner, SoftwareData softwareData, UpdateCheckCompletedCallback updateCheckCompleted )
            : base( owner )
        {
            _updateCheckCompleted = updateCheckCompleted;

            // The query values are appended as they are to the request address.
            StartDownloadingString( new Uri( "https://api.updates.example/software/latest" +
                                    "?os=" + softwareData.OS +
                                    "&product=" + softwareData.Product +
                                    "&version=" + softwareData.Version +
                                    "&guid=" + softwareData.ProductUserGuid ) );
        }

        #region callbacks

        private UpdateCheckCompletedCallback UpdateCheckCompleted
        {
            get
            {
                return _updateCheckCompleted;
            }
        }

        #endregion

        protected override void OnDownloadStringCompleted( DownloadStringCompletedEventArgs e )
        {
            // Result must not be read on a cancelled or failed request, because
            // AsyncCompletedEventArgs throws on that access. Cancelled and Error are therefore
            // checked first.
            if ( e.Cancelled )
            {
                OnDownloadCompleted( HttpStatusCode.BadRequest, "Request was cancelled.", string.Empty );
                return;
            }

            if ( e.Error != null )
            {
                OnDownloadCompleted( HttpStatusCode.BadRequest, e.Error.Message, string.Empty );
                return;
            }

            string statusCode;
            string body;

            // The response is read with a substring scan rather than a JSON parser, so its field
            // layout matters.
            if ( !TryParseJson( e.Result, out statusCode, out body ) )
            {
                OnDownloadCompleted( HttpStatusCode.BadRequest, "Failed to parse response.", string.Empty );
                return;
            }

            if ( string.IsNullOrEmpty( statusCode ) )
            {
                OnDownloadCompleted( HttpStatusCode.BadRequest, "No response status code found.", string.Empty );
                return;
            }

            if ( string.IsNullOrEmpty( body ) )
            {
                OnDownloadCompleted( HttpStatusCode.BadRequest, "No response body found.", string.Empty );
                return;
            }

            HttpStatusCode httpStatusCode;

            // Enum.TryParse accepts either a member name or a number. The text 200 parses to
            // HttpStatusCode.OK, and an undefined number also parses successfully.
            if ( !Enum.TryParse( statusCode, out httpStatusCode ) )
            {
                OnDownloadCompleted( HttpStatusCode.BadRequest, "Failed to parse HTTP status code.", string.Empty );
                return;
            }

            if ( httpStatusCode == HttpStatusCode.OK )
            {
                OnDownloadCompleted( HttpStatusCode.OK, string.Empty, body );
                return;
            }

            // For a non-OK status the body text is treated as the error message, and no version is
            // returned.
            OnDownloadCompleted( httpStatusCode, body, string.Empty );
        }

        /// <summary>
        /// Example: for {"statusCode":200,"body":"1.2.3"}, the status is the text between
        /// "statusCode": and the next comma, which is 200. The body runs from "body": to the next
        /// closing brace and is stripped of spaces and quotes, giving 1.2.3. The status must be
        /// followed by a comma, and a brace inside the body cuts it short.
        /// </summary>
        static bool TryParseJson( string json, out string statusCode, out string body )
        {
            statusCode = string.Empty;
            body = string.Empty;

            try
            {
                // The key match ignores case. Only the first occurrence is used.
                var statusCodeStartIndex = json.IndexOf( "\"statusCode\":", StringComparison.OrdinalIgnoreCase );

                if ( statusCodeStartIndex < 0 )
                {
                    return false;
                }

                statusCodeStartIndex += "\"statusCode\":".Length;

                var statusCodeEndIndex = json.IndexOf( ',', statusCodeStartIndex );

                if ( statusCodeEndIndex < 0 )
                {
                    return false;
                }

                if ( statusCodeStartIndex >= statusCodeEndIndex )
                {
                    return false;
                }

                statusCode = json.Substring( statusCodeStartIndex, statusCodeEndIndex - statusCodeStartIndex ).Trim();

                // The body key is searched for only after the status field, so a body placed
                // before statusCode is not found.
                var bodyStartIndex = json.IndexOf( "\"body\":", statusCodeEndIndex, StringComparison.OrdinalIgnoreCase );

                if ( bodyStartIndex < 0 )
                {
                    return false;
                }

                bodyStartIndex += "\"body\":".Length;

                var bodyEndIndex = json.IndexOf( '}', bodyStartIndex );

                if ( bodyEndIndex < 0 )
                {
                    return false;
                }

                if ( bodyStartIndex >= bodyEndIndex )
                {
                    return false;
                }

                body = json.Substring( bodyStartIndex, bodyEndIndex - bodyStartIndex ).Trim().Trim( '"' );

                return true;
            }
            catch ( Exception ex )
            {
                // Any exception here is traced and turned into a false result. A null json is
                // caught this way too.
                _traceSource.TraceEvent( TraceEventType.Error, "TryParseJson failed with {0}", ex );
                return false;
            }
        }

        /// <summary>
        /// The third argument carries the version only on success and is empty otherwise.
        /// Exceptions from the callback are traced and kept inside here. Without that, the base
        /// handler would skip RemoveDownloader.
        /// </summary>
        void OnDownloadCompleted( HttpStatusCode httpStatusCode, string error, string version )
        {
            try
            {
                UpdateCheckCompleted( new UpdateCheckCompletedData( httpStatusCode, error, version ) );
            }
            catch ( Exception exception )
            {
                _traceSource.TraceEvent( TraceEventType.Error, "UpdateCheckCompleted invocation failed with {0}", exception );
            }
        }

        protected override void DownloadDataWatchdogTimerTimedOut()
        {
            try
            {
                // Runs from the watchdog callback after the request has been cancelled. This is
                // the only report the caller gets for a timeout.
                UpdateCheckCompleted( new UpdateCheckCompletedData( HttpStatusCode.RequestTimeout, "Timed out waiting for data.", string.Empty ) );
            }
            catch ( Exception exception )
            {
                _traceSource.TraceEvent( TraceEventType.Error, "UpdateCheckCompleted invocation failed with {0}", exception );
            }
        }
    }

    // End of File
}
