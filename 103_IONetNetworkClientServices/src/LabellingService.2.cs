using System;
using System.ServiceModel;
using System.ComponentModel.Composition;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RemotingFramework;
using PRIRORA.IONet;
using PRIRORA.IONet.Remote.Labelling;
using PRIRORA.Severity;
using System.Diagnostics;
using PRIRORA.IONet.Labelling;
using PRIRORA.IONet.Domains;

namespace IONet.NetworkClientServices
{
    /// <summary>
    /// Implements <see cref="ILabellingService"/>.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    internal sealed class LabellingService : KeepAliveService, ILabellingService
    {
        /// <summary>
        /// The current version of the service.
        /// </summary>
        public const Int32 ServiceVersion = 1;

        /// <summary>
        /// Two-way channel (tracing and service version).
        /// </summary>
        [Export(typeof(IDescribesService))]
        private class Descriptor : ServiceDescriptor<LabellingService, ILabellingService> { }

        /// <summary>
        /// Constructor.
        /// </summary>
        public LabellingService() : base() { }

        /// <summary>
        /// The trace-source for this class.
        /// </summary>
        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("LabellingService", SourceLevels.Verbose);


        #region ILabellingService

        /// <summary>
        /// Gets the version of the service.
        /// </summary>
        /// <returns>The service version.</returns>
        Int32 ILabellingService.LabellingServiceVersion()
        {
            // Literal kept in step with ServiceVersion by hand.
            return 1;
        }

        /// <summary>
        /// Registers a label association with the server instance.
        /// </summary>
        /// <param name="address">The network address of the associated.</param>
        /// <param name="labelId">The label id to associate.</param>
        /// <returns><b>false</b> on failure; <b>true</b> on success.</returns>
        bool ILabellingService.RegisterLabelAssociation(Address address, UInt16 labelId)
        {
            // These calls trace at Verbose, which this source passes because it was created at
            // SourceLevels.Verbose.
            LabellingService.Tracer.TraceEvent(TraceEventType.Verbose, 0, String.Format("Received instruction to register associated address: {0} with label id {1}.", address, labelId));
            // All labelling operations from this service work in the Client labelling system, the
            // same one DestroyLogical clears.
            return LabellingManager.Instance.TryRegisterLabelAssociation(LabellingSystemId.Client, new LabelAssociation(address, labelId));
        }

        /// <summary>
        /// Updates a label association with the server instance.
        /// </summary>
        /// <param name="address">The network address of the associated.</param>
        /// <param name="labelId">The new label id to associate.</param>
        /// <returns><b>false</b> on failure; <b>true</b> on success.</returns>
        bool ILabellingService.UpdateLabelAssociation(Address address, UInt16 labelId)
        {
            LabellingService.Tracer.TraceEvent(TraceEventType.Verbose, 0, String.Format("Received instruction to update associated address: {0} with new label id {1}.", address, labelId));
            // Whether an update to an unregistered address fails is decided by LabellingManager;
            // only its result is returned.
            return LabellingManager.Instance.TryUpdateLabelAssociation(LabellingSystemId.Client, new LabelAssociation(address, labelId));
        }

        /// <summary>
        /// De-registers a label association with the server instance.
        /// </summary>
        /// <param name="address">The network address of the associated.</param>
        /// <returns><b>false</b> on failure; <b>true</b> on success.</returns>
        bool ILabellingService.DeregisterLabelAssociation(Address address)
        {
            LabellingService.Tracer.TraceEvent(TraceEventType.Verbose, 0, String.Format("Received instruction to de-register associated address: {0}.", address));
            return LabellingManager.Instance.TryDeregisterLabelAssociation(LabellingSystemId.Client, address);
        }

        #endregion
    }
}
