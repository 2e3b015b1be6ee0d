/*
 * Provides a per-session remote service that creates, re-aliases and destroys logical devices in
 * the network's logical device registry, which it reaches through LogicalsManager's NetManager.
 * Creation registers the device and returns its assigned address, with Address.FullyMasked
 * signalling failure. Destruction first drops any label association for the address in the default
 * labelling system. It then checks that the domain exists and has a name before deregistering it.
 * Each call names the thread for debugging, converts exceptions into a logged error and a failure
 * result, and clears the thread name in finally.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.ServiceModel;

using PRIRORA.Severity;

using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Labelling;
using PRIRORA.IONet.Logicals;
using PRIRORA.IONet.Remote.Logicals;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RemotingFramework;
using PRIRORA.UtilsLib;

namespace IONet.NetworkClientServices
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    internal sealed class LogicalsFactoryService : KeepAliveService, ILogicalsFactoryService
    {
        public const int ServiceVersion = 1;

        private static readonly SeverityTraceSource severityTraceSource = new SeverityTraceSource(nameof(LogicalsFactoryService), SourceLevels.Information);

        /// <summary>
        /// Evaluated on every access, so it always follows whatever NetManager.Instance currently
        /// returns instead of caching a registry.
        /// </summary>
        private LogicalDevicesRegistry LogicalDevicesRegistry => LogicalsManager.Instance.NetManager.LogicalDevicesRegistry;

        private static DomainsManager Domains => LogicalsManager.Instance.NetManager.Domains;

        int ILogicalsFactoryService.LogicalsFactoryServiceVersion() => ServiceVersion;

        Address ILogicalsFactoryService.CreateLogical(LogicalDevice logicalDevice)
        {
            try
            {
                ThreadManager.AddAndSetDebugName(nameof(LogicalsFactoryService) + "." + nameof(ILogicalsFactoryService.CreateLogical));
                severityTraceSource.TraceEvent(TraceEventType.Information, 0, "Creating {0}.", logicalDevice);

                // A null slot from the registry means registration failed.
                Slot registeredLogical = LogicalDevicesRegistry.RegisterLogicalDevice(logicalDevice);

                if (registeredLogical == null)
                {
                    severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                        "Failed to register {0}.", logicalDevice);
                    // FullyMasked is the failure sentinel here and after an exception, so callers
                    // must compare against it rather than check for null.
                    return Address.FullyMasked;
                }

                // The name lookup only feeds the log message and does not affect the returned
                // address.
                DomainName registeredLogicalName = Domains.Lookup(registeredLogical.Address);
                severityTraceSource.TraceEvent(TraceEventType.Information, 0,
                    "Registered {0} for {1}.", registeredLogicalName, logicalDevice);

                return registeredLogical.Address;
            }
            catch (Exception exception)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, $"CreateLogical: Encountered exception: {exception}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
            return Address.FullyMasked;
        }

        bool ILogicalsFactoryService.ReplaceLogicalComponentAlias(Address logicalAddress, Address newComponentAddress)
        {
            try
            {
                ThreadManager.AddAndSetDebugName(nameof(LogicalsFactoryService) + "." + nameof(ILogicalsFactoryService.ReplaceLogicalComponentAlias));

                var newComponent = Domains.GetDomain(newComponentAddress);
                // The logical address must resolve to a Component; any other domain type, or none,
                // makes the call return false without asking the registry.
                var logical = Domains.GetDomain(logicalAddress) as Component;

                if (logical == null)
                {
                    return false;
                }

                // The registry's boolean is returned as the outcome of the alias replacement.
                var sucess = LogicalDevicesRegistry.ReconfigureLogicalComponentAlias(logical, newComponent);
                return sucess;
            }
            catch (Exception e)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, $"ReplaceLogicalComponentAlias: Encountered exception: {e}");

            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
            return false;
        }

        bool ILogicalsFactoryService.DestroyLogical(Address logicalAddress)
        {
            try
            {
                ThreadManager.AddAndSetDebugName(nameof(LogicalsFactoryService) + "." + nameof(ILogicalsFactoryService.DestroyLogical));

                // Label deregistration runs first and its outcome is only logged, so a logical
                // without a label association can still be destroyed. This step runs even when the
                // domain lookup below finds nothing.
                if (LabellingManager.Instance.TryDeregisterLabelAssociation(LabellingSystemId.Default, logicalAddress))
                {
                    severityTraceSource.TraceEvent(TraceEventType.Information, 0, $"Successfully de-registered label association for deleted logical {logicalAddress}.");
                }
                else
                {
                    severityTraceSource.TraceEvent(TraceEventType.Information, 0, $"Unable to de-register a label association for deleted logical {logicalAddress}.");
                }

                Domain logical = Domains.GetDomain(logicalAddress);
                if (logical == null)
                {
                    return false;
                }
                
                DomainName logicalName = Domains.Lookup(logical.Address);
                // A domain whose name resolves to DomainName.Blank is not deleted, and false is
                // returned before the registry is touched.
                if (logicalName == DomainName.Blank)
                {
                    return false;
                }

                severityTraceSource.TraceEvent(TraceEventType.Information, 0, "Deleting {0} as a logical device.", logicalName);

                if (LogicalDevicesRegistry.DeregisterLogicalDevice(logicalAddress))
                {
                    return true;
                }

                // After this warning, control falls through to the final return false.
                severityTraceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to delete {0} as a logical device.", logicalName);
            }
            catch (Exception exception)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"DestroyLogical: Encountered exception: {exception}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
            // Reached when deregistration fails or an exception was caught.
            return false;
        }

        /// <summary>
        /// Exported so ServicesBootstrapper discovers and opens this service.
        /// </summary>
        [Export(typeof(IDescribesService))]
        private class LogicalsFactoryServiceDescriptor : ServiceDescriptor<LogicalsFactoryService, ILogicalsFactoryService>
        {
        }
    }
}
