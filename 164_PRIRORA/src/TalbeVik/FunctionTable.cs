/*
 * Asks an update service for the latest version of a product and reports the answer through one
 * callback as a status code, a message and a body. The constructor sends the query at once through
 * the base class. OnDownloadStringCompleted then checks, in order, for cancellation, an error, a
 * reply it can parse, non-empty fields and a status code it can parse. Every local failure is
 * reported as BadRequest with a message. A timeout from the base class watchdog is reported as
 * RequestTimeout.
 */
using System;
using System.Diagnostics;
using System.Net;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.SoftwareUpdate;

namespace TalbeVik
{
    internal sealed class FunctionTable : PaneOptions
    {
        private static readonly SeverityTraceSource traceSource = new("UpdateFileCheckWorker", System.Diagnostics.SourceLevels.Information);
        private readonly UpdateCheckCompletedCallback updateCheckCompleted;

        private UpdateCheckCompletedCallback UpdateCheckCompleted
        {
            get
            {
                return updateCheckCompleted;
            }
        }

        public FunctionTable(SoftwareUpdateDownloader downloader, SoftwareData softwareData, UpdateCheckCompletedCallback callback) : base(downloader)
        {
            updateCheckCompleted = callback;

            // The callback is assigned first because the reply may arrive on another thread right
            // after this call. Query values are concatenated as given, with no URL escaping.
            StartDownloadString(new Uri(
                                "https://api.vendor-updates.example/software/latest?" +
                                "os=" + softwareData.OS + "&" +
                                "product=" + softwareData.Product + "&" +
                                "version=" + softwareData.Version + "&" +
                                "guid=" + softwareData.ProductUserGuid));
        }

        protected override void OnDownloadStringCompleted(DownloadStringCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                RaiseUpdateCheckCompleted(HttpStatusCode.BadRequest, "Request was cancelled.", string.Empty);
                return;
            }

            if (e.Error != null)
            {
                RaiseUpdateCheckCompleted(HttpStatusCode.BadRequest, e.Error.Message, string.Empty);
                return;
            }

            // Only the statusCode and body fields are pulled out of the reply text; any other
            // content is ignored.
            if (!TryParseJson(e.Result, out string statusCodeText, out string body))
            {
                RaiseUpdateCheckCompleted(HttpStatusCode.BadRequest, "Failed to parse response.", string.Empty);
                return;
            }

            if (string.IsNullOrEmpty(statusCodeText))
            {
                RaiseUpdateCheckCompleted(HttpStatusCode.BadRequest, "No response status code found.", string.Empty);
                return;
            }

            if (string.IsNullOrEmpty(body))
            {
                RaiseUpdateCheckCompleted(HttpStatusCode.BadRequest, "No response body found.", string.Empty);
                return;
            }

            // Enum.TryParse accepts a name such as "OK" or a number such as "200". Any integer
            // text parses, even one that matches no named HttpStatusCode.
            if (!Enum.TryParse(statusCodeText, out HttpStatusCode statusCode))
            {
                RaiseUpdateCheckCompleted(
                            HttpStatusCode.BadRequest,
                            "Failed to parse HTTP status code.",
                            string.Empty);
                return;
            }

            // On OK the body is the payload and the message is empty. For any other code the body
            // text becomes the error message and the payload is empty.
            if (statusCode == HttpStatusCode.OK)
            {
                RaiseUpdateCheckCompleted(HttpStatusCode.OK, string.Empty, body);
                return;
            }

            RaiseUpdateCheckCompleted(statusCode, body, string.Empty);
        }

        /// <summary>
        /// Scans the raw text instead of using a JSON parser. Example: {"statusCode": 200, "body":
        /// "1.2"} gives statusCode "200" and body "1.2", with outer spaces and then quotes trimmed.
        /// Keys are matched ignoring case.
        /// </summary>
        private static bool TryParseJson(string json, out string statusCode, out string body)
        {
            statusCode = string.Empty;
            body = string.Empty;

            try
            {
                int statusStart = json.IndexOf("\"statusCode\":", StringComparison.OrdinalIgnoreCase);
                if (statusStart < 0)
                {
                    return false;
                }

                statusStart += "\"statusCode\":".Length;

                // The status value ends at the first comma after it, so another field must follow
                // statusCode.
                int statusEnd = json.IndexOf(',', statusStart);
                if (statusEnd < 0)
                {
                    return false;
                }

                // Rejects an empty value, such as "statusCode":, followed directly by a comma.
                if (statusStart >= statusEnd)
                {
                    return false;
                }

                statusCode = json.Substring(statusStart, statusEnd - statusStart).Trim();

                // The search starts at statusEnd, so the body field must come after statusCode.
                int bodyStart = json.IndexOf("\"body\":", statusEnd, StringComparison.OrdinalIgnoreCase);
                if (bodyStart < 0)
                {
                    return false;
                }

                bodyStart += "\"body\":".Length;

                // The body value ends at the first closing brace after it, so it is taken whole
                // only if it contains no '}'.
                int bodyEnd = json.IndexOf('}', bodyStart);
                if (bodyEnd < 0)
                {
                    return false;
                }

                if (bodyStart >= bodyEnd)
                {
                    return false;
                }

                body = json.Substring(bodyStart, bodyEnd - bodyStart).Trim().Trim('"');
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null json, is traced and counted as a parse
                // failure.
                traceSource.TraceEvent(TraceEventType.Error, "TryParseJson failed with {0}", ex);
                return false;
            }
        }

        private void RaiseUpdateCheckCompleted(
            HttpStatusCode statusCode,
            string errorMessage,
            string body)
        {
            try
            {
                // Callback exceptions are traced and swallowed so they do not escape into the base
                // class handler that holds the lock.
                UpdateCheckCompleted(new UpdateCheckCompletedData(statusCode, errorMessage, body));
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, "UpdateCheckCompleted invocation failed with {0}", ex);
            }
        }

        protected override void OnTimedOut()
        {
            try
            {
                // RequestTimeout sets a timeout apart from local failures, which are all reported
                // as BadRequest.
                UpdateCheckCompleted(new UpdateCheckCompletedData(HttpStatusCode.RequestTimeout, "Timed out waiting for data.", string.Empty));
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, "UpdateCheckCompleted invocation failed with {0}", ex);
            }
        }
    }
}
