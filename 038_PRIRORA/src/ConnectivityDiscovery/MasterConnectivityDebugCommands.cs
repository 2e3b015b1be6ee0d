/*
 * Registers three console debug commands in a "Master" level inside the shared "Connectivity"
 * level of the command interpreter. Each command forwards to the ServerToClientConnectivity
 * instance passed to the constructor.
 */
using System;

using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;
using PRIRORA.ConnectivityDiscoveryLib;

namespace ConnectivityDiscovery
{
    class MasterConnectivityDebugCommands
    {
        private readonly ServerToClientConnectivity _serverToClientConnectivity;
        public MasterConnectivityDebugCommands(ServerToClientConnectivity serverToClientConnectivity)
        {
            _serverToClientConnectivity = serverToClientConnectivity;
            // Registration happens only after the connectivity object is stored, so no handler can
            // run while _serverToClientConnectivity is still unset.
            AddDebugCommands();
        }
        private void AddDebugCommands()
        {
            CmdLevel debugCmds = new CmdLevel("Master", "Master Connectivity UI debug.");
            debugCmds.AddCmd(new Cmd("ShowAllClients", "Show all the authenticating FP clients we know about", ShowAllClients));
            debugCmds.AddCmd(new Cmd("ShowDisplayClients", "Show all the authenticating FP clients the UI will display", ShowDisplayClients));
            debugCmds.AddCmd(new Cmd("Slots", "Show current slots", ShowSlots));
            // FindOrAddLevel lets this "Master" level sit beside other levels added to the same
            // "Connectivity" parent, such as "FrontPanel".
            Singleton<Interp>.Instance.FindOrAddLevel("Connectivity", "Connectivity commands.").AddCmd(debugCmds);
        }

        private void ShowAllClients()
        {
            _serverToClientConnectivity.TestNode();
        }

        private void ShowDisplayClients()
        {
            _serverToClientConnectivity.ListDeployment();
        }

        private void ShowSlots()
        {
            Console.WriteLine("Slots:");
            // Only the heading is printed here; whatever follows it comes from DeployAddin on
            // ClientSlots.
            _serverToClientConnectivity.ClientSlots.DeployAddin();
        }

    }
}
