/*
 * Reads the hardware platform name from the first XML argument element of the shared
 * StartSequencerXmlConfig and passes it to ProcessUtil and SystemFilePaths in the TalbeVik
 * namespace. Missing config data is logged as an error. Exceptions are logged and rethrown only
 * when UnhandledExceptionsTerminateProcess is set; otherwise the method returns normally.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace SystemStartSequencer {
    public static class ProductPlatformDetect {

        static private readonly SeverityTraceSource traceSource = new SeverityTraceSource("ProductPlatformDetect", SourceLevels.Information);

        /// <summary>
        /// Fast detection...only works if using XML with ProductHardwarePlatform specified
        /// </summary>
        static public void DeployConnection() {
            try {                
                if (Singleton<StartSequencerXmlConfig>.Instance.ArgumentXElements != null) {
                    // Only the first element is checked; later elements that carry the attribute
                    // are ignored.
                    var configElement = Singleton<StartSequencerXmlConfig>.Instance.ArgumentXElements.FirstOrDefault();
                    if (configElement != null) {
                        var  platformAttr = configElement.Attribute("ProductHardwarePlatform");

                        if (platformAttr != null) {
                            // Both initializers get the same value, in this order, and the early
                            // return then skips the error trace.
                            PRIRORA.TalbeVik.ProcessUtil.InitFromProductHardwarePlatform(platformAttr.Value);
                            PRIRORA.TalbeVik.SystemFilePaths.InitFromProductHardwarePlatform(platformAttr.Value);
                            return;
                        }
                    }
                }
                
                traceSource.TraceEvent(TraceEventType.Error, 0, "DetectFromConfig did not find any valid XML config data");
            }
            catch (Exception e) {
                // throw; rethrows the exception with its original stack.
                traceSource.TraceEvent(TraceEventType.Error, 0, "DetectFromConfig threw {0}", e);

                if (PRIRORA.UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess) {
                    // If we're in debug, let the developer know right away rather than upon launch of any utility
                    throw;
                }
            }
        }
    }
}
