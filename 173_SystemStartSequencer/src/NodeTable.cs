/*
 * Looks for a ScreenConfigurationFile attribute across all of the FunctionAttribute singleton's
 * XML elements and logs whether it was found. It then constructs a ScreenConfiguration from the
 * value and discards the instance. With no elements it returns without logging.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using PRIRORA.TalbeVik;
using PRIRORA.Severity;
using PRIRORA.ScreenConfigurationLib;

namespace SystemStartSequencer
{
    public static class NodeTable
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ScreenConfigurationFile", SourceLevels.Warning);

        public static void ReduceBitmap()
        {
            try
            {
                if (Singleton<FunctionAttribute>.Instance.ArgumentXElements == null)
                    return;
                // Searches the attributes of every element and takes the first match.
                XAttribute xAttribute = Singleton<FunctionAttribute>.Instance.ArgumentXElements.Attributes((XName) "ScreenConfigurationFile").FirstOrDefault<XAttribute>();
                string ScreenConfigurationFile = xAttribute?.Value;
                if (xAttribute == null)
                    s_trace.TraceEvent(TraceEventType.Information, 0, "ScreenConfigDetect did not detect a valid ScreenConfigurationFile attribute");
                else
                    s_trace.TraceEvent(TraceEventType.Information, 0, "ScreenConfigDetect detected " + ScreenConfigurationFile + " to load screen data from.");
                // This runs even when no attribute was found, passing null. The object is not
                // kept, so only its constructor's effects count.
                new ScreenConfiguration(ScreenConfigurationFile);
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown only when UtilsLib.ProcessUtil says
                // unhandled exceptions terminate the process; otherwise it is swallowed.
                s_trace.TraceEvent(TraceEventType.Error, 0, "ScreenConfigDetect threw {0}", (object) ex);
                if (PRIRORA.UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
        }
    }
}
