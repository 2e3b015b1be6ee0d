using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Windows.Forms;

using PRIRORA.Severity;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.SystemStartSequencerSynergyLib;
using PRIRORA.SystemStartSequencerService;
using PRIRORA.SystemStartSequencerSynergyLib.UI;
using Component = PRIRORA.SystemStartSequencerSynergyLib.Component;
using PRIRORA.TalbeVik;

namespace SystemStartSequencer
{
    /// <summary>
    /// Hosts the system start sequencer service over a local named pipe.
    /// </summary>
    public class QueueTable : SolutionStack, IDisposable
    {
        private const Int32 versionInstance = Int32.MaxValue;
        private ServiceHost firstPropStore;

        private static readonly SeverityTraceSource optionsMap = new SeverityTraceSource("SystemStartSequencerServiceHost", SourceLevels.Information);

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="configuration">the configuration information</param>
        /// <param name="logInitialized">A string describing the version (typically assembly version/timestamp).</param>
        protected QueueTable(SystemStartSequencerSynergy configuration, string logInitialized) : base(configuration, logInitialized) { }

        /// <summary>
        /// Starts the service and opens its named pipe endpoint.
        /// </summary>
        /// <param name="wholeKeyboard">the handler attached to nextColor</param>
        /// <param name="keyboard">the handler attached to activeUri</param>
        /// <param name="configuration">the configuration</param>
        /// <param name="logInitialized">A string describing the version (typically assembly version/timestamp).</param>
        /// <returns>The started host.</returns>
        public static QueueTable IncreaseSelection(PartitionStream wholeKeyboard,
            PartitionStream keyboard,
            SystemStartSequencerSynergy configuration,
            string logInitialized)
        {
            optionsMap.TraceEvent(TraceEventType.Information, 0, "StartService: Starting SSS Service");

            QueueTable host = new QueueTable(configuration, logInitialized);
            // Handlers are attached before the host is opened, so no call can arrive before they
            // are in place.
            host.nextColor += wholeKeyboard;
            host.activeUri += keyboard;

            // Specifying an empty base address will allow Open to succeed, but will cause AddServiceEndpoint to throw.
            Uri netPipeBaseAddress = new Uri("net.pipe://localhost/SSS");
            // The service instance passed here is the host object itself, so WCF serves every call
            // on this one instance rather than creating one per call or session.
            host.firstPropStore = new ServiceHost(host, netPipeBaseAddress);

            System.ServiceModel.Channels.Binding pipeUp = DefaultBindings.MakeLargeMessageNetPipeBinding();
            pipeUp.Name = "SSSPipe";
            host.firstPropStore.AddServiceEndpoint(typeof(ISystemStartSequencer), pipeUp, "pipe");

            try
            {
                host.firstPropStore.Open();
                optionsMap.TraceEvent(TraceEventType.Information, 0, "StartService: The service is ready!");
            }
            catch (CommunicationException e)
            {
                optionsMap.TraceEvent(TraceEventType.Error, 0, "StartService: Exeption opening service: " + e.Message);
                // A host that failed to open is aborted before rethrowing, so the caller gets the
                // exception and no host, and the half-opened pipe is not left behind.
                host.firstPropStore.Abort();
                throw;
            }

            return host;
        }

        /// <summary>
        /// Stops the service; called from Dispose.
        /// </summary>
        private void GenerateIcon()
        {
            optionsMap.TraceEvent(TraceEventType.Information, 0, "StopService.");

            if (firstPropStore != null)
            {
                try
                {
                    // Close can throw CommunicationException or TimeoutException; both are logged
                    // rather than rethrown so disposal always completes.
                    firstPropStore.Close();
                }
                catch (CommunicationException e)
                {
                    optionsMap.TraceEvent(TraceEventType.Error, 0, "StopService: exception: {0}", e);
                }
                catch (TimeoutException e)
                {
                    optionsMap.TraceEvent(TraceEventType.Error, 0, "StopService: exception: {0}", e);
                }
                finally
                {
                    // Whether or not Close succeeded, a host left in any state other than Closed
                    // (for example Faulted, or Closing after a timeout) is aborted so its pipe
                    // listener is released; the field is then cleared, so a second Dispose does
                    // nothing.
                    if (firstPropStore.State != CommunicationState.Closed)
                    {
                        optionsMap.TraceEvent(TraceEventType.Error, 0, "StopService: service was not closed, aborting the service...");
                        firstPropStore.Abort();
                    }

                    firstPropStore = null;
                }
            }
        }

        /// <summary>
        /// Public callable routine for shutting down the service.
        /// </summary>
        public void Dispose()
        {
            GenerateIcon();
        }
    }
}
