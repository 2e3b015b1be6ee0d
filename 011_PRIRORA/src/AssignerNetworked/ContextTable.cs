using PRIRORA.DraneNo;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerNetworked;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AssignerNetworked
{
    internal class ContextTable
    {
        private readonly CmdLevel commandLevel;

        private readonly Dictionary<ServerLocation, AssignerRemoteServerInfo> servers = new Dictionary<ServerLocation, AssignerRemoteServerInfo>();

        private PcDataQueue<ProxyPrepareDisplayData> expiryQueue;
        /// <summary>
        /// Trace regarding clients
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("AssignerClientManager", SourceLevels.Warning);

        /// <summary>
        /// Internal constructor
        /// </summary>
        /// <param name="commandLevel"></param>
        internal ContextTable(CmdLevel commandLevel)
        {
            this.commandLevel = commandLevel;
            AddCommands();
            // The queue is created in the constructor, so DetachMethod can enqueue as soon as the
            // table exists.
            CreateExpiryQueue();
        }


        /// <summary>
        /// Get an AssignerRemoteServerInfo for a location
        /// </summary>
        /// <param name="location">Location</param>
        /// <returns>The associated server</returns>
        private AssignerRemoteServerInfo FindServer(ServerLocation location)
        {
            AssignerRemoteServerInfo result;
            lock(servers)
            {
                // result stays null when the location is not registered. Every caller treats null
                // as "no server" and logs or skips instead of throwing.
                servers.TryGetValue(location, out result);
            }
            return result;

       }

        /// <summary>
        /// Register a new client.
        /// </summary>
        /// <param name="client">The client</param>
        internal void OpenSolution(AssignerClient client)
        {
            // The server info is built outside the lock and discarded if the location is already
            // registered. The first registration for a location stays in place and later ones are
            // only logged.
            var newServerData = new AssignerRemoteServerInfo(client, trace, this.commandLevel);

            lock(servers)
            {
                if(! servers.ContainsKey(client.ServerLocationFromClient))
                {
                    servers.Add(client.ServerLocationFromClient, newServerData);
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "Assigner: Attempt to register client for remote service for location {0} but it is already registered", client.ServerLocationFromClient);
                }
            }
        }

        /// <summary>
        /// Connect to remote node for location
        /// </summary>
        /// <param name="location">requested location</param>
        /// <returns>remote server</returns>
        internal AssignerClient ConnectNetwork(ServerLocation location)
        {
            return FindServer(location)?.ClearReference;
        }

        /// <summary>
        /// Make remote assignments on remote server
        /// </summary>
        /// <param name="location">remote server location</param>
        internal void ExitOptions(ServerLocation location)
        {
            trace.TraceEvent(TraceEventType.Information, 0,
                "Remake remote assignments for location {0}", location);

            var serverSpecification = FindServer(location);
            if(serverSpecification != null)
            {
                serverSpecification.SortAddin();
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "RemakeRemoteAssignmentsForLocation: could not find server information for location {0}", location);
            }
        }

        /// <summary>
        /// Wait for all remote servers to connect, we are interested in
        /// </summary>
        /// <param name="timeout">Timeout in ms or -1 if no timeout</param>
        /// <param name="locations">list of locations not to wait for, may be null</param>
        /// <returns>list of servers disconnected from</returns>
        internal List<ServerLocation> ResolveDevice(
            int timeout = -1, List<ServerLocation> locations = null)
        {
            var now = Environment.TickCount;
            var returnedWorkingSets = new List<AssignerRemoteServerInfo>();

            lock(servers)
            {
                // The loop polls a copy of the servers, so the lock is not held while waiting.
                // Servers registered after this point are not waited for.
                returnedWorkingSets = new List<AssignerRemoteServerInfo>(servers.Values);
            }

            if (locations != null)
            {
                // remove servers in other systems.
                returnedWorkingSets.RemoveAll(t => locations.Contains(t.ClearReference.ServerLocationFromClient));
            }

            while (returnedWorkingSets.Count > 0)
            {
                bool clientRemoved = false;
                foreach (var curDisconnectPendingClient in returnedWorkingSets)
                {
                    if(curDisconnectPendingClient.ClearReference.ConnectedAndSubscribed())
                    {
                        // Removing from the list inside the foreach is only allowed because the
                        // loop breaks right after it. Continuing the enumeration after a Remove
                        // would throw InvalidOperationException, so each pass removes at most one
                        // connected server and then starts the scan again.
                        returnedWorkingSets.Remove(curDisconnectPendingClient);
                        clientRemoved = true;
                        
                        trace.TraceEvent(TraceEventType.Information, 0,
                            "Waited {0} for {1} client {2} to connect and subscribe", 
                            (Environment.TickCount - now) , 
                            curDisconnectPendingClient.ClearReference.ServerLocationFromClient, 
                            curDisconnectPendingClient.ClearReference.Name);

                        break;
                    }
                }

                // With -1 the wait ends only when all remaining servers connect or the application
                // starts shutting down.
                if (timeout != -1)
                {
                    // The timeout is checked once per pass, after the scan, so the actual wait can
                    // overrun it by up to one sleep. For example, with a timeout of 250, breaking
                    // can happen at about 300 ms.
                    if (Environment.TickCount > now + timeout)
                    {
                        // timed out
                        trace.TraceEvent(TraceEventType.Information, 0,
                            "Timed out waiting for clients [" + returnedWorkingSets.AsString(false, false, " ") +
                            "] to connect and subscribe");
                        break;
                    }
                }

                if (LifetimeManagement.ApplicationHasBegunShuttingDown)
                {
                    break;
                }

                // The loop sleeps only when a full scan found nobody newly connected. After a
                // removal it rescans at once, so several servers that are already connected are
                // drained without a 100 ms delay each.
                if (!clientRemoved)
                {
                    Thread.Sleep(100);
                }
            }
            // These are the locations still not connected and subscribed, left over after a
            // timeout or a shutdown. The list is empty when every awaited server connected.
            return returnedWorkingSets.Select(t => t.ClearReference.ServerLocationFromClient).ToList();
        }

        /// <summary>
        /// Register our Functions with other server
        /// </summary>
        /// <param name="location">server location</param>
        /// <param name="timeout">Timeout in ms or -1 if no timeout</param>
        /// <returns>true for success</returns>
        internal bool RegisterAddin(ServerLocation location, int timeout)
        {
            var result = false;
            var now = Environment.TickCount;

            var serverSpecification = FindServer(location);

            if (serverSpecification != null )
            {
                // The result reflects SaveToolbox with the given timeout. It is false when no
                // server is registered for the location.
                result = serverSpecification.SaveToolbox(timeout);
                trace.TraceEvent(TraceEventType.Information, 0,
                    "Waited {0} for {1} client {2} to connect functions success {3}",
                    (Environment.TickCount - now) ,
                    serverSpecification.ClearReference.ServerLocationFromClient, 
                    serverSpecification.ClearReference.Name, 
                    result);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "WaitForClientsFunctionsToConnect: No client for location {0}.", location);

            }
            return result;
        }

        /// <summary>
        /// Request server to send server-assigner-client  all assignments for our server location.
        /// </summary>
        /// <param name="location">location</param>
        /// <param name="timeout">timeout</param>
        /// <returns>true if sent and got response</returns>
        internal bool ViewMemory(ServerLocation location, int timeout)
        {
            var result = false;
            var serverData = FindServer(location);
            if (serverData != null)
            {
                // This makes the same SaveToolbox call as RegisterAddin but without tracing. It
                // returns false for an unknown location.
                result = serverData.SaveToolbox(timeout);
            }
            return result;
        }

        /// <summary>
        /// Find remote assignments
        /// </summary>
        /// <param name="location">csp server location</param>
        /// <returns>bool</returns>
        internal bool FindAspect(ServerLocation location)
        {
            bool result = false;
            AssignerRemoteServerInfo csp = FindServer(location);
            if (csp != null)
            {
                // SortAddin runs only when CleanControl succeeds. On failure the assignments are
                // left as they are and false is returned.
                result = csp.CleanControl(true, true, out _);
                if (result)
                {
                    csp.SortAddin();
                }
                else
                {
                    trace.TraceEvent(
                        TraceEventType.Error, 0,
                        "ReassignToService: failed to recreate proxy controls and remake remote assignments for location {0}.",
                        location);
                }
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "ReassignToService: could not find server information for location {0}", location);
            }
            return result;
        }

        /// <summary>
        /// Notify server that control proxies can be collected
        /// </summary>
        /// <param name="location">server location</param>
        internal void ExitTemplate(ServerLocation location)
        {
            // Unknown locations are ignored silently here, unlike most other lookups, which log an
            // error.
            FindServer(location)?.FindView(true);
        }

        /// <summary>
        /// Send a message to a proxy-display on a server
        /// </summary>
        /// <param name="location">Location of server</param>
        /// <param name="displayHandle">display handle</param>
        /// <param name="message">message</param>
        internal void UnregisterConfig(ServerLocation location, int displayHandle, MsgEventArgs message)
        {
            try
            {
                // A missing server or display handle makes this a no-op. Send failures are logged,
                // not thrown.
                FindProxyFunction(location, displayHandle)?.SendMessage(message);
            }
            catch (Exception ex)
            {
                trace.TraceEvent(
                    TraceEventType.Error, 0,
                    "InjectProxyDisplayMessage failed with {0}", ex);
            }
        }

        /// <summary>
        /// Send a message to a proxy-displays on a server
        /// </summary>
        /// <param name="location">Location of server</param>
        /// <param name="displayHandle">display handle</param>
        /// <param name="message">message</param>
        internal void ListEmulator(ServerLocation location, int displayHandle, MsgEventArgs message)
        {
            try
            {
                FindProxyFunction(location, displayHandle)?.AllSendMessage(message);
            }
            catch (Exception ex)
            {
                trace.TraceEvent(
                    TraceEventType.Error, 0,
                    "InjectProxyAllDisplayMessage failed with {0}", ex);
            }
        }

        /// <summary>
        /// Tell a remote server that we are expiring the proxy function
        /// </summary>
        /// <param name="location">remote server</param>
        /// <param name="functionHandle">function handle</param>
        /// <param name="controlHandle">function's control handle</param>
        private void ExpireProxyFunction(ServerLocation location, int functionHandle, int controlHandle)
        {
            var tempServer = FindServer(location);

            if (tempServer != null)
            {
                tempServer.UnregisterBookmark(functionHandle, controlHandle);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "ExpireProxyFunctionReceivedFromServer cannot find server at location {0}", location);
            }
        }

        /// <summary>
        /// Process an expired function
        /// </summary>
        /// <param name="data">original message</param>
        private void ProxyFunctionExpireAction(ProxyPrepareDisplayData data)
        {
            try
            {
                // Only ReturnExpiredFunctionHandleBatchElem elements trigger an expiry on the
                // server. Other elements are still passed to Free.
                if (data.Elem is ReturnExpiredFunctionHandleBatchElem elem)
                {
                    ExpireProxyFunction(data.ClientsIdeaOfServerLocation, elem.FunctionHandle, elem.ControlHandle);
                }

                // Free runs after the expiry call in the same try. An exception from
                // ExpireProxyFunction goes straight to the handler below.
                data.Free();
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "ProxyFunctionExpireAction: Error handling proxy function expiry {0}", ex);
                // The exception is rethrown only when the process is configured to terminate on
                // unhandled exceptions. Otherwise it is logged and the queue keeps processing.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
            }
        }

        /// <summary>
        /// Create thread to handle proxy function expire
        /// </summary>
        private void CreateExpiryQueue()
        {
            // Expiry work runs on the queue's own lowest-priority thread through
            // ProxyFunctionExpireAction, not on the caller's thread.
            expiryQueue = new PcDataQueue<ProxyPrepareDisplayData>("Assigner Handle Proxy Function Expiry",
                trace, ProxyFunctionExpireAction, ThreadPriority.Lowest);
        }

        /// <summary>
        /// inform the server that a proxy function at txServerLocation has been been added
        /// </summary>
        /// <param name="location">tx server location for the proxy function</param>
        /// <param name="functionId">function id</param>
        internal void GenerateDevice(ServerLocation location, FunctionId functionId)
        {
            // Fire-and-forget, so the caller does not wait. Exceptions are logged here and never
            // reach the caller.
            Task.Run(() =>
            {
                try
                {
                    ThreadManager.AddAndSetDebugName("InformNewRemoteFunctionAdded");
                    AddProxyFunction(location, functionId);
                }
                catch (Exception ex)
                {
                    trace.TraceEvent(TraceEventType.Error, 0,
                        "InformNewRemoteFunctionAdded: {0}", ex);
                }
                finally
                {
                    // The debug name is cleared in finally so the pooled thread does not keep it
                    // after a failure.
                    ThreadManager.ClearDebugName();
                }
            });
        }

        /// <summary>
        /// Find the remote functions on this server
        /// Used in response to a add proxy function message from a server
        /// </summary>
        /// <param name="location">server</param>
        /// <param name="functionId">function</param>
        private void AddProxyFunction(ServerLocation location, FunctionId functionId)
        {
            AssignerRemoteServerInfo serverSpec = FindServer(location);
            if (serverSpec != null)
            {
                serverSpec.AttachMenuItem(functionId);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "FindProxyFunction cannot find server at location {0}", location);
            }
        }

        /// <summary>
        /// Message for message proxy ready function.
        /// </summary>
        /// <param name="location">server location</param>
        /// <param name="displayHandle">display handle</param>
        /// <param name="value">value</param>
        internal void InsertDatabase(ServerLocation location, int displayHandle, ValueEventArgs value)
        {
            try
            {
                ProxyAssignerFunction proxyAssignerFunction = FindProxyFunction(location, displayHandle);
                if (proxyAssignerFunction != null)
                {
                    // When CopyStream returns true, the value is handed to CloseView and not
                    // delivered to the displays.
                    if (proxyAssignerFunction.CopyStream())
                    {
                        // ecs watchdog code has expired, 
                        proxyAssignerFunction.CloseView(value);
                    }
                    else
                    {
                        proxyAssignerFunction.SendToDisplays(value);
                    }
                }
            }
            catch (Exception ex)
            {
                trace.TraceEvent(
                    TraceEventType.Error, 0,
                    "InjectProxyDisplay failed with {0}", ex);
            }
        }

        /// <summary>
        /// Message for proxy prepare or control info.
        /// </summary>
        /// <param name="location">Location of server</param>
        /// <param name="displayHandle">Display handle</param>
        /// <param name="prepareHandle">Prepare handle</param>
        /// <param name="prepareInfo">Prepare or control info</param>
        internal void ListConnection(
            ServerLocation location, int displayHandle, int prepareHandle, PrepareEventArgs prepareInfo)
        {
            try
            {
                ProxyAssignerFunction proxyAssignerFunction = FindProxyFunction(location, displayHandle);
                if (proxyAssignerFunction != null)
                {
                    // This follows the same rule as InsertDatabase: when CopyStream returns true,
                    // the info goes to CloseView.
                    if (proxyAssignerFunction.CopyStream())
                    {
                        // ecs watchdog code has expired, 
                        proxyAssignerFunction.CloseView(prepareInfo);
                    }
                    else
                    {
                        // The prepare handle is stored before LoadAssistant is called with the
                        // info.
                        proxyAssignerFunction.SplitOptions = prepareHandle;
                        proxyAssignerFunction.LoadAssistant(prepareInfo, true);
                    }
                }
            }
            catch (Exception ex)
            {
                trace.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "InjectProxyPrepareAndControlInfo failed with {0}", ex);
            }
        }

        /// <summary>
        /// Find a proxy function
        /// </summary>
        /// <param name="location">Server location</param>
        /// <param name="displayHandle">Display handle</param>
        /// <returns>Proxy function</returns>
        private ProxyAssignerFunction FindProxyFunction(ServerLocation location, int displayHandle)
        {
            ProxyAssignerFunction displayingView = null;
            AssignerRemoteServerInfo csp = FindServer(location);
            if (csp != null)
            {
                displayingView = csp.ReduceAction(displayHandle);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "FindProxyFunction cannot find server at location {0}", location);
            }
            return displayingView;
        }

        /// <summary>
        /// Used on exit to close all contexts
        /// </summary>
        internal void OpenAction()
        {
            // The lock is held while every server's CopyEditor runs, so registrations wait until
            // all of them return.
            lock(servers)
            {
                foreach (var context in servers)
                {
                    context.Value.CopyEditor();
                }
            }
        }

        /// <summary>
        /// Disconnect all the servers
        /// </summary>
        internal void ClearReference()
        {
            // The lock is held across every DetachMethod call in the same way.
            lock(servers)
            {
                foreach (var context in servers)
                {
                    context.Value.DetachMethod();
                }
            }
        }

        /// <summary>
        /// Make remote assignments
        /// </summary>
        /// <param name="location">csp server</param>
        /// <param name="controlId">control handle</param>
        /// <param name="functionId">function handle</param>
        /// <param name="functionLocation">function</param>
        internal void EnableContext(ServerLocation location, ControlId controlId, FunctionId functionId, AssignerFunctionLocation functionLocation)
        {
            trace.TraceEvent(
                TraceEventType.Information,
                0,
                "Ask server {0} for remote assignment:", location);
            trace.TraceEvent(
                TraceEventType.Information,
                0,
                "    Control  [{0}]", controlId);
            trace.TraceEvent(
                TraceEventType.Information,
                0,
                "    Function [{0} {1}]", functionId, functionLocation);

            var serv = FindServer(location);

            if (serv != null)
            {
                serv.EditStore(controlId, functionId, functionLocation);
            }
            else
            {
                trace.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "MakeRemoteAssignment: Failed to find server at location {0} assigning [{1} {2}] -> [{3}]",
                    location,
                    functionId, functionLocation,
                    controlId);
            }
        }

        /// <summary>
        /// Find a ProxyFunctionInfo using a Location
        /// </summary>
        /// <param name="functionId">Function handle</param>
        /// <param name="functionLocation">Location</param>
        /// <param name="location">server location</param>
        /// <returns>Found function or null</returns>
        internal AssignableFunction CopyEditor(FunctionId functionId, AssignerFunctionLocation functionLocation, ServerLocation location)
        {
            AssignableFunction result = null;

            AssignerRemoteServerInfo csp = FindServer(location);

            if (csp != null)
            {
                // A null result means either an unknown location, which is logged, or a function
                // the server does not know, which is not logged.
                result = csp.UncheckDeployment(functionId);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "FindFunction: no connection to server at location {0} when finding function [{1} {2}]",
                    location, functionId, functionLocation);
            }

            return result;
        }

        /// <summary>
        /// Process an expired function 
        /// </summary>
        /// <param name="data">message</param>
        internal void DetachMethod(ProxyPrepareDisplayData data)
        {
            // This only queues the data. ProxyFunctionExpireAction does the processing later on
            // the expiry queue.
            expiryQueue.Enqueue(data);
        }

        /// <summary>
        /// Number of servers we are talking to
        /// </summary>
        /// <returns>count</returns>
        internal int UncheckDeployment()
        {
            lock(servers)
            {
                // The count is read under the lock because registration can run on other threads.
                return servers.Count;
            }
        }

        private void AddCommands()
        {
            var cmdLevel = new CmdLevel("CLients", "Client diagnostics.");
            commandLevel.AddCmd(cmdLevel);
            // LPfuncs is added to the parent command level, not to the CLients level created
            // above.
            commandLevel.AddCmd(new ListProxyFunctionsCommand("LPfuncs",
                "[options] List PROXY functions (case sensitive). Help for options", SelectServers, null).Cmd);

            cmdLevel.AddCmd(new Cmd("List", "List all the clients we have.", ListClients));
        }

        private void ListLocations()
        {
            lock(servers)
            {
                foreach (var location in servers.Keys)
                {
                    Console.WriteLine(location);
                }
            }
        }

        private Dictionary<ServerLocation, AssignerRemoteServerInfo> SelectServers(ServerLocation[] locations)
        {
            if (locations == null)
            {
                lock(servers)
                {
                    // A copy is returned so the command can iterate it without holding the lock.
                    return new Dictionary<ServerLocation, AssignerRemoteServerInfo>(servers);
                }
            }

            // ToDictionary throws ArgumentException if the same location is passed twice.
            var contexts = locations
                .ToDictionary(t => t, t => FindServer(t));

            var noClients = contexts
                .Where(t => t.Value == null)
                .ToArray();

            // If any requested location is unregistered, the whole selection fails. The command
            // then gets null and the registered locations are printed instead.
            if (noClients.Length > 0)
            {
                Console.WriteLine("No servers registered for location(s) {0} only the following locations are registered:", noClients.AsString(false, true, " "));
                ListLocations();
                return null;
            }

            return contexts;
        }

        private void ListClients()
        {
            Console.WriteLine("Our clients which allow us to connect to remote servers:");
            lock(servers)
            {
                // Indexing servers[client] is valid here because the keys are enumerated under the
                // same lock.
                foreach (var client in servers.Keys)
                {
                    Console.WriteLine("  Client for location {0}: {1}", client, servers[client]);
                }
            }
        }
    }
}
