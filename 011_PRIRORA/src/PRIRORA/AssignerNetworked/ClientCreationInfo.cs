using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerNetworked
{
    /// <summary>
    /// One remote assigner service that a ConnectedAssigner connects to as a client: the location
    /// its functions are reached under and the kind of program that serves it.
    /// </summary>
    public class ClientCreationInfo
    {
        public ServerLocation ServerLocation { get; set; }

        public NetworkComponentType ServerNetworkComponentType { get; set; }
    }
}
