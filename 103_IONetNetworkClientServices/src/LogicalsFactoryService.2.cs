using System;
using System.Linq;
using System.ServiceModel;
using System.ComponentModel.Composition;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RemotingFramework;
using PRIRORA.IONet;
using PRIRORA.IONet.Remote.Logicals;
using PRIRORA.Severity;
using System.Diagnostics;
using PRIRORA.IONet.Logicals;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Labelling;

namespace IONet.NetworkClientServices
{
    /// <summary>
    /// Implements <see cref="ILogicalsFactoryService"/>.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    internal sealed class LogicalsFactoryService : KeepAliveService, ILogicalsFactoryService
    {
        /// <summary>
        /// The current version of the service.
        /// </summary>
        public const Int32 ServiceVersion = 1;

        /// <summary>
        /// Two-way channel (tracing and service version).
        /// </summary>
        [Export(typeof(IDescribesService))]
        private class Descriptor : ServiceDescriptor<LogicalsFactoryService, ILogicalsFactoryService> {}

        /// <summary>
        /// Constructor.
        /// </summary>
        public LogicalsFactoryService() : base() { }

        /// <summary>
        /// The trace-source for this class.
        /// </summary>
        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("LogicalsFactoryService", SourceLevels.Information);
        
        /// <summary>
        /// Quick access to the logical devices registry.
        /// </summary>
        private LogicalDevicesRegistry LogicalDevices
        {
            // Read on every access from the bootstrap net state.
            get { return NetStateBootstrap.Instance.NetState.LogicalDevicesRegistry; }
        }

        /// <summary>
        /// Quick access to the domains manager.
        /// </summary>
        private static DomainsManager Domains
        {
            get { return NetStateBootstrap.Instance.NetState.Domains; }
        }
        
        #region ILogicalsFactoryService
        
        /// <summary>
        /// Gets the version of the service.
        /// </summary>
        /// <returns>The service version.</returns>
        Int32 ILogicalsFactoryService.LogicalsFactoryServiceVersion()
        {
            // Literal kept in step with ServiceVersion by hand.
            return 1;
        }

        /// <summary>
        /// Create a new logical device, and register it with the system.
        /// </summary>
        /// <param name="device">The logical device description.</param>
        /// <returns>The address of the new logical device, or <b>Address.FullyMasked</b> on error.</returns>
        Address ILogicalsFactoryService.CreateLogical(LogicalDevice device)
        {
            LogicalsFactoryService.Tracer.TraceEvent(TraceEventType.Information, 0, "Creating {0}.", device);
            var slot = this.LogicalDevices.RegisterLogicalDevice(device);
            // A null slot means registration was refused; Address.FullyMasked is the error value
            // the contract promises to clients.
            if (slot == null)
            {
                LogicalsFactoryService.Tracer.TraceEvent(TraceEventType.Error, 0, "Failed to register {0}.", device);
                return Address.FullyMasked;
            }
            // The domain name is looked up from the new slot's address, so the trace shows the
            // name the registry assigned.
            LogicalsFactoryService.Tracer.TraceEvent(TraceEventType.Information, 0, "Registered {0} for {1}.", LogicalsFactoryService.Domains.Lookup(slot.Address), device);
            return slot.Address;
        }

        /// <summary>
        /// Replaces a logical component's alias.
        /// </summary>
        /// <param name="componentAddress">The address of the logical component.</param>
        /// <param name="aliasAddress">The address of the new alias.</param>
        /// <returns>Boolean for success or failure.</returns>
        bool ILogicalsFactoryService.ReplaceLogicalComponentAlias(Address componentAddress, Address aliasAddress)
        {
            // The alias is not null-checked here; an unknown alias address reaches
            // ReconfigureLogicalComponentAlias as null.
            var alias = LogicalsFactoryService.Domains.GetDomain(aliasAddress);
            // The "as" cast returns null both for an unknown address and for a domain that is not
            // a Component, and both give false.
            var component = LogicalsFactoryService.Domains.GetDomain(componentAddress) as Component;
            if (component == null)
            {
                return false;
            }
            return this.LogicalDevices.ReconfigureLogicalComponentAlias(component, alias);
        }

        /// <summary>
        /// Destroys a logical device and de-registers it from the system.
        /// </summary>
        /// <param name="domainAddress">The address of the logical.</param>
        /// <returns><b>false</b> on failure; <b>true</b> on success.</returns>
        bool ILogicalsFactoryService.DestroyLogical(Address domainAddress)
        {
            // The label association is removed before the device is checked, so it is dropped even
            // when the deletion below returns false.
            if (LabellingManager.Instance.TryDeregisterLabelAssociation(LabellingSystemId.Client, domainAddress))
            {
                LogicalsFactoryService.Tracer.TraceEvent(TraceEventType.Information, 0, String.Format("Successfully de-registered label association for deleted logical {0}.", domainAddress));
            }
            else
            {
                // Not finding an association is expected for unlabelled logicals, so it is traced
                // at Information, not Warning.
                LogicalsFactoryService.Tracer.TraceEvent(TraceEventType.Information, 0, String.Format("Unable to de-register a label association for deleted logical {0}.", domainAddress));
            }
            var domain = LogicalsFactoryService.Domains.GetDomain(domainAddress);
            if (domain == null)
            {
                return false;
            }
            var domainName = LogicalsFactoryService.Domains.Lookup(domain.Address);
            // A domain whose name resolves to Blank is refused before deregistration is attempted.
            if (domainName == DomainName.Blank)
            {
                return false;
            }
            LogicalsFactoryService.Tracer.TraceEvent(TraceEventType.Information, 0, "Deleting {0} as a logical device.", domainName);
            // Deregistration uses the caller's address, not domain.Address.
            if (this.LogicalDevices.DeregisterLogicalDevice(domainAddress))
            {
                return true;
            }
            LogicalsFactoryService.Tracer.TraceEvent(TraceEventType.Warning, 0, "Failed to delete {0} as a logical device.", domainName);
            return false;
        }

        #endregion
    }
}
