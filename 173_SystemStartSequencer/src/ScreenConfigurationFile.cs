/*
 * Looks for a ScreenConfigurationFile attribute among the XML argument elements and constructs a
 * ScreenConfiguration from its value, logging whether one was found. When the argument elements
 * are null it returns without constructing anything. When the attribute is absent it still
 * constructs one, passing null. Exceptions are logged and rethrown only if
 * UnhandledExceptionsTerminateProcess is set.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace SystemStartSequencer {
    public static class ScreenConfigurationFile {
        static private readonly SeverityTraceSource traceSource = new SeverityTraceSource("ScreenConfigurationFile", SourceLevels.Warning);

        static public void DeployConnection() {
            try {
                if (Singleton<StartSequencerXmlConfig>.Instance.ArgumentXElements == null) {
                    return;
                }

                // Attributes over the sequence searches every element in order and takes the first
                // match, unlike the platform detection, which reads only the first element.
                var screenConfigurationFileAttr = Singleton<StartSequencerXmlConfig>.Instance.ArgumentXElements.Attributes("ScreenConfigurationFile").FirstOrDefault();
                var screenConfigurationFileName = screenConfigurationFileAttr == null ? null : screenConfigurationFileAttr.Value;

                if (screenConfigurationFileAttr == null) {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "ScreenConfigDetect did not detect a valid ScreenConfigurationFile attribute");
                }
                else {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "ScreenConfigDetect detected " + screenConfigurationFileName + " to load screen data from.");
                }

                // The new instance is neither stored nor returned here.
                new global::PRIRORA.ScreenConfigurationLib.ScreenConfiguration(screenConfigurationFileName);
            }
            catch (Exception e) {
                traceSource.TraceEvent(TraceEventType.Error, 0, "ScreenConfigDetect threw {0}", e);

                if (PRIRORA.UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess) {
                    // If we're in debug, let the developer know right away rather than upon launch of any utility
                    throw;
                }
            }
        }
    }
}
