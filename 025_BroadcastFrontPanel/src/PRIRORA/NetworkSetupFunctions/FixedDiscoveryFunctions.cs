using PRIRORA.AssignerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.NetworkSetupFunctions
{
    /// <summary>
    /// The network setup screen's discovery port: a "DiscoverPort." + component type function that shows the port on
    /// which network discovery (the network database) finds that component.
    /// </summary>
    public static class FixedDiscoveryFunctions
    {
        public static void AddDiscoverPortFunctions(NetworkComponentType componentType)
        {
            int port = NetworkDatabaseSettings.FromConfiguration().Port;
            new TextAssignerFunction("DiscoverPort." + componentType, AssignerRegularity.Global, 0, 0, new TextValueEventArgs(port.ToString()));
        }
    }
}
