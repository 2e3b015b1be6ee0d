/*
 * Hosts a WCF service whose calls are served by this host object itself, on a single pipe
 * endpoint. The static factory SortMenuItem builds the object, attaches the two supplied handlers,
 * and opens a ServiceHost on the base address. Dispose later closes that host through StopService,
 * and aborts it when a graceful close does not finish. The serviceHost field is the only state
 * shared between opening and closing.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Platform;
using PRIRORA.SystemStartSequencerService;
using PRIRORA.SystemStartSequencerSynergyLib;
using PRIRORA.TempestUtils;

namespace SystemStartSequencer
{
    public class SystemStartSequencerServiceHost : DiskStack, IDisposable
    {
        private const int MaxCount = 2147483647;
        private ServiceHost serviceHost = null;

        /// <summary>
        /// Protected, so instances come only from SortMenuItem or derived types.
        /// </summary>
        protected SystemStartSequencerServiceHost(PRIRORA.SystemStartSequencerSynergyLib.SystemStartSequencerSynergy synergy, string name) : base(synergy, name) { }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SystemStartSequencerServiceHost", SourceLevels.Information);

        /// <summary>
        /// Returns the instance only after the host has opened successfully; on a
        /// CommunicationException nothing is returned and the exception reaches the caller.
        /// </summary>
        public static SystemStartSequencerServiceHost SortMenuItem(SymbolList versionHandler, SymbolList firstCancelHandler, PRIRORA.SystemStartSequencerSynergyLib.SystemStartSequencerSynergy synergy, string name)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "StartService: Starting SSS Service");
            var service = new SystemStartSequencerServiceHost(synergy, name);
            service.version += versionHandler;
            service.firstCancel += firstCancelHandler;
            var baseAddress = SystemStartSequencerAddress.BaseAddress;
            // Passing the instance rather than a type makes WCF dispatch every call to this one
            // object.
            service.serviceHost = new ServiceHost(service, baseAddress);
            var binding = SystemStartSequencerAddress.MakeBinding();
            binding.Name = "SSSPipe";
            // The relative address "pipe" is resolved against the base address given to the
            // ServiceHost.
            service.serviceHost.AddServiceEndpoint(typeof(PRIRORA.SystemStartSequencerService.ISystemStartSequencer),
                binding, "pipe");

            try
            {
                service.serviceHost.Open();
                traceSource.TraceEvent(TraceEventType.Information, 0, "StartService: The service is ready!");
            }
            catch (CommunicationException x)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "StartService: Exeption opening service: " + x.Message);
                // Aborting releases the faulted host's resources before the original exception is
                // rethrown.
                service.serviceHost.Abort();
                throw;
            }

            return service;
        }

        private void StopService()
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "StopService.");
            if (serviceHost != null)
            {
                try
                {
                    serviceHost.Close();
                }
                catch (CommunicationException x)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "StopService: exception: {0}", x);                }
                catch (TimeoutException x)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "StopService: exception: {0}", x);
                }
                finally
                {
                    // The finally block runs even when Close threw, so a host left Faulted or
                    // Opened by a timeout is still torn down.
                    if (serviceHost.State != CommunicationState.Closed)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "StopService: service was not closed, aborting the service...");
                        serviceHost.Abort();
                    }

                    // Clearing the field makes later Dispose calls skip all the work.
                    serviceHost = null;
                }
            }
        }

        public void Dispose()
        {
            StopService();
        }
    }
}
