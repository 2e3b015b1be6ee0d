using PRIRORA.IONet.Domains;

namespace PRIRORA.IONet.CoreComponents
{
    /// <summary>
    /// The IO network's core components that IO registries work with: those of this machine's
    /// network (<see cref="NetManager.Instance"/>).
    /// </summary>
    public static class CoreComponentsImporter
    {
        public static DomainsManager DomainsManager => NetManager.Instance.Domains;

        /// <summary>The connections of this machine's network (181 registers its Dante terminals there).</summary>
        public static PRIRORA.IONet.Connections.ConnectionsManager ConnectionsManager => NetManager.Instance.Connections;

        /// <summary>The global tags of this machine's network.</summary>
        public static PRIRORA.IONet.Tagging.GlobalTagsRegistry GlobalTagsRegistry => NetManager.Instance.GlobalTagsRegistry;

        /// <summary>Makes this machine's network, whose core components the IO registries then import.</summary>
        public static void Initialise()
        {
            _ = NetManager.Instance;
        }
    }
}
