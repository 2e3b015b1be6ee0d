/*
 * Maintains the published list of meter data destinations as "address:port" strings. Each client
 * connection change from the networked assigner's service is mapped by the client's endpoint type
 * to a fixed UDP port, and types without a port are ignored. A Connected status adds the entry and
 * any other status removes it. After each update the whole list is sent through the
 * MeterDestinationsFeed function.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Net;
using System.Diagnostics;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;


namespace PRIRORA.ConnectivityDiscoveryLib
{
    using Assigner = PRIRORA.AssignerLib.Assigner;

    // This class listens for client connection changes and publishes the list of
    // meter data destinations (address:port) of the connected clients that want meter data.

    public class MeterDestinations
    {
        /// <summary>
        /// Public so that consumers can refer to the feed by the same name.
        /// </summary>
        public const string MeterDestFeedFuncName = "MeterDestinationsFeed";

        /// <summary>
        /// The cast requires Assigner.TheAssigner to be a ConnectedAssigner; otherwise it throws
        /// InvalidCastException and construction fails.
        /// </summary>
        public MeterDestinations()
        {
            ((AssignerNetworked.ConnectedAssigner)Assigner.TheAssigner).Service.ConnectionChanged += OnClientConnectionChange;
            _clientListFunction = new ReadonlyStringListAssignerFunction(MeterDestFeedFuncName, AssignerRegularity.OnChange, 0, 0);
        }

        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource(nameof(MeterDestinations), SourceLevels.Information);
        /// <summary>
        /// Returns the fixed meter UDP port for a destination type, or null for any other type. The
        /// ports run from 15852 to 15867, with no case returning 15863; for example, MeterSurface
        /// gives 15856.
        /// </summary>
        public static int? GetMeterDestUdpPort(ComponentType destinationComponentType)
        {
            switch (destinationComponentType)
            {
                case ComponentType.ControlKeyFunction:
                    return 15852;
                case ComponentType.ControlConsoleFunction:
                    return 15853;
                case ComponentType.ApplicationFunctionPanel:
                    return 15854;
                case ComponentType.MeterControlPanel:
                    return 15855;
                case ComponentType.MeterSurface:
                    return 15856;
                case ComponentType.SystemControlPanel:
                    return 15857;
                case ComponentType.ScreenDisplay:
                    return 15858;
                case ComponentType.MeteringPowerTerminal:
                    return 15859;
                case ComponentType.MeteringPowerInterface:
                    return 15860;
                case ComponentType.MeteringPowerIDR:
                    return 15861;
                case ComponentType.MeteringPowerIP:
                    return 15862;
                case ComponentType.MeteringCompact:
                    return 15864;
                case ComponentType.MeteringCompactGeneric:
                    return 15865;
                case ComponentType.MeteringCompactCore:
                    return 15866;
                case ComponentType.MeteringBridge:
                    return 15867;
            }
            return null;
        }

        private void OnClientConnectionChange(object sender, ConnectionEventArgs e)
        {
            // If it's a client connection (i.e. one with an endpoint type), and the endpoint
            // type is one we can map to a meter client destination UDP port, then
            // add or remove that endpoint in the published list of meter destinations.
            var client = e.Connection as ClientConnectionData;
            // Connections that aren't ClientConnectionData are ignored.
            if (client != null)
            {
                var port = GetMeterDestUdpPort(client.EndpointType);
                // Client types without a meter port are ignored and leave the published list
                // unchanged.
                if (port != null)
                {
                    try
                    { 
                        // A non-local connection should never report the loopback address.
                        if (!client.IsLocal && client.EndPointIpAddress == IPAddress.Loopback.ToString())
                        {
                            // The change is only logged, so this client is neither added nor
                            // removed.
                            TraceSource.TraceEvent(TraceEventType.Error, 0,
                                "OnClientConnectionChange: non-local connection for {0} reporting EndPointIpAddress as {1} (status {2}).",
                                client.EndpointType,
                                client.EndPointIpAddress, client.ClientStatus);
                        }
                        else
                        {
                            // Local clients are addressed via the loopback address.
                            var clientAddr = client.IsLocal ? IPAddress.Loopback.ToString() : client.EndPointIpAddress;
                            TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                "Try to add or remove meter client {0} addr {1} port {2}", client.DiagName(), clientAddr, port);

                            // port was checked for null above, so .Value cannot throw here.
                            UpdateMeterClient(client, clientAddr, port.Value);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are traced and not rethrown, and the list keeps whatever
                        // state it reached.
                        TraceSource.TraceEvent(TraceEventType.Error, 0,
                            "OnClientConnectionChange, exception {0}", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Publishes _meterClientList to the displays after every update.
        /// </summary>
        private readonly ReadonlyStringListAssignerFunction _clientListFunction;
        /// <summary>
        /// Guarded by its own lock, and holds each address:port string at most once.
        /// </summary>
        private readonly List<string> _meterClientList = new List<string>();

        private void UpdateMeterClient(ClientConnectionData client, string clientAddr, int port)
        {
            // Example: a local MeterSurface client gives the loopback address followed by
            // ":15856".
            string meterClient = clientAddr + ":" + port.ToString();

            // The send happens inside the lock, so the list isn't changed by another update while
            // it is being handed over.
            lock (_meterClientList)
            {
                // Any status other than Connected counts as a removal.
                if (client.ClientStatus == ClientConnectionStatus.Connected)
                {
                    // A repeated Connected report for the same address:port is logged and not
                    // added again, keeping entries unique.
                    if (!_meterClientList.Contains(meterClient))
                    {
                        TraceSource.TraceEvent(TraceEventType.Information, 0,
                            "MeterDestinations.UpdateMeterClient, Adding \"{0}\" to meter clients for {1}.",
                            meterClient, client.DiagName());
                        _meterClientList.Add(meterClient);
                    }
                    else
                    {
                        TraceSource.TraceEvent(TraceEventType.Information, 0,
                            "MeterDestinations.UpdateMeterClient, Ignoring request to add \"{0}\" to meter clients for {1} as it's already in the list.",
                            meterClient, client.DiagName());
                    }
                }
                else
                {
                    // Removing an entry that isn't present changes nothing, but the list is still
                    // resent below.
                    if (_meterClientList.Contains(meterClient))
                    {
                        TraceSource.TraceEvent(TraceEventType.Information, 0,
                            "MeterDestinations.UpdateMeterClient, Removing \"{0}\" from meter clients for {1}.",
                            meterClient, client.DiagName());
                        _meterClientList.Remove(meterClient);
                    }
                }

                // Sent after every call, even when nothing changed, and the same list object is
                // passed each time.
                _clientListFunction.SendToDisplays(new StringListValueEventArgs(this._meterClientList));
            }
        }
    }
}
