/*
 * AssignerServiceManager builds an AssignerService around the supplied ISupportsAssignerService
 * and hosts it as a WCF singleton through SplitSingletonManagedService. It always adds a
 * large-message named-pipe binding and adds a TCP binding only on request. It can also supply its
 * own synchronisation context for the service thread. Exception details are included in faults,
 * and a protobuf endpoint behaviour is added after the protobuf type model is extended.
 * Construction only prepares the host; Open must be called afterwards to start it.
 */
namespace PRIRORA.AssignerService
{
    using NetworkTypes;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using AssignerInterface;
    using NetworkServiceManagerLib;
    using ProtoBuf.ServiceModel;
    using Severity;
    using NetworkUtils.Platform;
    using UtilsLib;

    public class AssignerServiceManager
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("AssignerServiceManager", SourceLevels.Warning);

        private readonly AssignerService service;
        private readonly SplitSingletonManagedService<IAssignerService> managedService;

        public AssignerServiceManager(ISupportsAssignerService assigner, ComponentType componentType, bool createTcpEndpoint = false, bool createSyncronisationContext = false)
        {
            // Stays null unless requested, so by default the managed service gets no custom
            // synchronisation context.
            AssignerSyncronisationContext syncCtx = null;
            if (createSyncronisationContext)
                syncCtx = new AssignerSyncronisationContext($"WCF service thread on \"{componentType}\"");
            try
            {
                service = new AssignerService(assigner, componentType);
                // The named-pipe binding is always first in the list; TCP is appended only when
                // createTcpEndpoint is true.
                var bindings = new List<Binding> { DefaultBindings.MakeLargeMessageNetPipeBinding() };
                if (createTcpEndpoint)
                    bindings.Add(DefaultBindings.MakeLargeMessageTcpBinding());
                managedService = new SplitSingletonManagedService<IAssignerService>(service, bindings,
                    syncCtx);
                managedService.IncludeExceptionDetailsInFaults();
                AddProtoBufBehaviour();
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Failed to create AssignerService: {0}.", ex);
                // When this is false the exception is swallowed, the constructor returns normally,
                // and service or managedService may be left null, so a later Open can fail.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
        }

        public AssignerService Service
        {
            get { return service; }
        }

        public void Open()
        {
            managedService.OpenService();
        }

        /// <summary>
        /// Extra types are registered in the shared protobuf type model before the protobuf
        /// endpoint behaviour is attached.
        /// </summary>
        private void AddProtoBufBehaviour()
        {
            Singleton<ProtoBufTypeModelUtils>.Instance.IncludeExtraTypesInModel();
            managedService.AddOptionalEndpointBehaviour(new ProtoEndpointBehavior());
        }
    }
}
