/*
 * Extension methods that turn server connection statuses and commands into user-facing text, and
 * that sort statuses into connected and not connected.
 */
namespace PRIRORA.NetworkTypes
{
    public static class ServerConnectionDataEx
    {
        /// <summary>
        /// Maps each listed status to fixed display text; Disconnected reads as Discovered, and
        /// DoesNotRecogniseUs as a wait for discovery.
        /// </summary>
        public static string ServerStatusDescription(this ServerConnectionStatus status)
        {
            switch (status)
            {
                case ServerConnectionStatus.ConnectedRequiresPassword:
                    return "Password required";
                case ServerConnectionStatus.InvalidOrError:
                    return "Connection Error";
                case ServerConnectionStatus.ConnectedNegotiating:
                    return "Waiting for server response";
                case ServerConnectionStatus.ConnectedSuccessfully:
                    return "Connected OK";
                case ServerConnectionStatus.RejectedConnection:
                    return "Rejected by server";
                case ServerConnectionStatus.Disconnected:
                    return "Discovered";
                case ServerConnectionStatus.Full:
                    return "Full";
                case ServerConnectionStatus.IncompatibleVersions:
                    return "Incompatible Versions";
                case ServerConnectionStatus.DoesNotRecogniseUs:
                    return "Waiting for discovery...";
                // Any status not listed falls back to its enum name.
                default:
                    return status.ToString();
            }
        }

        public static string ServerCommandDescription(this ServerConnectionCommand cmd)
        {
            // No custom text here; the command's enum name is used directly.
            return cmd.ToString();
        }

        /// <summary>
        /// Gives true for the three connected states, which include negotiating and awaiting a
        /// password. Every other status, such as Full or RejectedConnection, gives false.
        /// </summary>
        public static bool IsConnected(this ServerConnectionStatus status)
        {
            switch (status)
            {
                case ServerConnectionStatus.ConnectedSuccessfully:
                case ServerConnectionStatus.ConnectedNegotiating:
                case ServerConnectionStatus.ConnectedRequiresPassword:
                {
                    return true;
                }

                default:
                    return false;
            }
        }
    }
}
