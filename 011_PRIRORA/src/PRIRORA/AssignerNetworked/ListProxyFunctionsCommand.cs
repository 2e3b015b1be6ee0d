/*
 * Lists the functions held by remote servers, adding proxy-specific filters to the base
 * function-listing command. The constructor builds a Cmd whose handler is ListServerFunctions, and
 * it offers a remote server argument only when no fixed server was supplied. The handler takes
 * either that one server or the servers returned by the getServers delegate. It wraps each
 * server's ClearMethod in a Query, gives each query the base and proxy filters, runs them all
 * together and disposes them afterwards.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.ResultOutput;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.AssignerNetworked
{
    public sealed class ListProxyFunctionsCommand : ListFunctionsCommand
    {
        /// <summary>
        /// The handler passes either a one-element array, when the user names a location, or null.
        /// It gets back the servers to query, keyed by location, or null to stop without output.
        /// </summary>
        public delegate Dictionary<ServerLocation, AssignerRemoteServerInfo> GetServers(ServerLocation[] locations);

        private const string RemoteServerArgName = "remote server";
        private const string DisconnectedArgName = "disconnected";
        private const string UnassignedArgName = "unassigned";

        private static readonly Argument remoteServerArg = new OptionalArgument(RemoteServerArgName,
                                                                           "Name of the remote server (omit to include all remote servers).");
        private static readonly Argument disconnectedArg = new SwitchArgument('d', DisconnectedArgName,
                                                                          "Show only proxy functions that are disconnected.");
        private static readonly Argument unassignedArg = new SwitchArgument('u', UnassignedArgName,
                                                                          "Show only proxy functions that are unassigned.");

        private readonly GetServers getServers;
        /// <summary>
        /// When set, only this server is reported and the remote server argument is left out of the
        /// command.
        /// </summary>
        private readonly AssignerRemoteServerInfo remoteServer;

        #region Constructors

        internal ListProxyFunctionsCommand(string name, string description,
                                           GetServers getServers = null,
                                           AssignerRemoteServerInfo remoteServer = null)
        {
            this.getServers = getServers;
            this.remoteServer = remoteServer;

            List<Argument> args = new List<Argument>();

            // A command bound to one server has a fixed target, so it offers no server choice.
            if (remoteServer == null)
            {
                args.Add(remoteServerArg);
            }

            args.AddRange(StandardArguments);
            args.AddRange(new[] { disconnectedArg, unassignedArg });

            Cmd = new Cmd(name, description, ListServerFunctions, args.ToArray());
        }
        #endregion

        #region Protected methods

        protected override Query<AssignableFunction> AddFiltersToQuery(UserArgumentValues args,
                                                                       Query<AssignableFunction> query)
        {
            // The base filters go on first. The query is changed in place, so the base method's
            // return value is not needed.
            base.AddFiltersToQuery(args, query);

            if (args.ArgumentIsPresent(DisconnectedArgName))
            {
                // OfType drops every function that is not a ProxyAssignerFunction, so this switch
                // also limits the list to proxy functions. A function is kept when ControlHandle is -1
                // or IsClientDetached() returns true.
                query.AddFilter(functions => functions.OfType<ProxyAssignerFunction>()
                                                      .Where(function => function.ControlHandle == -1 || function.IsClientDetached()));
            }

            if (args.ArgumentIsPresent(UnassignedArgName))
            {
                // OfType also drops non-proxy functions here, so this switch keeps only proxy
                // functions whose NumControls is 0.
                query.AddFilter(functions => functions.OfType<ProxyAssignerFunction>()
                                                      .Where(function => function.NumControls == 0));
            }
            
            return query;
        }

        #endregion

        #region Implementation

        private void ListServerFunctions(UserArgumentValues args)
        {
            Dictionary<ServerLocation, AssignerRemoteServerInfo> servers;

            if (remoteServer != null)
            {
                servers = new Dictionary<ServerLocation, AssignerRemoteServerInfo>();     // If called by a remote server, just report its data.
                // The entry is keyed by the location as seen from the client side of this server's
                // ResolveStream.
                servers.Add(remoteServer.ResolveStream.ServerLocationFromClient, remoteServer);
            }
            else
            {
                try
                {
                    GetServers RemoteServerStatusCalled = getServers;     // If called by the local server, ask as the local server does.

                    // If the remote server argument parses as a ServerLocation, the delegate gets
                    // just that location. Otherwise it gets null and is asked for every server.
                    servers = RemoteServerStatusCalled(
                                args.GetEnumValueForArgument<ServerLocation>(remoteServerArg.Name, out ServerLocation loc) ?
                                new ServerLocation[] { loc } :     // If a single server specified, just query it.
                                null);    // Otherwise, query all servers.

                    // A null result ends the command before any query is built.
                    if (servers == null)
                    {
                        return;
                    }
                }
                catch (Exception e)
                {
                    // Any exception from parsing the argument or from the delegate is printed, and
                    // the command ends.
                    Console.WriteLine($"Invalid server: {e.Message}");
                    return;
                }
            }

            // Each server gets its own query, which reads that server's results through its
            // ClearMethod.
            Query<AssignableFunction>[] mergedQueries = servers.Values
                .Select(server => new Query<AssignableFunction>(new ResultOutput.GetResults<AssignableFunction>(server.ClearMethod)))
                .ToArray();

            try
            {
                // AddFiltersToQuery runs once per query, so every server's results are filtered
                // the same way before they are merged.
                RunQueries(args, mergedQueries.Select(query => AddFiltersToQuery(args, query)).ToArray());
            }
            finally
            {
                // The finally block disposes the queries even when RunQueries throws.
                mergedQueries.DisposeAll();
            }
        }
        #endregion
    }
}
