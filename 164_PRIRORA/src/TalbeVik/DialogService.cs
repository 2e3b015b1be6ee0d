/*
 * Asks a remote service for the latest software record for one OS, product, version and user id as
 * soon as it is constructed. It then reports the outcome to the caller as exactly one
 * UpdateCheckCompletedData. The base class starts the request and a watchdog timer, and calls
 * OnDownloadStringCompleted when the text arrives. That method checks, in order, for cancellation,
 * a transport error, an unparseable reply, a missing status, a missing body and an unknown status,
 * reporting BadRequest with a message at the first failure. If the timer fires first, TimeoutFired
 * reports RequestTimeout instead. Exceptions from the callback are logged, never rethrown into the
 * base class's locked handlers.
 */
using System;
using System.Diagnostics;
using System.Net;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.SoftwareUpdate;

namespace TalbeVik
{
    internal sealed class DialogService : GroupSite
    {
        private readonly UpdateCheckCompletedCallback _updateCheckCompleted;
        /// <summary>
        /// Used only to log exceptions from parsing and from the caller's callback.
        /// </summary>
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("UpdateFileCheckWorker", SourceLevels.Information);

        public DialogService(SoftwareUpdateDownloader softwareUpdateDownloader, SoftwareData softwareData, UpdateCheckCompletedCallback updateCheckCompleted)
            : base(softwareUpdateDownloader)
        {
            // Assigned before the request below starts, because its completion or timeout can
            // invoke this callback.
            _updateCheckCompleted = updateCheckCompleted;

            // Query values are appended exactly as given, so the request goes out during
            // construction.
            DownloadString(new Uri(
                "https://api.vendor.example/software/latest" +
                "?os=" + softwareData.OS + "&product=" + softwareData.Product + "&version=" + softwareData.Version + "&guid=" + softwareData.ProductUserGuid
            ));
        }

        private UpdateCheckCompletedCallback UpdateCheckCompleted
        {
            get { return _updateCheckCompleted; }
        }

        /// <summary>
        /// Each check reports once and returns, so a completed request produces one callback.
        /// </summary>
        protected override void OnDownloadStringCompleted(DownloadStringCompletedEventArgs downloadStringCompletedEventArgs)
        {
            if (downloadStringCompletedEventArgs.Cancelled)
            {
                InvokeUpdateCheckCompleted(
                    HttpStatusCode.BadRequest,
                    "Request was cancelled.",
                    string.Empty);
                return;
            }

            if (downloadStringCompletedEventArgs.Error != null)
            {
                InvokeUpdateCheckCompleted(
                    HttpStatusCode.BadRequest,
                    downloadStringCompletedEventArgs.Error.Message,
                    string.Empty);
                return;
            }

            // On false, the out values are empty or partial and are not used.
            if (!TryParseJson(downloadStringCompletedEventArgs.Result, out var httpStatusCode, out var body))
            {
                InvokeUpdateCheckCompleted(
                    HttpStatusCode.BadRequest,
                    "Failed to parse response.",
                    string.Empty);
                return;
            }

            if (string.IsNullOrEmpty(httpStatusCode))
            {
                InvokeUpdateCheckCompleted(
                    HttpStatusCode.BadRequest,
                    "No response status code found.",
                    string.Empty);
                return;
            }

            if (string.IsNullOrEmpty(body))
            {
                InvokeUpdateCheckCompleted(
                    HttpStatusCode.BadRequest,
                    "No response body found.",
                    string.Empty);
                return;
            }

            // Enum.TryParse accepts names and numeric strings, so "200" and "OK" both become
            // HttpStatusCode.OK, but a quoted "\"200\"" fails because quotes are not trimmed from
            // the status.
            if (!Enum.TryParse(httpStatusCode, out HttpStatusCode statusCode))
            {
                InvokeUpdateCheckCompleted(HttpStatusCode.BadRequest, "Failed to parse HTTP status code.", string.Empty);
                return;
            }

            // On OK the body is the payload and the error is empty. For any other status the body
            // text becomes the error message, and the service's status code is kept.
            if (statusCode == HttpStatusCode.OK)
            {
                InvokeUpdateCheckCompleted(HttpStatusCode.OK, string.Empty, body);
            }
            else
            {
                InvokeUpdateCheckCompleted(statusCode, body, string.Empty);
            }
        }

        /// <summary>
        /// This is a text scan, not a JSON parser. It takes the text after the first "statusCode":
        /// key (case-insensitive) up to the next comma, then the text after a "body": key found
        /// after that comma, up to the next '}'. For {"statusCode": 200, "body": "1.2.3"} it yields
        /// "200" and "1.2.3". The key order is required, and a body containing '}' is cut at that
        /// character.
        /// </summary>
        private static bool TryParseJson(string json, out string httpStatusCodeStr, out string body)
        {
            httpStatusCodeStr = string.Empty;
            body = string.Empty;

            try
            {
                var index = json.IndexOf("\"statusCode\":", StringComparison.OrdinalIgnoreCase);
                if (index < 0)
                {
                    return false;
                }

                index += "\"statusCode\":".Length;
                var commaIndex = json.IndexOf(',', index);
                if (commaIndex < 0)
                {
                    return false;
                }

                // The two indexes are equal when a comma directly follows the key, meaning an
                // empty status value.
                if (index >= commaIndex)
                {
                    return false;
                }

                httpStatusCodeStr = json.Substring(index, commaIndex - index).Trim();

                index = json.IndexOf("\"body\":", commaIndex, StringComparison.OrdinalIgnoreCase);
                if (index < 0)
                {
                    return false;
                }

                index += "\"body\":".Length;
                var brackeyIndex = json.IndexOf('}', index);
                if (brackeyIndex < 0)
                {
                    return false;
                }

                if (index >= brackeyIndex)
                {
                    return false;
                }

                // Surrounding whitespace is trimmed first, then the double quotes around a string
                // value.
                body = json.Substring(index, brackeyIndex - index).Trim().Trim('"');

                return true;
            }
            catch (Exception e)
            {
                TraceSource.TraceEvent(TraceEventType.Error, "TryParseJson failed with {0}", e);
                return false;
            }
        }

        /// <summary>
        /// Wraps the callback so an exception thrown by the caller is logged and does not escape.
        /// </summary>
        private void InvokeUpdateCheckCompleted(HttpStatusCode httpStatusCode, string error, string body)
        {
            try
            {
                UpdateCheckCompleted(new UpdateCheckCompletedData(httpStatusCode, error, body));
            }
            catch (Exception e)
            {
                TraceSource.TraceEvent(TraceEventType.Error, "UpdateCheckCompleted invocation failed with {0}", e);
            }
        }

        /// <summary>
        /// Runs from the base timer after the request is cancelled, and reports 408 with an empty
        /// body.
        /// </summary>
        protected override void TimeoutFired()
        {
            try
            {
                UpdateCheckCompleted(new UpdateCheckCompletedData(HttpStatusCode.RequestTimeout, "Timed out waiting for data.", string.Empty));
            }
            catch (Exception e)
            {
                TraceSource.TraceEvent(TraceEventType.Error, "UpdateCheckCompleted invocation failed with {0}", e);
            }
        }
    }
}
