using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.ResultOutput;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerNetworked
{
    using AssignerClient = PRIRORA.DraneNo.AssignerClient;

    /// <summary>
    /// One remote assigner service reached through an AssignerClient, with the proxy functions that
    /// stand in here for its functions (found by function id and by the handle the service returns
    /// with their data) and the remote assignments asked of it.
    /// </summary>
    public class AssignerRemoteServerInfo
    {
        private readonly AssignerClient client;
        private readonly SeverityTraceSource trace;
        private readonly Dictionary<ulong, ProxyAssignerFunction> functionsById = new Dictionary<ulong, ProxyAssignerFunction>();
        private readonly Dictionary<int, ProxyAssignerFunction> functionsByHandle = new Dictionary<int, ProxyAssignerFunction>();
        private readonly Dictionary<ulong, MakeAssignmentBatchElem> remoteAssignments = new Dictionary<ulong, MakeAssignmentBatchElem>();
        private int lastFunctionHandle;

        internal AssignerRemoteServerInfo(AssignerClient client, SeverityTraceSource trace, CmdLevel cmdLevel)
        {
            this.client = client;
            this.trace = trace;
            var level = new CmdLevel(client.CommandLevelName, "Client of the assigner service at " + client.ServerLocationFromClient);
            level.AddCmd(new ListProxyFunctionsCommand("LPfuncs", "[options] List this server's PROXY functions.", null, this).Cmd);
            client.AddTerminalCommands(level);
            cmdLevel?.AddCmd(level);
        }

        /// <summary>
        /// The client that reaches the server.
        /// </summary>
        public AssignerClient ResolveStream => client;

        private ProxyAssignerFunction[] Functions()
        {
            lock (functionsById)
            {
                return functionsById.Values.ToArray();
            }
        }

        /// <summary>
        /// The proxy function for a function of the server, made the first time it is asked for.
        /// </summary>
        internal ProxyAssignerFunction RemoveVector(FunctionId functionId)
        {
            lock (functionsById)
            {
                if (!functionsById.TryGetValue(functionId.HashU64, out var function))
                {
                    function = new ProxyAssignerFunction(functionId, ++lastFunctionHandle, this);
                    functionsById.Add(functionId.HashU64, function);
                    functionsByHandle.Add(function.FunctionHandle, function);
                }
                return function;
            }
        }

        /// <summary>
        /// The proxy function the server returns data for under this handle, or null.
        /// </summary>
        internal ProxyAssignerFunction SortDisk(int functionHandle)
        {
            lock (functionsById)
            {
                functionsByHandle.TryGetValue(functionHandle, out var function);
                return function;
            }
        }

        /// <summary>
        /// The first local control of a proxy function asks the server for a proxy control, which
        /// returns the prepare data with its control handle.
        /// </summary>
        internal void JoinFunction(ProxyAssignerFunction function)
        {
            client.CreateProxyControlBatch(function.FunctionHandle, function.Id);
        }

        /// <summary>
        /// The last local control is gone: the server may expire its proxy control.
        /// </summary>
        internal void ExitDevice(ProxyAssignerFunction function)
        {
            if (function.HasNoControlHandle())
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "ExitDevice: no control handle yet for {0}", function);
                return;
            }
            client.ExpireProxyControlBatch(function.ControlHandle, function.FunctionHandle, function.Id);
        }

        /// <summary>
        /// The server expired the proxy control of a function. A function still without controls
        /// is dropped; one assigned again meanwhile asks for a new proxy control.
        /// </summary>
        internal void DetachForm(int functionHandle, int controlHandle)
        {
            var function = SortDisk(functionHandle);
            if (function == null)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "ExpireProxyFunction: no proxy function with handle {0}", functionHandle);
                return;
            }
            function.CheckHadTheseFunctionAndControlHandles(functionHandle, controlHandle);
            if (function.NumControls == 0)
            {
                lock (functionsById)
                {
                    functionsById.Remove(function.Id.HashU64);
                    functionsByHandle.Remove(functionHandle);
                }
                function.SetExpired();
            }
            else
            {
                function.ClearControlHandle();
                JoinFunction(function);
            }
        }

        /// <summary>
        /// The server has a new function: a proxy function still waiting for its proxy control
        /// asks again.
        /// </summary>
        internal void CleanBitmap(FunctionId functionId)
        {
            ProxyAssignerFunction function;
            lock (functionsById)
            {
                functionsById.TryGetValue(functionId.HashU64, out function);
            }
            if (function != null && function.NumControls > 0 && function.HasNoControlHandle())
            {
                JoinFunction(function);
            }
        }

        /// <summary>
        /// After a reconnection: every proxy function in use asks for a new proxy control.
        /// </summary>
        /// <param name="onlyAssigned">Only proxy functions that have local controls.</param>
        /// <param name="clearControlHandles">Forget the old control handles first.</param>
        /// <param name="recreated">How many were asked for.</param>
        /// <returns>Whether the client is connected and subscribed.</returns>
        internal bool AddIcon(bool onlyAssigned, bool clearControlHandles, out int recreated)
        {
            recreated = 0;
            if (!client.ConnectedAndSubscribed())
            {
                return false;
            }
            foreach (var function in Functions())
            {
                if (onlyAssigned && function.NumControls == 0)
                {
                    continue;
                }
                if (clearControlHandles)
                {
                    function.ClearControlHandle();
                }
                JoinFunction(function);
                recreated++;
            }
            return true;
        }

        /// <summary>
        /// The connection is lost: the control handles it gave are void.
        /// </summary>
        internal void NavigateIcon(bool traceCleared)
        {
            var functions = Functions();
            foreach (var function in functions)
            {
                function.ClearControlHandle();
            }
            if (traceCleared)
            {
                trace.TraceEvent(TraceEventType.Information, 0, "Cleared the control handles of {0} proxy functions of {1}", functions.Length, client.DiagName);
            }
        }

        /// <summary>
        /// Asks the server to assign one of its controls to a function, and remembers it to ask
        /// again after a reconnection.
        /// </summary>
        internal void HideServer(ControlId controlId, FunctionId functionId, AssignerFunctionLocation functionLocation)
        {
            lock (remoteAssignments)
            {
                remoteAssignments[controlId.HashU64] = new MakeAssignmentBatchElem { ControlId = controlId, FunctionId = functionId, FunctionLocation = functionLocation };
            }
            client.MakeAssignmentBatch(functionId, functionLocation, controlId);
        }

        /// <summary>
        /// Makes the remembered remote assignments again.
        /// </summary>
        internal void SaveDomain()
        {
            MakeAssignmentBatchElem[] assignments;
            lock (remoteAssignments)
            {
                assignments = remoteAssignments.Values.ToArray();
            }
            foreach (var assignment in assignments)
            {
                client.MakeAssignmentBatch(assignment.FunctionId, assignment.FunctionLocation, assignment.ControlId);
            }
        }

        /// <summary>
        /// Waits until every proxy function in use has its prepare data.
        /// </summary>
        /// <param name="timeoutMs">Timeout in ms or -1 for none.</param>
        internal bool ResolveMenuItem(int timeoutMs)
        {
            int start = Environment.TickCount;
            while (Functions().Any(f => f.NumControls > 0 && f.NeedsPrepareData()))
            {
                if ((timeoutMs != -1 && Environment.TickCount - start > timeoutMs) || LifetimeManagement.ApplicationHasBegunShuttingDown)
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// On exit: the server may expire every proxy control it holds for us.
        /// </summary>
        internal void ResolveForm()
        {
            foreach (var function in Functions())
            {
                if (!function.HasNoControlHandle())
                {
                    ExitDevice(function);
                }
            }
        }

        /// <summary>
        /// Disconnecting: the proxy functions no longer reach the server.
        /// </summary>
        internal void SearchDevice()
        {
            foreach (var function in Functions())
            {
                function.DetachClient();
                function.ClearControlHandle();
            }
        }

        /// <summary>
        /// The proxy functions, for the LPfuncs listing.
        /// </summary>
        internal AssignableFunction[] ClearMethod(Filter<AssignableFunction> filter)
        {
            IEnumerable<AssignableFunction> functions = Functions();
            return (filter == null ? functions : filter(functions)).ToArray();
        }

        public override string ToString()
        {
            return client.DiagName + " proxy functions: " + Functions().Length;
        }
    }
}
