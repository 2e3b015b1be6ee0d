/*
 * Decides whether a discovered server should be listed to the user, and sets a server entry's
 * status from protocol-version and remote-database checks. IsValidRemoteServerForDisplay drops
 * some entries outright and passes the rest to the model check. The status method changes
 * ServerStatus on the ServerConnectionData it is given, so callers see the result on that same
 * object.
 */
using PRIRORA.NetworkAuthentication;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UtilsLib;
using PRIRORA.TempestUtils;

namespace PRIRORA.ConnectivityDiscoveryLib
{
    public static class ServerDisplayFilter
    {
        public static bool IsValidRemoteServerForDisplay(ServerConnectionData input)
        {
            // A hidden server is still shown while it is connected; only entries that are both
            // hidden and not connected are dropped.
            if (input.HideFromUser && !input.ServerStatus.IsConnected())
            {
                return false;
            }
            // Local entries and entries with an empty or whitespace endpoint user name are never
            // listed.
            if (input.IsLocal || string.IsNullOrWhiteSpace(input.EndpointUserName))
            {
                return false;
            }

            return IsModelCombinationAllowed(input);
        }

        private static bool IsLocalModelSupported(Model model)
        {
            return true;
        }

        private static bool IsServerModelSupported(Model model)
        {
            return true;
        }

        public static bool VersionsCompatible(ServerConnectionData input)
        {
            if (input == null)
            {
                return false;
            }

            // Only the major protocol version is compared, so any minor version is accepted; null
            // input counts as incompatible.
            return (input.ConnectionProtocolMajorVer == 7);
        }

        public static void CheckForAndSetVersionCompatibilityDisconnecedAndAwaitingDiscovery(ServerConnectionData scd, NetworkComponentType componentTypeToSearchFor, bool alwaysSet = false)
        {
            //make sure that the status isn't connected etc, because we want to override those with these version compatibility messages
            if (scd.ServerStatus == ServerConnectionStatus.AwaitingDisucssion || scd.ServerStatus == ServerConnectionStatus.VersionMismatch || scd.ServerStatus == ServerConnectionStatus.NotFound || alwaysSet)
            {
                // Example: a NotFound entry with major version 7, whose remote database reports it
                // knows us, becomes AwaitingDisucssion. The same entry with major version 6
                // becomes VersionMismatch.
                if (VersionsCompatible(scd))
                {
                    bool? componentExistsOnRemoteServer = NetworkDatabase.Instance.DoTheyKnowAboutUs(scd.EndPointIpAddress, componentTypeToSearchFor.ToString());
                    if (componentExistsOnRemoteServer != null)
                    {
                        if (componentExistsOnRemoteServer.Value)
                        {
                            scd.ServerStatus = ServerConnectionStatus.AwaitingDisucssion;
                        }
                        else
                        {
                            scd.ServerStatus = ServerConnectionStatus.NotFound;
                        }
                    }
                    else
                    {
                        // A null answer means the database gave no verdict, and this is treated
                        // like a positive answer rather than NotFound.
                        scd.ServerStatus = ServerConnectionStatus.AwaitingDisucssion;
                    }
                }
                else
                {
                    scd.ServerStatus = ServerConnectionStatus.VersionMismatch;
                }
            }
        }

        /// <summary>
        /// Returns false only when running on a console and either the local model or the server's
        /// model is not supported.
        /// </summary>
        private static bool IsModelCombinationAllowed(ServerConnectionData server)
        {
            if (!IsLocalModelSupported(SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue()))
            {
                //if on a console,
                if (TempestUtils.ProcessUtil.IsOnAConsole)
                {
                    return false;
                }
                return true;
            }
            if (TempestUtils.ProcessUtil.IsOnAConsole)
            {
                if(!IsServerModelSupported(server.ServerModel))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
