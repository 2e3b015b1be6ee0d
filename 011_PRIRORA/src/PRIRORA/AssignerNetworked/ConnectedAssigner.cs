using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerService;
using PRIRORA.DraneNo;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerNetworked
{
    using AssignerClient = PRIRORA.DraneNo.AssignerClient;
    using Assigner = PRIRORA.AssignerLib.Assigner;

    /// <summary>
    /// The assigner of a program on the network. Its own functions are served to other assigners
    /// through its assigner service (remote controls reach them through proxy controls), and the
    /// functions of the servers it is a client of are reached through proxy functions, found by
    /// the ServerLocation named like the function's location.
    /// </summary>
    public class ConnectedAssigner : Assigner, ISupportsAssignerClient
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("ConnectedAssigner", SourceLevels.Warning);

        private readonly ServerLocation location;
        private readonly AssignerSubscriberManager subscriberManager;
        private readonly AssignerServiceManager serviceManager;
        private readonly AssignerClientManager clients;

        public ConnectedAssigner(ServerLocation serverLocation, ComponentType componentType, HostNetworkInfo netInfo,
            int controlDictionarySize, int functionDictionarySize, IAssignerLatencyManager latencyManager,
            bool singleThreadInput, bool createTcpEndpoint, bool singleThreadOutput, ClientCreationInfo[] clientCreationInfos)
            : base(controlDictionarySize, functionDictionarySize, latencyManager, singleThreadInput, singleThreadOutput)
        {
            location = serverLocation;
            subscriberManager = new AssignerSubscriberManager(this, CmdLevel);
            serviceManager = new AssignerServiceManager(subscriberManager, componentType, createTcpEndpoint);
            clients = new AssignerClientManager(CmdLevel);
            foreach (var info in clientCreationInfos ?? new ClientCreationInfo[0])
            {
                clients.CopyActivity(new AssignerClient(info.ServerLocation, this, componentType, netInfo, info.ServerNetworkComponentType, false));
            }
            LifetimeManagement.OnBeginShutDown += (sender, e) => clients.ResolveStream();
            LifetimeManagement.OnShutDown += (sender, e) => clients.HideFunction();
        }

        public override ServerLocation Location => location;

        /// <summary>
        /// This assigner's service, which returns its functions' data to proxy controls.
        /// </summary>
        public AssignerService.AssignerService Service => serviceManager?.Service;

        public bool HasClients => clients.HideServer() > 0;

        /// <summary>
        /// The client of the server at that location, or null when this assigner has none there.
        /// </summary>
        public AssignerClient ClientForServerLocation(ServerLocation serverLocation)
        {
            return clients.DeployAddin(serverLocation);
        }

        public void OpenService()
        {
            serviceManager.Open();
        }

        public void DisableInputTimout()
        {
            subscriberManager.DisableInputTimeout();
        }

        public void EnableInputTimoutAfterDelay()
        {
            subscriberManager.EnableInputTimeoutAfterDelay();
        }

        /// <summary>
        /// Waits for the clients to connect and subscribe; returns the locations still waited for.
        /// </summary>
        public List<ServerLocation> WaitForAssignerClientsToConnect(int timeoutMs, List<ServerLocation> ignoreList = null)
        {
            return clients.DeployFunction(timeoutMs, ignoreList);
        }

        public bool WaitForClientsFunctionsToConnect(ServerLocation serverLocation, int timeoutMs)
        {
            return clients.ListDeployment(serverLocation, timeoutMs);
        }

        /// <summary>
        /// The client's server for a location named like the ServerLocation, or false.
        /// </summary>
        private static bool TryGetServerLocation(string locationName, out ServerLocation serverLocation)
        {
            return Enum.TryParse(locationName, out serverLocation) && Enum.IsDefined(typeof(ServerLocation), serverLocation);
        }

        protected override AssignableFunction FindFunction(FunctionId functionId, AssignerFunctionLocation functionLocation)
        {
            // A function this process holds is found here whatever location names it.
            var function = ((IAssignerInternals)this).FindFunctionLocally(functionId);
            if (function != null || functionLocation == AssignerFunctionLocation.Local || functionLocation == AssignerFunctionLocation.Default)
            {
                return function;
            }
            if (TryGetServerLocation(functionLocation.ToString(), out var serverLocation))
            {
                return clients.SearchDevice(functionId, functionLocation, serverLocation);
            }
            trace.TraceEvent(TraceEventType.Error, 0, "FindFunction: no server for function [{0} {1}]", functionId, functionLocation);
            return null;
        }

        /// <summary>
        /// A control on a server this assigner is a client of is assigned by that server.
        /// </summary>
        protected override void AssignByIdOrByReference(ControlId controlId, AssignerControlLocation controlLocation, FunctionId functionId,
            AssignerFunctionLocation functionLocation, AssignableControl control = null, AssignableFunction assignableFunction = null)
        {
            if (control == null && controlLocation != AssignerControlLocation.Local && TryGetServerLocation(controlLocation.ToString(), out var serverLocation))
            {
                clients.ResolveForm(serverLocation, controlId, functionId, functionLocation);
                return;
            }
            base.AssignByIdOrByReference(controlId, controlLocation, functionId, functionLocation, control, assignableFunction);
        }

        /// <summary>
        /// The clients of this assigner's service hear of each new function.
        /// </summary>
        protected override void InformServiceOfNewFunction(AssignableFunction newFunction)
        {
            Service?.AllBatchReturnNewFunctionAdded(newFunction.Id);
        }

        internal AssignableFunction CopyAssembly(FunctionId functionId, AssignerFunctionLocation functionLocation)
        {
            return FindFunction(functionId, functionLocation);
        }

        internal void AddPath(MsgEventArgs message)
        {
            ReportStatus(message);
        }

        /// <summary>
        /// Makes an assignment a subscriber asked for, then lets the subscriber manager go on.
        /// </summary>
        internal void UncheckPane(ProxyPrepareDisplayData data)
        {
            try
            {
                if (data.Elem is MakeAssignmentBatchElem make)
                {
                    AssignById(make.ControlId, AssignerControlLocation.Local, make.FunctionId, make.FunctionLocation);
                }
            }
            finally
            {
                data.Free();
                subscriberManager.SetAssignmentMade();
            }
        }

        #region ISupportsAssignerClient

        bool ISupportsAssignerClient.ReassignToService(ServerLocation serverLocation)
        {
            return clients.UpdateReference(serverLocation);
        }

        bool ISupportsAssignerClient.WaitForProxyFunctionsToConnect(ServerLocation serverLocation, int timeout)
        {
            return clients.TestNode(serverLocation, timeout);
        }

        void ISupportsAssignerClient.ClearAllProxyFuncControlHandles(ServerLocation serverLocation)
        {
            clients.CopyOptions(serverLocation);
        }

        /// <summary>
        /// Hands each element a server returned to the proxy function it is for.
        /// </summary>
        void ISupportsAssignerClient.HandleBatchDisplay(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation, AssignerBatchSend batch)
        {
            foreach (var elem in batch.Batch)
            {
                switch (elem)
                {
                    case ReturnProxyDisplayBatchElem display:
                        display.Display.SequenceNo = display.SequenceNo;
                        clients.ChangeAssistant(clientsIdeaOfServerLocation, display.FunctionHandle, display.Display);
                        break;
                    case ReturnProxyPrepareAndControlInfoBatchElem prepare:
                        prepare.Prepare.SequenceNo = prepare.SequenceNo;
                        clients.EnableDatabase(clientsIdeaOfServerLocation, prepare.FunctionHandle, prepare.ControlHandle, prepare.Prepare);
                        break;
                    case ReturnExpiredFunctionHandleBatchElem _:
                        var data = ProxyPrepareDisplayData.MemoryPool.Get();
                        data.Elem = elem;
                        data.ClientsIdeaOfServerLocation = clientsIdeaOfServerLocation;
                        clients.RemoveVector(data);
                        break;
                    case ReturnNewFunctionAddedElem added:
                        clients.EditXmlFile(clientsIdeaOfServerLocation, added.FunctionId);
                        break;
                    default:
                        trace.TraceEvent(TraceEventType.Error, 0, "HandleBatchDisplay: unexpected element {0} from {1}", elem, clientsIdeaOfServerLocation);
                        break;
                }
            }
        }

        void ISupportsAssignerClient.InjectProxyAllDisplayMessage(ServerLocation serverLocation, int functionHandle, MsgEventArgs m)
        {
            clients.DisposeSymbol(serverLocation, functionHandle, m);
        }

        void ISupportsAssignerClient.InjectProxyDisplayMessage(ServerLocation serverLocation, int functionHandle, MsgEventArgs m)
        {
            clients.InsertEditor(serverLocation, functionHandle, m);
        }

        #endregion
    }
}
