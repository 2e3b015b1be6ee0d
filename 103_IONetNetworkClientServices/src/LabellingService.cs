/*
 * Exposes a per-session remote service that lets clients register, update and remove associations
 * between a network address and a 16-bit label id in the default labelling system. Each operation
 * names the current thread for debugging and logs the request at verbose level. It then forwards
 * the request to the shared LabellingManager singleton and returns that manager's boolean. Any
 * exception is logged as an error and turned into false, and the thread name is cleared in a
 * finally block on every path. A nested descriptor class is exported so the services bootstrapper
 * can discover and open the service.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.ServiceModel;
using PRIRORA.IONet.Remote.Labelling;
using PRIRORA.Severity;

using PRIRORA.IONet;
using PRIRORA.IONet.Labelling;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RemotingFramework;
using PRIRORA.UtilsLib;

namespace IONet.NetworkClientServices
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    internal sealed class LabellingService : KeepAliveService, ILabellingService
    {
        public const int ServiceVersion = 1;

        /// <summary>
        /// Static, so one trace source is shared by every per-session instance of the service.
        /// </summary>
        private static readonly SeverityTraceSource severityTraceSource = new SeverityTraceSource(nameof(LabellingService));

        /// <summary>
        /// Reports the ServiceVersion constant, currently 1.
        /// </summary>
        int ILabellingService.LabellingServiceVersion()
        {    
            return ServiceVersion;
        }

        bool ILabellingService.RegisterLabelAssociation(Address address, ushort labelId)
        {
            try
            {
                // The debug name is set inside the try, so the finally block clears it even when a
                // later step throws.
                ThreadManager.AddAndSetDebugName(nameof(LabellingService) + "." + nameof(ILabellingService.RegisterLabelAssociation));

                severityTraceSource.TraceEvent(TraceEventType.Verbose, 0,
                    $"Received instruction to register associated address: {address} with label id {labelId}.");

                // The address and label id are wrapped in a new LabelAssociation, and the
                // manager's result is returned unchanged.
                return LabellingManager.Instance.TryRegisterLabelAssociation(LabellingSystemId.Default,
                    new LabelAssociation(address, labelId));
            }
            catch (Exception exception)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"RegisterLabelAssociation: Encountered exception: {exception}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
            // Reached only after an exception was caught, because the try block returns on every
            // other path.
            return false;
        }

        bool ILabellingService.UpdateLabelAssociation(Address address, ushort labelId)
        {
            try
            {
                ThreadManager.AddAndSetDebugName(nameof(LabellingService) + "." + nameof(ILabellingService.UpdateLabelAssociation));

                severityTraceSource.TraceEvent(TraceEventType.Verbose, 0,
                    $"Received instruction to update associated address: {address} with new label id {labelId}.");

                // Uses the same flow as registration but calls TryUpdateLabelAssociation, with the
                // new label id replacing the stored one.
                return LabellingManager.Instance.TryUpdateLabelAssociation(LabellingSystemId.Default,
                    new LabelAssociation(address, labelId));
            }
            catch (Exception exception)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"UpdateLabelAssociation: Encountered exception: {exception}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
            return false;
        }

        bool ILabellingService.DeregisterLabelAssociation(Address address)
        {
            try
            {
                ThreadManager.AddAndSetDebugName(nameof(LabellingService) + "." + nameof(ILabellingService.DeregisterLabelAssociation));

                severityTraceSource.TraceEvent(TraceEventType.Verbose, 0,
                    $"Received instruction to de-register associated address: {address}.");

                // Deregistration needs only the address; no label id is involved.
                return LabellingManager.Instance.TryDeregisterLabelAssociation(LabellingSystemId.Default, address);
            }
            catch (Exception exception)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"DeregisterLabelAssociation: Encountered exception: {exception}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
            return false;
        }

        /// <summary>
        /// Exported as IDescribesService so ServicesBootstrapper imports it with the other
        /// descriptors and builds and opens this service.
        /// </summary>
        [Export(typeof(IDescribesService))]
        private class LabellingServiceDescriptor : ServiceDescriptor<LabellingService, ILabellingService>
        {
        }
    }
}
