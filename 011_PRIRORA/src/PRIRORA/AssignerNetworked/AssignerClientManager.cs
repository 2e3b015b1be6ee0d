/*
 * Keeps one AssignerRemoteServerInfo per ServerLocation and routes each location-based request to
 * it, mostly by looking the location up and calling a single method on the stored info. Entries
 * are added by CopyActivity and read by every other member. Every access to the shared servers
 * dictionary is made under a lock on it, because callers include a Task.Run worker, the expiry
 * queue's handler and console commands. Proxy expiry data goes through expiryQueue instead of
 * being handled at once. The constructor registers the console diagnostics commands and then
 * creates the queue, so RemoveVector needs a fully built instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRORA.DraneNo;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerNetworked
{
    using AssignerClient = PRIRORA.DraneNo.AssignerClient;

    internal class AssignerClientManager
    {
        /// <summary>
        /// Shared by all instances; its level is fixed at Warning here, so the Information calls
        /// below are recorded only if that level is changed.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("AssignerClientManager", SourceLevels.Warning);
        private readonly CmdLevel cmdLevel;
        /// <summary>
        /// Keyed by the client's ServerLocationFromClient at registration, so the locations callers
        /// pass must match that value to be found.
        /// </summary>
        private readonly Dictionary<ServerLocation, AssignerRemoteServerInfo> servers = new Dictionary<ServerLocation, AssignerRemoteServerInfo>();
        /// <summary>
        /// Assigned once, by CreateExpiryQueue, from the constructor; RemoveVector is its only
        /// producer.
        /// </summary>
        private PcDataQueue<ProxyPrepareDisplayData> expiryQueue;

        /// <summary>
        /// Constructor.
        /// </summary>
        internal AssignerClientManager(CmdLevel cmdLevel)
        {
            this.cmdLevel = cmdLevel;
            // Commands are added before the queue exists; the command handlers read only servers,
            // which the field initializer has already set.
            AddCommands();
            CreateExpiryQueue();
        }

        /// <summary>
        /// Returns null when the location is unregistered, because TryGetValue leaves the out value
        /// as default; callers either skip or log on null.
        /// </summary>
        private AssignerRemoteServerInfo FindServerInfo(ServerLocation location)
        {
            lock (servers)
            {
                servers.TryGetValue(location, out var remoteService);
                return remoteService;
            }
        }

        internal void CopyActivity(AssignerClient client)
        {
            // The info object is built before the lock is taken, so its construction never holds
            // up other threads that use servers.
            AssignerRemoteServerInfo remoteService = new AssignerRemoteServerInfo(client, trace, cmdLevel);

            lock (servers)
            {
                // First registration wins: a second client for the same location is logged and its
                // newly built info is dropped, not replaced.
                if (!servers.ContainsKey(client.ServerLocationFromClient))
                {
                    servers.Add(client.ServerLocationFromClient, remoteService);
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "Assigner: Attempt to register client for remote service for location {0} but it is already registered", client.ServerLocationFromClient);
                }
            }
        }

        internal AssignerClient DeployAddin(ServerLocation location)
        {
            // Yields null for an unknown location instead of throwing.
            return FindServerInfo(location)?.ResolveStream;
        }

        internal void SaveConfig(ServerLocation location)
        {
            trace.TraceEvent(TraceEventType.Information, 0, "Remake remote assignments for location {0}", location);

            AssignerRemoteServerInfo remoteService = FindServerInfo(location);

            if (remoteService != null)
            {
                // No return value to report; failure to find the location is only logged.
                remoteService.SaveDomain();
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "RemakeRemoteAssignmentsForLocation: could not find server information for location {0}", location);
            }
        }

        /// <summary>
        /// Polls the registered clients until each reports ConnectedAndSubscribed, the timeout
        /// passes or shutdown begins. It returns the locations still waiting, so an empty list
        /// means every checked client connected. A timeoutMs of -1 waits without limit.
        /// </summary>
        internal List<ServerLocation> DeployFunction(int timeoutMs = -1, List<ServerLocation> excludedLocations = null)
        {
            int startTime = Environment.TickCount;
            List<AssignerRemoteServerInfo> remoteServers;
            
            // Takes a snapshot under the lock so the polling below runs without holding it;
            // servers registered after this point are not waited on.
            lock (servers)
            {
                remoteServers = new List<AssignerRemoteServerInfo>(servers.Values);
            }
            
            if (excludedLocations != null)
            {
                // Exclusion compares each client's ServerLocationFromClient, the same value used
                // as its dictionary key.
                remoteServers.RemoveAll(s => excludedLocations.Contains(s.ResolveStream.ServerLocationFromClient));
            }

            while (remoteServers.Count > 0)
            {
                bool done = false;

                // Each pass removes at most one ready server, then breaks at once, since removing
                // from a List while enumerating it would make the next MoveNext throw.
                foreach (AssignerRemoteServerInfo remoteService in remoteServers)
                {
                    if (remoteService.ResolveStream.ConnectedAndSubscribed())
                    {
                        remoteServers.Remove(remoteService);
                        done = true;
                        trace.TraceEvent(TraceEventType.Information, 0, "Waited {0} for {1} client {2} to connect and subscribe", Environment.TickCount - startTime, remoteService.ResolveStream.ServerLocationFromClient, remoteService.ResolveStream.Name);
                        break;
                    }
                }

                // Checked after every pass. For example, with startTime 1000 and timeoutMs 500,
                // the loop stops once TickCount exceeds 1500, and the servers still listed are
                // returned.
                if (timeoutMs != -1 && Environment.TickCount > (startTime + timeoutMs))
                {
                    trace.TraceEvent(TraceEventType.Information, 0, "Timed out waiting for clients [" + remoteServers.AsString(false, false) + "] to connect and subscribe");
                    break;
                }

                // Stops waiting during shutdown; the servers not yet seen as ready are still
                // returned.
                if (LifetimeManagement.ApplicationHasBegunShuttingDown)
                {
                    break;
                }
                
                // A pass that removed a server skips the sleep, so the next ready one is picked up
                // at once; only a pass with no progress waits 100 ms.
                if (!done)
                {
                    Thread.Sleep(100);
                }
            }
            
            return remoteServers.Select(s => s.ResolveStream.ServerLocationFromClient).ToList();
        }

        /// <summary>
        /// Same wait as TestNode, but it also traces how long it took and logs an unknown location
        /// as an error.
        /// </summary>
        internal bool ListDeployment(ServerLocation location, int timeoutMs)
        {
            bool success = false;
            int startTime = Environment.TickCount;
            AssignerRemoteServerInfo remoteService = FindServerInfo(location);
            
            if (remoteService != null)
            {
                // The whole timeout is handed to ResolveMenuItem; startTime is used only for the
                // elapsed time in the trace.
                success = remoteService.ResolveMenuItem(timeoutMs);
                
                trace.TraceEvent(TraceEventType.Information, 0,
                               "Waited {0} for {1} client {2} to connect functions success {3}",
                               Environment.TickCount - startTime, remoteService.ResolveStream.ServerLocationFromClient,
                               remoteService.ResolveStream.Name, success);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "WaitForClientsFunctionsToConnect: No client for location {0}.", location);
            }
            
            return success;
        }

        /// <summary>
        /// Returns false for an unknown location without logging anything itself; otherwise it
        /// returns whatever ResolveMenuItem reports.
        /// </summary>
        internal bool TestNode(ServerLocation location, int timeoutMs)
        {
            bool success = false;
            AssignerRemoteServerInfo remoteService = FindServerInfo(location);
            
            if (remoteService != null)
            {
                success = remoteService.ResolveMenuItem(timeoutMs);
            }
            
            return success;
        }

        internal bool UpdateReference(ServerLocation location)
        {
            bool success = false;
            AssignerRemoteServerInfo remoteService = FindServerInfo(location);
            
            if (remoteService != null)
            {
                // SaveDomain runs only when AddIcon succeeds, and the AddIcon result is what the
                // method returns.
                success = remoteService.AddIcon(true, true, out _);
                
                if (success)
                {
                    remoteService.SaveDomain();
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "ReassignToService: failed to recreate proxy controls and remake remote assignments for location {0}.", location);
                }
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "ReassignToService: could not find server information for location {0}", location);
            }
            
            return success;
        }

        internal void CopyOptions(ServerLocation location)
        {
            // An unknown location is ignored without logging.
            FindServerInfo(location)?.NavigateIcon(true);
        }

        /// <summary>
        /// Exceptions thrown while finding or messaging the proxy function are caught and traced,
        /// so callers never see them. Differs from DisposeSymbol only in calling SendMessage rather
        /// than AllSendMessage.
        /// </summary>
        internal void InsertEditor(ServerLocation location, int functionHandle, MsgEventArgs args)
        {
            try
            {
                FindProxyFunction(location, functionHandle)?.SendMessage(args);
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "InjectProxyDisplayMessage failed with {0}", e);
            }
        }

        internal void DisposeSymbol(ServerLocation location, int functionHandle, MsgEventArgs args)
        {
            try
            {
                FindProxyFunction(location, functionHandle)?.AllSendMessage(args);
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "InjectProxyAllDisplayMessage failed with {0}", e);
            }
        }

        /// <summary>
        /// On receipt of a proxy expiry message from a server remove our cached handle to that function.
        /// </summary>
        /// <param name="location">The server location from which we have received this message.</param>
        /// <param name="functionHandle">The id of the function that has expired.</param>
        /// <param name="controlHandle">The id of the expiring control.</param>
        private void ExpireProxyFunction(ServerLocation location, int functionHandle, int controlHandle)
        {
            AssignerRemoteServerInfo remoteService = FindServerInfo(location);
            
            if (remoteService != null)
            {
                remoteService.DetachForm(functionHandle, controlHandle);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "ExpireProxyFunctionReceivedFromServer cannot find server at location {0}", location);
            }
        }

        /// <summary>
        /// Runs as the queue's handler for each item; only ReturnExpiredFunctionHandleBatchElem
        /// elements cause an expiry, and other element types are just freed.
        /// </summary>
        private void HandleProxyFunctionExpiry(ProxyPrepareDisplayData data)
        {
            try
            {
                if (data.Elem is ReturnExpiredFunctionHandleBatchElem returnExpiredFunctionHandleElem)
                {
                    ReturnExpiredFunctionHandleBatchElem returnExpiredFunctionHandleBatchElem = returnExpiredFunctionHandleElem;
                    ExpireProxyFunction(data.ClientsIdeaOfServerLocation, returnExpiredFunctionHandleBatchElem.FunctionHandle, returnExpiredFunctionHandleBatchElem.ControlHandle);
                }

                // Reached only when the expiry succeeded; if it throws, Free is skipped and
                // control goes to the catch.
                data.Free();
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "ProxyFunctionExpireAction: Error handling proxy function expiry {0}", e);
                // The error is always traced first; it is rethrown only when
                // ProcessUtil.UnhandledExceptionsTerminateProcess is set, and otherwise swallowed
                // so later items keep being handled.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }

        private void CreateExpiryQueue()
        {
            // Passes HandleProxyFunctionExpiry as the handler for queued items, together with
            // ThreadPriority.Lowest.
            expiryQueue = new PcDataQueue<ProxyPrepareDisplayData>("Assigner Handle Proxy Function Expiry", trace, HandleProxyFunctionExpiry, ThreadPriority.Lowest);
        }

        /// <summary>
        /// Tell the servers about the new function. We need to do this in another thread because we can't
        /// return the new function too a monitored function until we have told all the servers about it.
        /// </summary>
        /// <param name="location">The Server location of the server informing us of a new local function.</param>
        /// <param name="functionId">The local function that is new.</param>
        internal void EditXmlFile(ServerLocation location, FunctionId functionId)
        {
            // Returns as soon as the task is queued, and nothing observes it; errors inside are
            // only traced.
            Task.Run(() =>
                     {
                         try
                         {
                             ThreadManager.AddAndSetDebugName("InformNewRemoteFunctionAdded");
                             InformNewRemoteFunctionAdded(location, functionId);
                         }
                         catch (Exception e)
                         {
                             trace.TraceEvent(TraceEventType.Error, 0, "InformNewRemoteFunctionAdded: {0}", e);
                         }
                         finally
                         {
                             // Runs in finally so the name set above is cleared even after an
                             // exception, because the task runs on a pooled thread.
                             ThreadManager.ClearDebugName();
                         }
                     });
        }

        /// <summary>
        /// An unknown location is only logged; CleanBitmap is not called.
        /// </summary>
        private void InformNewRemoteFunctionAdded(ServerLocation location, FunctionId functionId)
        {
            AssignerRemoteServerInfo remoteService = FindServerInfo(location);
            
            if (remoteService != null)
            {
                remoteService.CleanBitmap(functionId);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "FindProxyFunction cannot find server at location {0}", location);
            }
        }
        
        /// <summary>
        /// An unknown location or handle gives no proxy function and nothing is sent. When
        /// AddTreeNode is true the args go to FormatWindow; otherwise they go straight to
        /// SendToDisplays. Exceptions are traced, not passed on.
        /// </summary>
        internal void ChangeAssistant(ServerLocation location, int functionHandle, ValueEventArgs args)
        {
            try
            {
                ProxyAssignerFunction proxyFunction = FindProxyFunction(location, functionHandle);
                        
                if (proxyFunction != null)
                {
                    if (proxyFunction.AddTreeNode())
                    {
                        proxyFunction.FormatWindow(args);
                    }
                    else
                    {
                        proxyFunction.SendToDisplays(args);
                    }
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "InjectProxyDisplay failed with {0}", e);
            }
        }

        internal void EnableDatabase(ServerLocation location, int functionHandle, int controlHandle, PrepareEventArgs prepareArgs)
        {
            try
            {
                ProxyAssignerFunction proxyFunction = FindProxyFunction(location, functionHandle);
                        
                if (proxyFunction != null)
                {
                    // Same choice as ChangeAssistant: when AddTreeNode is true the prepare args go
                    // to FormatWindow and controlHandle is not applied.
                    if (proxyFunction.AddTreeNode())
                    {
                        proxyFunction.FormatWindow(prepareArgs);
                    }
                    else
                    {
                        // ControlHandle must be set before SetPrepareData so the prepare data is applied
                        // with this control handle.
                        proxyFunction.ControlHandle = controlHandle;
                        proxyFunction.SetPrepareData(prepareArgs, true);
                    }
                             
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "InjectProxyPrepareAndControlInfo failed with {0}", e);
            }
        }

        /// <summary>
        /// Logs a missing location here, so callers can treat a null result as already reported.
        /// </summary>
        private ProxyAssignerFunction FindProxyFunction(ServerLocation location, int functionHandle)
        {
            ProxyAssignerFunction result = null;
            AssignerRemoteServerInfo remoteService = FindServerInfo(location);
            
            if (remoteService != null)
            {
                result = remoteService.SortDisk(functionHandle);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "FindProxyFunction cannot find server at location {0}", location);
            }
            
            return result;
        }

        /// <summary>
        /// ResolveForm runs on each server while servers stays locked, so lookups and registrations
        /// on other threads wait until every server has finished.
        /// </summary>
        internal void ResolveStream()
        {
            lock (servers)
            {
                foreach (KeyValuePair<ServerLocation, AssignerRemoteServerInfo> keyValuePair in servers)
                {
                    keyValuePair.Value.ResolveForm();
                }
            }
        }

        /// <summary>
        /// Holds the lock for the whole loop, the same way ResolveStream does.
        /// </summary>
        internal void HideFunction()
        {
            lock (servers)
            {
                foreach (KeyValuePair<ServerLocation, AssignerRemoteServerInfo> keyValuePair in servers)
                {
                    keyValuePair.Value.SearchDevice();
                }
            }
        }

        /// <summary>
        /// The three Information traces come before the lookup, so a request for an unknown
        /// location is traced and then also logged as an error.
        /// </summary>
        internal void ResolveForm(ServerLocation location, ControlId controlId, FunctionId functionId, AssignerFunctionLocation functionLocation)
        {
            trace.TraceEvent(TraceEventType.Information, 0, "Ask server {0} for remote assignment:", location);
            trace.TraceEvent(TraceEventType.Information, 0, "    Control  [{0}]", controlId);
            trace.TraceEvent(TraceEventType.Information, 0, "    Function [{0} {1}]", functionId, functionLocation);

            AssignerRemoteServerInfo remoteService = FindServerInfo(location);

            if (remoteService != null)
            {
                remoteService.HideServer(controlId, functionId, functionLocation);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "MakeRemoteAssignment: Failed to find server at location {0} assigning [{1} {2}] -> [{3}]", 
                                                    location, functionId, functionLocation, controlId);
            }
        }

        /// <summary>
        /// Only functionId reaches RemoveVector; functionLocation is used just in the error trace.
        /// </summary>
        internal AssignableFunction SearchDevice(FunctionId functionId, AssignerFunctionLocation functionLocation, ServerLocation location)
        {
            AssignableFunction result = null;
            AssignerRemoteServerInfo remoteService = FindServerInfo(location);
            
            if (remoteService != null)
            {
                result = remoteService.RemoveVector(functionId);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "FindFunction: no connection to server at location {0} when finding function [{1} {2}]", location, functionId, functionLocation);
            }
            
            return result;
        }

        /// <summary>
        /// Expiry is not handled here: the data is queued and later passed to
        /// HandleProxyFunctionExpiry.
        /// </summary>
        internal void RemoveVector(ProxyPrepareDisplayData data)
        {
            expiryQueue.Enqueue(data);
        }
        
        /// <summary>
        /// The count is read under the lock, since registrations may happen on other threads.
        /// </summary>
        internal int HideServer()
        {
            lock (servers)
            {
                return servers.Count;
            }
        }

        private void AddCommands()
        {
            CmdLevel clientsLevel;
            // The CLients level is added to cmdLevel first; the List command added below is
            // reached through it.
            cmdLevel.AddCmd(clientsLevel = new CmdLevel("CLients", "Client diagnostics."));

            // GetServers is the lookup that LPfuncs uses to pick which servers to list.
            cmdLevel.AddCmd(new ListProxyFunctionsCommand("LPfuncs", "[options] List PROXY functions (case sensitive). Help for options", GetServers, null).Cmd);

            clientsLevel.AddCmd(new Cmd("List", "List all the clients we have.", ListClients));
        }

        private void ListLocations()
        {
            lock (servers)
            {
                foreach (ServerLocation serverLocation in servers.Keys)
                {
                    Console.WriteLine(serverLocation);
                }
            }
        }

        /// <summary>
        /// With null locations it returns a copy of all entries, so the caller can iterate with no
        /// lock held. Otherwise it returns null if any requested location is unregistered. For
        /// example, [A, B] with only A registered prints B, lists the registered locations and
        /// returns null.
        /// </summary>
        private Dictionary<ServerLocation, AssignerRemoteServerInfo> GetServers(ServerLocation[] locations)
        {
            if (locations == null)
            {
                lock (servers)
                {
                    return new Dictionary<ServerLocation, AssignerRemoteServerInfo>(servers);
                }
            }
            
            // Each lookup takes the lock separately; duplicate entries in locations make
            // ToDictionary throw.
            var foundServers = locations.ToDictionary(id => id, FindServerInfo);                
            var serversNotPresent = foundServers.Where(s => s.Value == null).ToArray();
            
            if (serversNotPresent.Length > 0)
            {
                Console.WriteLine("No servers registered for location(s) {0} only the following locations are registered:", 
                            serversNotPresent.AsString(false, true));
                ListLocations();
                return null;
            }
            return foundServers;
        }

        private void ListClients()
        {
            Console.WriteLine("Our clients which allow us to connect to remote servers:");
            
            lock (servers)
            {
                foreach (ServerLocation serverLocation in servers.Keys)
                {
                    // Prints each stored info through its string formatting.
                    Console.WriteLine("  Client for location {0}: {1}", serverLocation, servers[serverLocation]);
                }
            }    
        }
    }
}
