using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Groups;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace BroadcastAudioServer
{
    /// <summary>
    /// Providing a local host object.
    /// </summary>
    public class PcitureLoader : IProvidesLocalHost
    {
        /// <summary>
        /// This local host.
        /// </summary>
        private readonly Host localHost;

        /// <summary>
        /// The host grouping ID.
        /// </summary>
        private readonly GroupingID hostGroupingId;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PcitureLoader()
        {
            // Built once here so every caller of HostGroupingId gets the same instance; the
            // grouping name is "Local" with index 1.
            hostGroupingId = new GroupingID("Local", new Index(1));

            // The host is named after this machine and always carries device ID "0", so the
            // identity is fixed for the life of the process.
            localHost = new Host(ProcessUtil.MachineName, new DeviceID("0"), new Classification("SystemT Console", false));
        }

        /// <summary>
        /// The local host.
        /// </summary>
        public Host LocalHost
        {
            get { return localHost; }
        }

        /// <summary>
        /// The Local Host grouping ID.
        /// </summary>
        public GroupingID HostGroupingId
        {
            get { return hostGroupingId; }
        }
    }
}
