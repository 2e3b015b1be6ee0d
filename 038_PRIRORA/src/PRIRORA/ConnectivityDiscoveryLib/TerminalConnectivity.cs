/*
 * Adds console commands for choosing which AudioServer this process talks to. The constructor
 * registers a "Connect" command level under the interpreter's shared "Connectivity" level.
 * Discovered AudioServer endpoints are read from the network database. Each connect or disconnect
 * command then sets the machine for both the AudioServer and MeterDataManager component types in
 * the connection manager, so the two always follow the same target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkConnectionManagerLib;

namespace PRIRORA.ConnectivityDiscoveryLib
{
    public class TerminalConnectivity
    {
        public TerminalConnectivity()
        {
            RegisterCommands();
        }
        
        private void RegisterCommands()
        {
            CmdLevel connect = new CmdLevel("Connect", "Connect and disconnect from the terminal!");
            connect.AddCmd(new Cmd("Servers", "Show discovered AudioServers.", ShowServers));
            connect.AddCmd(new Cmd("ConnectIndex", "<index> Connect to AudioServer by index", ConnectByIndex,
                new MandatoryArgument("index", "Server index")));
            connect.AddCmd(new Cmd("ConnectIP", "<ip address> Connect to AudioServer by IP address", ConnectByIpAddress,
                new MandatoryArgument("ipAddress", "Server IP Address")));
            connect.AddCmd(new Cmd("Disconnect", "Disconnect from the AudioServer", Disconnect));
            
            Singleton<Interp>.Instance.FindOrAddLevel("Connectivity", null).AddCmd(connect);
        }

        /// <summary>
        /// ToList takes a snapshot of the endpoints for one call. Each command queries again, so an
        /// index shown by ShowServers is only meaningful while the discovered set stays the same.
        /// </summary>
        IEnumerable<Uri> GetAudioServers()
        {
            return NetworkDatabaseLib.NetworkDatabase.Instance.GetAllEndpointsOfTypeForComponent(
                typeof(AssignerInterface.IAssignerService), ConnectionUtilities.MyAudioServerType()).ToList();
        }
        
        void ShowServers()
        {
            Console.WriteLine("Current discovered AudioServer endpoints:");
            
            int indexCounter = 0;
            foreach (Uri endpointUrl in GetAudioServers())
            {
                // Numbering starts at 0, matching the position that ConnectByIndex passes to
                // ElementAtOrDefault.
                Console.WriteLine("{0}) {1}", indexCounter++, endpointUrl);
            }           
        }        

        void ConnectByIndex(UserArgumentValues captionSet)
        {
            int serverIndex;
            captionSet.GetInt32ValueForArgument("index", out serverIndex);
            
            // ElementAtOrDefault gives null for a negative or out-of-range index, since Uri is a
            // reference type. For example, index 3 with three servers (0–2) yields null and
            // reaches the "Bad server index" branch.
            Uri audioServerUrl = GetAudioServers().ElementAtOrDefault(serverIndex);
            if (audioServerUrl != null)
            {
                Console.WriteLine("Trying to connect AudioServer with URI {0}...", audioServerUrl.AbsoluteUri);
                // A net.tcp URI carries a remote host, and both component types are pointed at
                // that host.
                if (audioServerUrl.Scheme == Uri.UriSchemeNetTcp) {
                    Console.WriteLine("Is a TCP endpoint with IP address {0}", audioServerUrl.Host);
                    NetworkConnectionManager.Instance.SetMachineIpAddressForComponentType(
                        ConnectionUtilities.MyAudioServerType(), audioServerUrl.Host);
                    NetworkConnectionManager.Instance.SetMachineIpAddressForComponentType(
                        ConnectionUtilities.MyMeterDataManagerType(), audioServerUrl.Host);
                }
                else {
                    Console.WriteLine("Is not a TCP endpoint so use the local AudioServer.");
                    NetworkConnectionManager.Instance.ClearMachineIpAddressForComponentType(
                        ConnectionUtilities.MyAudioServerType());
                    NetworkConnectionManager.Instance.ClearMachineIpAddressForComponentType(
                        ConnectionUtilities.MyMeterDataManagerType());                    
                }
            }
            else {
                Console.WriteLine("Bad server index. Bad.");
            }
        }

      
        void ConnectByIpAddress(UserArgumentValues captionSet)
        {
            string ipAddress;
            captionSet.GetValueForArgument("ipAddress", out ipAddress);
            Console.WriteLine("Trying to connect to AudioServer with IP address {0}", ipAddress);

            // The argument text is passed on exactly as typed. No parsing or reachability check
            // happens here.
            NetworkConnectionManager.Instance.SetMachineIpAddressForComponentType(
                ConnectionUtilities.MyAudioServerType(), ipAddress);
            NetworkConnectionManager.Instance.SetMachineIpAddressForComponentType(
                ConnectionUtilities.MyMeterDataManagerType(), ipAddress);
        }
        
        void Disconnect()
        {
            Console.WriteLine("Setting AudioServer to have no machine...");
            // This sets an explicit "no machine" state, which differs from the Clear calls
            // ConnectByIndex uses to fall back to the local server.
            NetworkConnectionManager.Instance.SetNoMachineMachineForComponentType(
                ConnectionUtilities.MyAudioServerType());
            NetworkConnectionManager.Instance.SetNoMachineMachineForComponentType(
                ConnectionUtilities.MyMeterDataManagerType());
        }
    }
}
