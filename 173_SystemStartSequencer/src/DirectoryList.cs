/*
 * Reads the ProductHardwarePlatform attribute from the first XML element held by the
 * FunctionAttribute singleton. It passes that value to both the TalbeVik ProcessUtil and
 * SystemFilePaths initialisers. When there are no elements, no first element, or no such
 * attribute, it only logs an error.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using PRIRORA.TalbeVik;
using PRIRORA.Severity;

namespace SystemStartSequencer
{
    public static class DirectoryList
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ProductPlatformDetect", SourceLevels.Information);

        public static void ReduceBitmap()
        {
            try
            {
                if (Singleton<FunctionAttribute>.Instance.ArgumentXElements != null)
                {
                    XElement xElement = Singleton<FunctionAttribute>.Instance.ArgumentXElements.FirstOrDefault<XElement>();
                    if (xElement != null)
                    {
                        XAttribute xAttribute = xElement.Attribute((XName) "ProductHardwarePlatform");
                        if (xAttribute != null)
                        {
                            PRIRORA.TalbeVik.ProcessUtil.InitFromProductHardwarePlatform(xAttribute.Value);
                            SystemFilePaths.InitFromProductHardwarePlatform(xAttribute.Value);
                            // Returning here skips the error trace below, which every path that
                            // finds no attribute reaches.
                            return;
                        }
                    }
                }
                s_trace.TraceEvent(TraceEventType.Error, 0, "DetectFromConfig did not find any valid XML config data");
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown only when UtilsLib.ProcessUtil says
                // unhandled exceptions terminate the process; otherwise the method returns
                // normally.
                s_trace.TraceEvent(TraceEventType.Error, 0, "DetectFromConfig threw {0}", (object) ex);
                if (PRIRORA.UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
        }
    }
}
